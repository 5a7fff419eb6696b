using UnityEngine;
using TMPro;

/// <summary>
/// One requirement of the Level Start popup: an icon followed by its text.
/// </summary>
public class LevelStartReqItem : MonoBehaviour {

	public SpriteRenderer icon;
	public TextMeshPro label;
	public float spacing = 0.1f;

	public void Init (Sprite sprite, string text) {
		icon.sprite = sprite;
		label.text = text;
	}

	/// <summary>
	/// The width and height the icon and text take together.
	/// </summary>
	public Vector2 GetSize () {
		Vector2 iconSize = icon.sprite != null ? (Vector2)icon.sprite.bounds.size : Vector2.zero;
		float textWidth = Ixtefen.Utils.GetTextWidth(label, true);
		return new Vector2(iconSize.x + spacing + textWidth, iconSize.y);
	}
}
