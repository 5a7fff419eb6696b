using UnityEngine;

/// <summary>
/// A badge with a text on a background that stretches to fit it.
/// </summary>
public class TextBadge : FlexableLabel {

	public void Init (string text) {
		this.text = text;
	}

	/// <summary>
	/// size scales the whole badge.
	/// </summary>
	public void Init (string text, float size, Color bgColor, Color labelColor) {
		transform.localScale = new Vector3(size, size, 1f);
		SetColors(bgColor, labelColor);
		Init(text);
	}
}
