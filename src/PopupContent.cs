using UnityEngine;

/// <summary>
/// The body of a popup. Its Popup tells it when it starts and ends entering or leaving the screen,
/// when its buttons are enabled or disabled, and when the close or the physical back button is
/// pressed.
/// </summary>
public class PopupContent : MonoBehaviour {

	[System.NonSerialized]
	public Popup popup;

	protected internal PopupContentStatus _status = PopupContentStatus.Invisible;

	public virtual void OnWillEnterScreen () {
	}

	public virtual void OnEnterScreen () {
	}

	public virtual void OnWillExitScreen () {
	}

	public virtual void OnExitScreen () {
	}

	public virtual void OnButtonStatusChanged (bool enabled) {
	}

	public virtual void OnCloseButtonPressed () {
		popup.Close();
	}

	/// <summary>
	/// Acts as the close button while the close button is shown.
	/// </summary>
	public virtual void OnPhysicalBackButtonPressed () {
		if (popup.closeButtonVisible) {
			OnCloseButtonPressed();
		}
	}
}
