using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's popup factory. It makes popups by name from its items and counts the visible
/// ones: the first to show raises PopupLayerVisible and the last to go raises
/// PopupLayerInvisible. It registers itself with PopupManager when it wakes.
/// </summary>
public class PopupController : MonoBehaviour {

	public List<PopupControllerItem> popups = new List<PopupControllerItem>();
	public GameObject giftPackBottomPopupPrefab;

	private int _visiblePopupCount = 0;

	public int visiblePopupCount {
		get { return _visiblePopupCount; }
	}

	void Awake () {
		PopupManager.SetController(this);
		EventManager.OnPopupVisible += OnPopupVisible;
		EventManager.OnPopupInvisible += OnPopupInvisible;
	}

	void OnDestroy () {
		EventManager.OnPopupVisible -= OnPopupVisible;
		EventManager.OnPopupInvisible -= OnPopupInvisible;
	}

	/// <summary>
	/// Makes the popup named name, named "Popup - " + name under this controller, ready for its
	/// content's Init and its Show. Returns null for an unknown name.
	/// </summary>
	public Popup CreatePopup (string name) {
		PopupControllerItem item = popups.Find(i => i.name == name);
		if (item == null) {
			Debug.LogError("PopupController: no popup named " + name);
			return null;
		}

		GameObject go = Instantiate(item.prefab);
		go.name = "Popup - " + name;
		go.transform.parent = transform;
		go.SetActive(true);
		return go.GetComponent<Popup>();
	}

	public BottomPopup CreateGiftPackBottomPopup (PackName packName) {
		GameObject go = Instantiate(giftPackBottomPopupPrefab);
		go.transform.parent = transform;
		CNGiftPackBottomPopup bottomPopup = go.GetComponent<CNGiftPackBottomPopup>();
		bottomPopup.Init(packName);
		return bottomPopup;
	}

	private void OnPopupVisible (Popup popup) {
		_visiblePopupCount++;
		if (_visiblePopupCount == 1) {
			EventManager.PopupLayerVisible();
		}
	}

	private void OnPopupInvisible (Popup popup) {
		if (_visiblePopupCount == 0) {
			return;
		}
		_visiblePopupCount--;
		if (_visiblePopupCount == 0) {
			EventManager.PopupLayerInvisible();
		}
	}
}
