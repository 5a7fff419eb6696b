/*
 * Slides a confirm bar between its resting place and a spot slideHeight below it with HOTween, and
 * passes Ok and Cancel presses to the GameBoard given in Init. Init must run first, because it
 * records the resting place and stretches the background to the board width. The buttons are
 * switched off while the bar moves and come back on only once the show slide finishes.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using TMPro;

/// <summary>
/// The bar that slides up over the game board to confirm a booster (Thunderbolt) with "Ok" or
/// cancel it with "Cancel"; a tutorial confirmation has no Cancel. OnPopupWillVisible is raised
/// when it starts to show and OnPopupInvisible once it has slid away.
/// </summary>
public class BoosterConfirmPopup : MonoBehaviour {

	public static event Action OnPopupWillVisible;
	public static event Action OnPopupInvisible;

	public SpriteRenderer background;
	public TextMeshPro label;
	public StandardButton okButton;
	public StandardButton cancelButton;
	public float slideHeight = 2f;
	public float animationDuration = 0.25f;

	private GameBoard _gameBoard;
	private bool _isTutorialMode;
	private BoosterType _boosterType = BoosterType.None;
	private Vector3 _shownPosition;
	private bool _isVisible = false;

	public BoosterType boosterType {
		get { return _boosterType; }
	}

	public void Init (GameBoard gameBoard, float width, bool isTutorialMode) {
		_gameBoard = gameBoard;
		_isTutorialMode = isTutorialMode;
		// The position at Init counts as the shown one, and Show and Hide slide relative to it, so
		// Init must run while the bar sits at rest.
		_shownPosition = transform.localPosition;
		Vector3 scale = background.transform.localScale;
		float spriteWidth = background.sprite != null ? background.sprite.bounds.size.x : 0f;
		// A background with no sprite keeps its scale, which avoids dividing by zero. For example,
		// a width of 6 over a 2-unit sprite gives scale.x 3.
		if (spriteWidth > 0f) {
			scale.x = width / spriteWidth;
			background.transform.localScale = scale;
		}
		cancelButton.gameObject.SetActive(!isTutorialMode);
	}

	public void Show (BoosterType type) {
		_boosterType = type;
		label.text = Booster.GetLocalizedName(type);
		// If the bar is already visible, Show only swaps the booster and label, with no new slide
		// and no OnPopupWillVisible.
		if (_isVisible) {
			return;
		}
		_isVisible = true;
		if (OnPopupWillVisible != null) {
			OnPopupWillVisible();
		}
		SetInputEnabled(false);
		// Running tweens are killed first, so an unfinished hide slide stops moving the bar.
		HOTween.Kill(transform);
		transform.localPosition = _shownPosition - new Vector3(0f, slideHeight, 0f);
		HOTween.To(transform, animationDuration, new TweenParms()
			.Prop("localPosition", _shownPosition)
			.Ease(EaseType.EaseOutExpo)
			.OnComplete(OnShowAnimDidFinish));
	}

	public void Hide () {
		if (!_isVisible) {
			return;
		}
		_isVisible = false;
		// Input goes off at once, so Ok or Cancel cannot be pressed while the bar slides away.
		SetInputEnabled(false);
		HOTween.Kill(transform);
		HOTween.To(transform, animationDuration, new TweenParms()
			.Prop("localPosition", _shownPosition - new Vector3(0f, slideHeight, 0f))
			.Ease(EaseType.EaseInExpo)
			.OnComplete(OnHideAnimDidFinish));
	}

	public void SetInputEnabled (bool enabled) {
		okButton.isActive = enabled;
		cancelButton.isActive = enabled;
	}

	private void OnShowAnimDidFinish () {
		SetInputEnabled(true);
	}

	private void OnHideAnimDidFinish () {
		if (OnPopupInvisible != null) {
			OnPopupInvisible();
		}
	}

	private void On_ButtonUp (Button button) {
		if (button.buttonName == "Ok") {
			_gameBoard.OnConfirmPopupOkButtonPressed(_boosterType, _isTutorialMode);
		}
		else if (button.buttonName == "Cancel") {
			_gameBoard.OnConfirmPopupCancelButtonPressed(_boosterType);
		}
	}
}
