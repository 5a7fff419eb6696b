using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using TMPro;

/// <summary>
/// The popup window around a PopupContent: a dimmed background, a title and a close button.
/// Show raises EventManager.PopupVisible and plays the enter animation; Close plays the exit
/// animation and, when it ends, shows the next popup if one is set, raises
/// EventManager.PopupInvisible, runs the close callbacks, and then hides or destroys the popup.
/// Buttons are disabled while the window moves.
/// </summary>
public class Popup : MonoBehaviour {

	public PopupType type;
	public Transform window;
	public SpriteRenderer background;
	public TextMeshPro titleLabel;
	public GameObject buttonClose;
	public float popupShowPositionY = 0f;
	public float backgroundAlpha = 0.7f;
	public float animationDuration = 0.3f;

	private PopupContent _content;
	private bool _isVisible = false;
	private bool _isClosing = false;
	private bool _destroyOnClose = false;
	private Popup _nextPopup;
	private bool _nextPopupUpdateContent = true;
	private bool _updateContent = true;
	private List<BottomPopup> _bottomPopups = new List<BottomPopup>();
	private List<KeyValuePair<GameObject, string>> _closeCallBacks = new List<KeyValuePair<GameObject, string>>();

	public PopupContent content {
		get { return _content; }
	}

	public string titleText {
		get { return titleLabel.text; }
		set { SetTitleText(value); }
	}

	public bool closeButtonVisible {
		get { return buttonClose.activeSelf; }
		set { ShowCloseButton(value); }
	}

	void Awake () {
		_content = GetComponentInChildren<PopupContent>(true);
		_content.popup = this;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
	}

	void OnDestroy () {
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		if (_isVisible) {
			_isVisible = false;
			EventManager.PopupInvisible(this);
		}
	}

	#region Show

	/// <summary>
	/// Shows the popup. withBackgroundAnimation fades the dimmed background in; otherwise it is
	/// dimmed at once.
	/// </summary>
	public void Show (bool withAnimation = true, bool withBackgroundAnimation = true) {
		Show(withAnimation, withBackgroundAnimation, true);
	}

	private void Show (bool withAnimation, bool withBackgroundAnimation, bool updateContent) {
		if (_isVisible && !_isClosing) {
			return;
		}
		bool wasVisible = _isVisible;
		gameObject.SetActive(true);
		_updateContent = updateContent;
		_isClosing = false;
		_isVisible = true;

		ChangeButtonStatus(false);
		_content._status = PopupContentStatus.OnEnterScreen;
		if (updateContent) {
			_content.OnWillEnterScreen();
		}
		if (!wasVisible) {
			EventManager.PopupVisible(this);
		}

		foreach (BottomPopup bottomPopup in _bottomPopups) {
			bottomPopup.Show(withAnimation);
		}

		HOTween.Kill(window);
		HOTween.Kill(background);
		window.localPosition = new Vector3(window.localPosition.x, popupShowPositionY, window.localPosition.z);
		Color dimmed = background.color;
		dimmed.a = backgroundAlpha;
		if (withBackgroundAnimation) {
			Color clear = dimmed;
			clear.a = 0f;
			background.color = clear;
			HOTween.To(background, animationDuration, new TweenParms().Prop("color", dimmed));
		}
		else {
			background.color = dimmed;
		}

		if (withAnimation) {
			window.localScale = new Vector3(0.8f, 0.8f, 1f);
			HOTween.To(window, animationDuration, new TweenParms()
				.Prop("localScale", Vector3.one)
				.Ease(EaseType.EaseOutExpo)
				.OnComplete(OnShowAnimDidFinish));
		}
		else {
			window.localScale = Vector3.one;
			OnShowAnimDidFinish();
		}
	}

	private void OnShowAnimDidFinish () {
		_content._status = PopupContentStatus.Visible;
		if (_updateContent) {
			_content.OnEnterScreen();
		}
		ChangeButtonStatus(true);
	}

	#endregion

	#region Close

	/// <summary>
	/// Closes the popup. With destroy the popup is destroyed once closed, unless it hands over to
	/// a next popup; otherwise it stays hidden and can be shown again.
	/// </summary>
	public void Close (bool withAnimation = true, bool destroy = true) {
		if (!_isVisible) {
			if (destroy) {
				Destroy();
			}
			return;
		}
		_destroyOnClose = destroy;
		if (_isClosing) {
			return;
		}
		_isClosing = true;

		ChangeButtonStatus(false);
		_content._status = PopupContentStatus.OnExitScreen;
		_content.OnWillExitScreen();

		foreach (BottomPopup bottomPopup in _bottomPopups) {
			if (bottomPopup != null) {
				bottomPopup.Close(withAnimation, true);
			}
		}
		_bottomPopups.Clear();

		HOTween.Kill(window);
		HOTween.Kill(background);
		if (withAnimation) {
			Color clear = background.color;
			clear.a = 0f;
			HOTween.To(background, animationDuration, new TweenParms().Prop("color", clear));
			HOTween.To(window, animationDuration, new TweenParms()
				.Prop("localScale", new Vector3(0.8f, 0.8f, 1f))
				.Ease(EaseType.EaseInExpo)
				.OnComplete(OnCloseAnimDidFinish));
		}
		else {
			OnCloseAnimDidFinish();
		}
	}

	private void OnCloseAnimDidFinish () {
		if (!_isClosing) {
			return;
		}
		_isClosing = false;
		_isVisible = false;
		_content._status = PopupContentStatus.Invisible;
		_content.OnExitScreen();

		// The next popup shows before this one is counted out, so the popup layer stays up.
		Popup next = _nextPopup;
		_nextPopup = null;
		if (next != null) {
			next.Show(true, true, _nextPopupUpdateContent);
		}

		EventManager.PopupInvisible(this);

		List<KeyValuePair<GameObject, string>> callBacks = new List<KeyValuePair<GameObject, string>>(_closeCallBacks);
		_closeCallBacks.Clear();
		foreach (KeyValuePair<GameObject, string> callBack in callBacks) {
			if (callBack.Key != null) {
				callBack.Key.SendMessage(callBack.Value);
			}
		}

		if (_destroyOnClose && next == null) {
			Destroy(gameObject);
		}
		else {
			// Kept alive (its content still hears events while it waits to be shown again, as
			// after handing over to a next popup that may hand back to it), only out of sight.
			Color clear = background.color;
			clear.a = 0f;
			background.color = clear;
			window.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Removes the popup at once, without animation, next popup or close callbacks.
	/// </summary>
	public void Destroy () {
		HOTween.Kill(window);
		HOTween.Kill(background);
		foreach (BottomPopup bottomPopup in _bottomPopups) {
			if (bottomPopup != null) {
				bottomPopup.Close(false, true);
			}
		}
		_bottomPopups.Clear();
		_isClosing = false;
		if (_isVisible) {
			_isVisible = false;
			_content._status = PopupContentStatus.Invisible;
			EventManager.PopupInvisible(this);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// When this popup has closed, next is shown. With updateContent its content is told it
	/// enters the screen again, so it refreshes; without, it comes back as it was left.
	/// </summary>
	public void SetNextPopup (Popup next, bool updateContent = true) {
		_nextPopup = next;
		_nextPopupUpdateContent = updateContent;
	}

	/// <summary>
	/// target gets the message method (SendMessage) when this popup has closed.
	/// </summary>
	public void SetCloseCallBack (GameObject target, string method) {
		_closeCallBacks.Add(new KeyValuePair<GameObject, string>(target, method));
	}

	#endregion

	public void SetTitleText (string text) {
		titleLabel.text = text;
	}

	public void ShowCloseButton (bool visible) {
		buttonClose.SetActive(visible);
	}

	public void ChangeButtonStatus (bool enabled) {
		Button closeButton = buttonClose.GetComponent<Button>();
		if (closeButton != null) {
			closeButton.isActive = enabled;
		}
		_content.OnButtonStatusChanged(enabled);
	}

	/// <summary>
	/// Adds a popup shown along the bottom of the screen while this popup is shown, and closed
	/// with it.
	/// </summary>
	public void AddBottomPopup (BottomPopup bottomPopup) {
		if (bottomPopup == null) {
			return;
		}
		_bottomPopups.Add(bottomPopup);
		if (_isVisible && !_isClosing) {
			bottomPopup.Show(true);
		}
	}

	/// <summary>
	/// Shakes the window for time seconds. The shake grows to magnitude over maxMagnitudeTime
	/// and then dies down.
	/// </summary>
	public void Shake (float magnitude, float time, float maxMagnitudeTime) {
		StopAllCoroutines();
		StartCoroutine(ShakeWindow(magnitude, time, maxMagnitudeTime));
	}

	private IEnumerator ShakeWindow (float magnitude, float time, float maxMagnitudeTime) {
		Vector3 origin = new Vector3(window.localPosition.x, popupShowPositionY, window.localPosition.z);
		float elapsed = 0f;
		while (elapsed < time) {
			float amount;
			if (elapsed < maxMagnitudeTime) {
				amount = elapsed / maxMagnitudeTime;
			}
			else {
				amount = 1f - (elapsed - maxMagnitudeTime) / (time - maxMagnitudeTime);
			}
			Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * (magnitude * amount);
			window.localPosition = origin + offset;
			yield return null;
			elapsed += Time.deltaTime;
		}
		window.localPosition = origin;
	}

	#region Events

	void On_ButtonUp (Button button) {
		if (button.gameObject == buttonClose) {
			_content.OnCloseButtonPressed();
		}
	}

	private void OnPhysicalBackButtonPressed () {
		if (_isVisible && !_isClosing && PopupManager.isTopPopup(this)) {
			_content.OnPhysicalBackButtonPressed();
		}
	}

	#endregion
}
