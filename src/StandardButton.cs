using UnityEngine;
using TMPro;

/// <summary>
/// A button with a background sprite, a text label and an optional icon. Inactive buttons are
/// drawn dimmed.
/// </summary>
public class StandardButton : Button {

	public enum ButtonType {
		Green,
		Red
	}

	public TextMeshPro label;
	public SpriteRenderer bg;
	public GameObject icon;
	public Sprite greenBgSprite;
	public Sprite redBgSprite;

	private static readonly Color inactiveColor = new Color(0.65f, 0.65f, 0.65f, 1f);

	public string text {
		get { return label.text; }
		set { SetText(value); }
	}

	public void SetText (string text) {
		label.text = text;
	}

	public void SetPrice (string price) {
		SetText(price);
	}

	public void SetButtonType (ButtonType buttonType) {
		bg.sprite = (buttonType == ButtonType.Red) ? redBgSprite : greenBgSprite;
	}

	public override void SetActive (bool active) {
		base.SetActive(active);
		if (bg != null) {
			bg.color = active ? Color.white : inactiveColor;
		}
	}
}
