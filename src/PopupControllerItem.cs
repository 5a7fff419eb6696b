using UnityEngine;

/// <summary>
/// One popup a PopupController can make: its name and its prefab, a GameObject holding a Popup
/// and the popup's content (on the same object or a child).
/// </summary>
[System.Serializable]
public class PopupControllerItem {

	public string name;
	public GameObject prefab;
}
