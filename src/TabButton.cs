using UnityEngine;
using TMPro;

/// <summary>
/// A tab of a tabbed popup: a label on a background that shows whether the tab is selected.
/// </summary>
public class TabButton : Button {

	public TextMeshPro label;
	public SpriteRenderer bg;
	public Sprite selectedSprite;
	public Sprite unselectedSprite;

	private bool _isSelected = false;

	public bool isSelected {
		get { return _isSelected; }
	}

	public string text {
		get { return label.text; }
		set { label.text = value; }
	}

	public void Selected (bool selected) {
		_isSelected = selected;
		bg.sprite = selected ? selectedSprite : unselectedSprite;
	}
}
