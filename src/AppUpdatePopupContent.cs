using UnityEngine;

/// <summary>
/// The "App Update" popup. A major update cannot be put off: the popup keeps no close or later
/// button. "Update" opens the store page.
/// </summary>
public class AppUpdatePopupContent : PopupContent {

	public GameObject laterButton;
	public string updateUrl;

	public void Init (bool isMajorUpdate) {
		popup.closeButtonVisible = !isMajorUpdate;
		laterButton.SetActive(!isMajorUpdate);
	}

	private void On_ButtonUp (Button button) {
		if (button.buttonName == "Update") {
			if (!string.IsNullOrEmpty(updateUrl)) {
				Application.OpenURL(updateUrl);
			}
		}
		else if (button.buttonName == "Later") {
			popup.Close();
		}
	}
}
