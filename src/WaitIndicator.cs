using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The busy spinner shown while the screen is locked. Hide fades it out, tells its owner with
/// OnWaitIndicatorInvisible and destroys it.
/// </summary>
public class WaitIndicator : MonoBehaviour {

	public Transform spinner;
	public SpriteRenderer background;
	public float rotationSpeed = 360f;
	public float fadeDuration = 0.2f;

	private GameObject _owner;
	private bool _isHiding = false;

	public void Init (GameObject owner) {
		_owner = owner;
	}

	public void Show () {
		_isHiding = false;
		HOTween.Kill(background);
		gameObject.SetActive(true);
		Color color = background.color;
		color.a = 1f;
		background.color = color;
	}

	public void Hide () {
		if (_isHiding) {
			return;
		}
		_isHiding = true;
		Color clear = background.color;
		clear.a = 0f;
		HOTween.To(background, fadeDuration, new TweenParms()
			.Prop("color", clear)
			.OnComplete(OnHideAnimDidFinish));
	}

	void Update () {
		spinner.Rotate(0f, 0f, -rotationSpeed * Time.unscaledDeltaTime);
	}

	private void OnHideAnimDidFinish () {
		if (_owner != null) {
			_owner.SendMessage("OnWaitIndicatorInvisible");
		}
		Destroy(gameObject);
	}
}
