/*
 * A tappable map gift that counts down to an end time, writes the remaining time into a label in
 * one of three localized formats, and reports expiry to its Map. Init must run first, because the
 * timer, expiry and button handlers all use the stored map and the timer label. StartTimer starts
 * two loops: a coroutine that polls every 0.1 unscaled seconds, and an idle animation that
 * reschedules itself. Reaching OpenFull or Collected stops the timer, as do expiry and
 * destruction. Status changes swap the closed and opened objects and play clips or tweens, and
 * they report the end through one stored callback that later calls replace.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Duello;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using I2.Loc;

public class MapGift : Button {
	
	public enum GiftStatus {
		Closed = 0,
		OpenFull = 1,
		Collected = 2,
		Expired = 3
	}
	
	public delegate void OnAnimComplete (MapGift mapGift);
	
	
	/// <summary>
	/// A new gift starts as Closed, so calling SetStatus(Closed) on it returns early and changes
	/// nothing.
	/// </summary>
	private GiftStatus _status = GiftStatus.Closed;
	private Map _map;
	private bool isTimerRunning = false;
	/// <summary>
	/// Holds only one pending callback at a time. OnAnimationDidFinish clears it after calling it,
	/// so it fires at most once.
	/// </summary>
	private OnAnimComplete onAnimComplete;
	private string txtTimeWithDays;
	private string txtTimeWithMin;
	private string txtTimeWithSecs;
	
	[SerializeField]
	private string _id;
	public string id {
		get {
			return _id;
		}
	}
	
	[SerializeField]
	private long _endTime;
	public long endTime {
		get {
			return _endTime;
		}
	}
	
	public GiftStatus status {
		get {
			return _status;
		}
	}
	
	[SerializeField]
	private Animation animController;
	
	[SerializeField]
	private AnimationClip openAnim;
	
	[SerializeField]
	private AnimationClip collectAnim;
	
	[SerializeField]
	private AnimationClip idleAnim;
	
	[SerializeField]
	private GameObject goClosed;
	[SerializeField]
	private GameObject goOpenedContainer;
	[SerializeField]
	private GameObject goGiftContainer;
	
	[SerializeField]
	private FlexableLabel timerLabel;
	
	[SerializeField]
	private SpriteRenderer spriteRendererClosed;
	[SerializeField]
	private SpriteRenderer spriteRendererButtom;
	[SerializeField]
	private SpriteRenderer spriteRendererLid;
	
	private Color _color = Color.white;
	public Color color {
		get {
			return _color;
		}
		set {
			SetColor(value);
		}
	}
	
	#region Init Methods
	
	protected override void Awake () {
		
		base.Awake ();
		
		// Cache texts
		txtTimeWithDays = LocalizationManager.GetTermTranslation("GENERAL/SHORT_TEXT_DAY_HOUR_MIN");
		// The three templates are cached once here and later passed to string.Format with two or
		// three numeric arguments.
		txtTimeWithMin = LocalizationManager.GetTermTranslation("GENERAL/SHORT_TEXT_HOUR_MIN");
		txtTimeWithSecs = LocalizationManager.GetTermTranslation("GENERAL/SHORT_TEXT_MIN_SEC");
	}
	
	public void Init (Map map, string id) {
		
		this._map = map;
		this._id = id;
		
		this.timerLabel.SetColors(new Color(0.168f, 0.0705f, 0.015f, 0.7f), Color.white);
	}
	
	#endregion
	
	#region Timer Methods
	
	/// <summary>
	/// While the timer is already running, a second call is ignored, including its new endTime.
	/// </summary>
	public void StartTimer (long endTime) {
		
		if (isTimerRunning) {
			return;
		}
		isTimerRunning = true;
		
		this._endTime = endTime;
		
		timerLabel.gameObject.SetActive(true);
		// The coroutine is started by name because StopTimer can only stop a string-started
		// coroutine with StopCoroutine("CheckTimer").
		StartCoroutine("CheckTimer");
		
		PlayTimerIdleAnimation();
		
		// This first update fills the label straight away. If endTime is already past, it also
		// runs TimeIsUp before StartTimer returns.
		UpdateTimer();
	}
	
	private void StopTimer () {
		
		if (!isTimerRunning) {
			return;
		}
		isTimerRunning = false;
		
		StopCoroutine("CheckTimer");
		
		if (timerLabel != null && timerLabel.gameObject != null) {
			timerLabel.gameObject.SetActive(false);
		}
	}
	
	private IEnumerator CheckTimer () {
		
		while (true) {
			
			UpdateTimer();
			
			// Waiting with an unscaled timer keeps the countdown ticking even when the game's time
			// scale is zero.
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.1f));
		}
	}
	
	private void UpdateTimer () {
		
		// A negative remainder is clamped to 0, so the label shows zero and the expiry check below
		// still fires.
		long duration = this._endTime - Utils.GetGMTInSeconds();
		if (duration < 0) {
			duration = 0;
		}
	
		// Days - Hours - Mins
		if (duration > 86400) {
			int days, hours, mins;
			Utils.GetTimeWithDay(duration, out days, out hours, out mins);
			SetTimerLabelWithDay(days, hours, mins);
		}
		// Hours - Mins
		else {
			int hours, mins, secs;
			Utils.GetTime(duration, out hours, out mins, out secs);
			// When GetTime returns no whole hours, the label switches to the minutes and seconds
			// format.
			if (hours > 0) {
				SetTimerLabelWithHours(hours, mins);
			}
			// Mins - Secs
			else {
				SetTimerLabelWithMins(mins, secs);
			}
		}
		
		// This fires only once per run, because TimeIsUp stops the timer and ends the polling
		// coroutine.
		if (duration == 0) {
			
			TimeIsUp();
		}
	}
	
	private void SetTimerLabelWithDay (int days, int hours, int mins) {
		timerLabel.text = string.Format(txtTimeWithDays, days, hours, mins);
	}
	
	private void SetTimerLabelWithHours (int hours, int mins) {
		timerLabel.text = string.Format(txtTimeWithMin, hours, mins);
	}
	
	private void SetTimerLabelWithMins (int mins, int secs) {
		timerLabel.text = string.Format(txtTimeWithSecs, mins, secs);
	}
	
	/// <summary>
	/// Stopping first clears isTimerRunning, so a StartTimer call made from the map's expiry
	/// handler is not ignored.
	/// </summary>
	private void TimeIsUp () {
		
		StopTimer();
		
		_map.OnGiftExpired(this);
	}
	
	#endregion
	
	#region Animation Methods
	
	/// <summary>
	/// A repeated status returns before the callback is stored, so the callback passed with that
	/// call is never invoked.
	/// </summary>
	public void SetStatus (GiftStatus status, bool withAnimation=true, OnAnimComplete onAnimCompleteFunc=null) {
		
		if (this._status == status) {
			return;
		}
		this._status = status;
		
		this.onAnimComplete = onAnimCompleteFunc;
		
		// Stops whatever clip is playing so the new status starts from a clean animation state.
		animController.Stop();
		
		if (status == GiftStatus.Closed) {
			
			goClosed.SetActive(true);
			goOpenedContainer.SetActive(false);
		}
		else if (status == GiftStatus.OpenFull) {
			
			goClosed.SetActive(false);
			
			if (withAnimation) {
				animController.Play(openAnim.name);
				// The callback runs after a fixed 1.5 seconds rather than when the clip really
				// ends.
				Invoke("OnAnimationDidFinish", 1.5f);
			}
			else {
				goOpenedContainer.SetActive(true);
				goGiftContainer.SetActive(true);
				// Without animation, the callback runs synchronously before SetStatus returns.
				OnAnimationDidFinish();
			}
			
			StopTimer();
		}
		else if (status == GiftStatus.Collected) {
			
			goClosed.SetActive(false);
			
			if (withAnimation) {
				animController.Play(collectAnim.name);
				Invoke("OnAnimationDidFinish", 1.5f);
			}
			else {
				goOpenedContainer.SetActive(true);
				goGiftContainer.SetActive(false);
				OnAnimationDidFinish();
			}
			
			StopTimer();
		}
		else if (status == GiftStatus.Expired) {
			// PlayExpireAnimation stores the callback again itself and tweens the closed box away.
			PlayExpireAnimation(onAnimCompleteFunc);
		}
	}
	
	public void SetColor (Color color) {
		
		this._color = color;
		
		Color newColor = color;
		this.spriteRendererLid.color = newColor;
		
		this.spriteRendererClosed.color = newColor;
		
		this.spriteRendererButtom.color = newColor;
	}
	
#region Appear
	
	/// <summary>
	/// HOTween.From starts at 1.5x scale and zero alpha and tweens back to the current values. The
	/// callback is tied to the 0.31 s fade, so it fires after the 0.3 s scale tween.
	/// </summary>
	public void PlayAppearAnimation (OnAnimComplete onAnimCompleteFunc) {
		
		this.onAnimComplete = onAnimCompleteFunc;
		
		// Scale in
		HOTween.From(transform, 0.3f, new TweenParms()
			.Prop("localScale", new Vector3(1.5f, 1.5f, 1f))
			.Ease(EaseType.EaseInExpo)
		);
		
		// Fade
		HOTween.From(spriteRendererClosed, 0.31f, new TweenParms()
			.Prop("color", new Color(1f, 1f, 1f, 0f))
			.OnComplete(new TweenDelegate.TweenCallback(OnAnimationDidFinish))
		);
	}
	
#endregion
#region Expire
	
	/// <summary>
	/// Shows the closed box again, then grows it to 1.3x while fading it to transparent. The
	/// callback is tied to the slightly longer fade.
	/// </summary>
	private void PlayExpireAnimation (OnAnimComplete onAnimCompleteFunc) {
		
		this.onAnimComplete = onAnimCompleteFunc;
		
		goClosed.SetActive(true);
		goOpenedContainer.SetActive(false);
		
		// Scale out
		HOTween.To(transform, 0.45f, new TweenParms()
			.Prop("localScale", new Vector3(1.3f, 1.3f, 1f))
			.Ease(EaseType.EaseOutSine)
		);

		// Fade
		HOTween.To(spriteRendererClosed, 0.46f, new TweenParms()
			.Prop("color", new Color(1f, 1f, 1f, 0f))
			.Ease(EaseType.EaseOutSine)
			.OnComplete(new TweenDelegate.TweenCallback(OnAnimationDidFinish))
		);
	}
	
#endregion
	
	private void OnAnimationDidFinish () {
		
		if (onAnimComplete != null) {
			onAnimComplete(this);
		}
		onAnimComplete = null;
	}
	
	private void PlayTimerIdleAnimation () {
		
		StartCoroutine(PlayTimerIdleAnimation(UnityEngine.Random.Range(5f, 10f)));
	}
	
	/// <summary>
	/// Each cycle waits a random 5–10 seconds of scaled time, plays the idle clip only if the timer
	/// is still running, then schedules the next cycle.
	/// </summary>
	IEnumerator PlayTimerIdleAnimation (float delay) {
	
		yield return new WaitForSeconds(delay);
		
		if (isTimerRunning) {
			animController.Play(idleAnim.name);
			
			PlayTimerIdleAnimation();
		}
	}
	
#endregion
	
	#region Button Delegates
	
	protected override void OnButtonDown () {
		
		base.OnButtonDown();
		
		_map.OnMapGiftButtonDown (this);
	}
	
	/// <summary>
	/// Only touch releases are reported to the map.
	/// </summary>
	protected override void OnButtonUp (bool byTouch) {
		
		base.OnButtonUp(byTouch);
		
		if (byTouch) {
			_map.OnMapGiftButtonUp (this);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Stops the timer and cancels any pending Invoke, so the callback cannot fire on a destroyed
	/// gift.
	/// </summary>
	protected override void OnDestroy () {
		
		base.OnDestroy();
		
		StopTimer();
		
		CancelInvoke("OnAnimationDidFinish");
		StopCoroutine(PlayTimerIdleAnimation(0f));
	}
}
