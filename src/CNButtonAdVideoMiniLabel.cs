using UnityEngine;

/// <summary>
/// Small label under the ad button showing the coin reward.
/// </summary>
public class CNButtonAdVideoMiniLabel : MonoBehaviour
{

    public TMPro.TextMeshPro label;
    
	// Use this for initialization
	void Start ()
    {
        Init();
	}

    private void Init()
    {
        
    }

    #region Set Event Label

    public void SetRewardNum(int num)
    {
        // A reward of 50 shows as "x50".
        string adVideoCoinNum = "x" + num.ToString();
        label.text = adVideoCoinNum;
    }

    #endregion

    // Update is called once per frame
    void Update ()
    {
	
	}
}
