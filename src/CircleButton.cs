using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A round settings button. With items it cycles through them on each tap (language, quality,
/// battery save), showing the current item's sprite. Once isOn is given it is an on/off switch
/// (sound, music) that flips on each tap. The new state is set before the receiver hears of the
/// tap.
/// </summary>
public class CircleButton : Button {

	public SpriteRenderer icon;
	public GameObject offMark;
	public List<SpriteListItem> items = new List<SpriteListItem>();

	private bool _isOn = true;
	private bool _isSwitch = false;
	private int _currentItemIndex = 0;

	public bool isOn {
		get { return _isOn; }
		set {
			_isOn = value;
			_isSwitch = true;
			offMark.SetActive(!value);
		}
	}

	public string currentItemName {
		get { return items.Count > 0 ? items[_currentItemIndex].name : null; }
	}

	public void SetSelectedItem (string itemName) {
		for (int i = 0; i < items.Count; i++) {
			if (items[i].name == itemName) {
				ShowItem(i);
				return;
			}
		}
	}

	protected override void OnButtonUp (bool byTouch) {
		if (byTouch) {
			if (items.Count > 0) {
				ShowItem((_currentItemIndex + 1) % items.Count);
			}
			else if (_isSwitch) {
				isOn = !isOn;
			}
		}
		base.OnButtonUp(byTouch);
	}

	private void ShowItem (int index) {
		_currentItemIndex = index;
		icon.sprite = items[index].sprite;
	}
}
