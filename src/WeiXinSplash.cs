using UnityEngine;

/// <summary>
/// Holds the splash sprite shown for the channel splash; it has no behaviour of its own.
/// </summary>
public class WeiXinSplash : MonoBehaviour
{
    public SpriteRenderer SplashImg;

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
