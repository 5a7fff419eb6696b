using UnityEngine;

/// <summary>
/// The "Help" popup: the game's instructions in a scrolling panel.
/// </summary>
public class CNHelpContent : PopupContent {

	public Scroller scroller;
	public float contentSize = 6.5f;

	public void Init () {
		scroller.SetScrollCamera(Camera.main);
		scroller.contentSize = contentSize;
	}
}
