using UnityEngine;

/// <summary>
/// The "Messages" popup, the inbox of friends' gifts and requests. The game has no message
/// source, so it opens empty.
/// </summary>
public class MessagesContent : PopupContent {

	public GameObject emptyLabel;

	public void Init () {
		emptyLabel.SetActive(true);
	}

	private void On_ButtonUp (Button button) {
		popup.Close();
	}
}
