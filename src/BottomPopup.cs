using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A small popup that slides up from the bottom of the screen under a Popup (Popup.AddBottomPopup)
/// and slides away when closed. Its events are registered while it is enabled.
/// </summary>
public class BottomPopup : MonoBehaviour {

	public Vector3 defaultAppearPos;
	public Vector3 defaultDisappearPos;
	public float animationDuration = 0.3f;

	private bool _isVisible = false;

	public void Show (bool withAnimation) {
		if (_isVisible) {
			return;
		}
		_isVisible = true;
		HOTween.Kill(transform);
		if (withAnimation) {
			transform.localPosition = defaultDisappearPos;
			HOTween.To(transform, animationDuration, new TweenParms()
				.Prop("localPosition", defaultAppearPos)
				.Ease(EaseType.EaseOutExpo));
		}
		else {
			transform.localPosition = defaultAppearPos;
		}
	}

	/// <summary>
	/// Slides the popup away; with destroy it is destroyed once gone.
	/// </summary>
	public void Close (bool withAnimation, bool destroy) {
		_isVisible = false;
		HOTween.Kill(transform);
		if (withAnimation) {
			TweenParms parms = new TweenParms()
				.Prop("localPosition", defaultDisappearPos)
				.Ease(EaseType.EaseInExpo);
			if (destroy) {
				parms.OnComplete(OnCloseAnimDidFinish);
			}
			HOTween.To(transform, animationDuration, parms);
		}
		else {
			transform.localPosition = defaultDisappearPos;
			if (destroy) {
				Destroy(gameObject);
			}
		}
	}

	private void OnCloseAnimDidFinish () {
		Destroy(gameObject);
	}

	void OnEnable () {
		RegisterEvents();
	}

	void OnDisable () {
		UnregisterEvents();
	}

	protected virtual void RegisterEvents () {
	}

	protected virtual void UnregisterEvents () {
	}
}
