/*
 * Shows star progress as a green count over the needed stars in two labels, and stretches the fill
 * bar's width by that ratio.
 */
using UnityEngine;
using TMPro;

public class CNRoadLockBar : MonoBehaviour {
	public GameObject fillBar;
	public TextMeshPro barText;
	public TextMeshPro barTextbg;

	public void Init(int starCount,int needStars){
		string val = "<#00ff00>"+starCount + "</color>/" + needStars;
		barText.text = val;
		barTextbg.text = val;

		Vector3 scale = fillBar.transform.localScale;
		// For example, 3 of 6 stars gives 0.5, and 9 of 6 caps at 1.
		scale.x = Mathf.Min((float)starCount / (float)needStars,1.0f);
		fillBar.transform.localScale = scale;
	}
}
