using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Holoville.HOTween;

/// <summary>
/// A booster slot of the in-game board. It tells its receiver (the board) of presses with
/// OnBoosterButtonDown/OnBoosterButtonUp and of the end of its unlock animation with
/// OnBoosterButtonUnlockAnimDidFinish. While the booster is out of stock it can count down to
/// its next free refill.
/// </summary>
public class BoosterButton : GameBoardButton {

	public SpriteRenderer icon;
	public List<BoosterSpriteItem> boosterSprites = new List<BoosterSpriteItem>();
	public BoosterButtonBadge badge;
	public TextMeshPro timerLabel;
	public float unlockAnimDuration = 1f;

	private static readonly Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private BoosterType _boosterType = BoosterType.None;
	private int _count = 0;
	private bool _isBoosterEnabled = true;
	private bool _isTimerRunning = false;
	private long _timerEndTime;

	public BoosterType boosterType {
		get { return _boosterType; }
	}

	public int count {
		get { return _count; }
		set { SetCount(value); }
	}

	public bool isBoosterEnabled {
		get { return _isBoosterEnabled; }
	}

	public bool isTimerRunning {
		get { return _isTimerRunning; }
	}

	public void SetBoosterType (BoosterType type) {
		_boosterType = type;
		icon.sprite = BoosterSpriteItem.GetSprite(boosterSprites, type);
		icon.gameObject.SetActive(type != BoosterType.None);
		badge.gameObject.SetActive(type != BoosterType.None);
	}

	public void SetCount (int count) {
		_count = count;
		badge.SetNumber(count);
	}

	public void SetBoosterEnabled (bool enabled) {
		_isBoosterEnabled = enabled;
		icon.color = enabled ? Color.white : disabledColor;
	}

	public void ShowUnlockAnim () {
		Vector3 scale = transform.localScale;
		transform.localScale = Vector3.zero;
		HOTween.To(transform, unlockAnimDuration, new TweenParms()
			.Prop("localScale", scale)
			.Ease(EaseType.EaseOutExpo)
			.OnComplete(OnUnlockAnimDidFinish));
	}

	/// <summary>
	/// Shows the time left until fillStartTime + duration (seconds, GMT) until StopTimer.
	/// </summary>
	public void StartTimer (long fillStartTime, int duration) {
		_timerEndTime = fillStartTime + duration;
		if (_isTimerRunning) {
			return;
		}
		_isTimerRunning = true;
		timerLabel.gameObject.SetActive(true);
		StartCoroutine("UpdateTimer");
	}

	public void StopTimer () {
		if (!_isTimerRunning) {
			return;
		}
		_isTimerRunning = false;
		StopCoroutine("UpdateTimer");
		timerLabel.gameObject.SetActive(false);
	}

	private IEnumerator UpdateTimer () {
		while (true) {
			long left = _timerEndTime - Ixtefen.Utils.GetGMTInSeconds();
			if (left < 0) {
				left = 0;
			}
			timerLabel.text = string.Format("{0:00}:{1:00}", left / 60, left % 60);
			yield return new WaitForSeconds(1f);
		}
	}

	private void OnUnlockAnimDidFinish () {
		SendToReceiver("OnBoosterButtonUnlockAnimDidFinish");
	}

	protected override void OnButtonDown () {
		base.OnButtonDown();
		SendToReceiver("OnBoosterButtonDown");
	}

	protected override void OnButtonUp (bool byTouch) {
		base.OnButtonUp(byTouch);
		if (byTouch) {
			SendToReceiver("OnBoosterButtonUp");
		}
	}
}
