/*
 * Shows the energy refill countdown as mm:ss on a FlexableLabel. On enable it fetches the energy
 * timer from MainTimer, starts it when energy is below its maximum, and polls it every 0.1 s of
 * unscaled time while it runs. Hide fades _alpha out and then disables the component, which stops
 * polling through OnDisable. Show re-enables it, so OnEnable fetches the timer again. Colors are
 * the base colors scaled by 1 - _darkness, with alpha taken from _alpha.
 */
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;

public class DashboardTimer : MonoBehaviour {

	private MainTimer mainTimer;
	private InGameItemTimer energyTimer;
	private bool isTimerRunning = false;

	/// <summary>
	/// Starts true, so the first Hide call takes effect.
	/// </summary>
	private bool isVisible = true;
	private bool isDark = false;
	[System.NonSerialized]
	public float _darkness = 0f;
	[System.NonSerialized]
	public float _alpha = 1f;
	private Color oBgColor = new Color( 0.168f, 0.0705f, 0.0150f, 0.85f );
	private Color oTextColor = Color.white;

	[Header("Linked Object")]
	public GameObject board;
	public FlexableLabel flexLabel;

	private Color bgColor {
		get {
			float brightness = 1 - _darkness;
			return new Color( oBgColor.r * brightness, oBgColor.g * brightness, oBgColor.b * brightness, oBgColor.a * _alpha );
		}
	}
	private Color textColor {
		get {
			float brightness = 1 - _darkness;
			return new Color( oTextColor.r * brightness, oTextColor.g * brightness, oTextColor.b * brightness, oTextColor.a * _alpha );
		}
	}

	void Awake () {
		mainTimer = MainTimer.Instance;
		flexLabel.SetColors (bgColor, textColor);
	}

	/// <summary>
	/// Ends itself through StopTimer once the timer reports time up.
	/// </summary>
	System.Collections.IEnumerator CheckTimer() {
		while( true ){
			yield return StartCoroutine( Utils.WaitForSecondsIgnoreTimeScale( 0.1f ) );
			int hour, min, sec;
			energyTimer.GetTime( out hour, out min, out sec );
			SetTimerLabel (min, sec);

			if( energyTimer.isTimeUp ){
				StopTimer();
			}
		}
	}

	void UpdateTimer() {
		// A missing timer stops polling; an idle timer is started only if the energy item exists
		// and is below maxAmount.
		energyTimer = (InGameItemTimer)mainTimer.GetTimer(InGameItemKeys.GetEnergyKey());
		if (energyTimer == null)
		{
			StopTimer ();
		}else{
			if( !energyTimer.isRunning ){
				InGameItem item = DataManager.Instance.GetInGameItem( InGameItemKeys.GetEnergyKey() );
				if( item != null ){
					if( item.count < item.settings.maxAmount ){
						energyTimer.StartTimer();
					}
				}
			}
			if( energyTimer.isRunning ){
				StartTimer();
			}

			else{
				StopTimer();
			}
		}
	}

	void StartTimer() {
		if( isTimerRunning ){
			return;
		}
		isTimerRunning = true;
		// Started by name so that StopCoroutine with the same name can stop it.
		StartCoroutine( "CheckTimer" );
	}

	void StopTimer() {
		if( !isTimerRunning ){
			return;
		}
		isTimerRunning = false;
		StopCoroutine( "CheckTimer" );
	}

	void SetTimerLabel( int min, int sec ) {
		// Hours are dropped, e.g. 5 min 7 s shows 05:07.
		flexLabel.text = min.ToString( "D2" ) + ":" + sec.ToString( "D2" );
	}

	public void SetDarkness( bool dark ) {
		if( dark == isDark ){
			return;
		}
		isDark = dark;
		HOTween.To( this, 0.3f, new TweenParms().Prop("_darkness", isDark ? 0.35f : 0).OnUpdate( UpdateColors ) );
	}

	public void Show( bool withAnimation = true ) {
		if( isVisible ){
			return;
		}
		// Re-enabling runs OnEnable, which refreshes the timer and subscribes again.
		enabled = true;
		isVisible = true;
		board.SetActive( true );

		if( withAnimation ){
			HOTween.To( this, 0.25f, new TweenParms().Prop("_alpha", 1f).OnUpdate( UpdateColors ) );
		}
		else{
			_alpha = 1;
			UpdateColors ();
		}
	}
	
	public void Hide( bool withAnimation = true ) {
		if( !isVisible ){
			return;
		}
		isVisible = false;
		if( withAnimation ){
			HOTween.To( this, 0.25f, new TweenParms().Prop("_alpha", 0f).OnUpdate( UpdateColors ).OnComplete( OnHideAnimationDidFinish ) );
		}
		else{
			_alpha = 0;
			UpdateColors ();
			OnHideAnimationDidFinish ();
		}
	}

	void UpdateColors() {
		flexLabel.SetColors( bgColor, textColor );
	}
	
	void OnHideAnimationDidFinish() {
		// A Show during the fade sets isVisible back, so the board stays on.
		if( isVisible ){
			return;
		}
		board.SetActive( false );
		enabled = false;
	}
	
	void OnTimerStatusChanged( Timer timer, bool status ) {
		// Only changes to the energy timer trigger a refresh.
		if( timer.name == InGameItemKeys.GetEnergyKey() ){
			UpdateTimer();
		}
	}
	
	
	void OnEnable(){
		UpdateTimer();
		EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
	}
	
	void OnDisable(){
		StopTimer();
		UnsubscribeEvent();
	}
	
	void OnDestroy() {
		StopTimer();
		UnsubscribeEvent();
	}
	
	void UnsubscribeEvent() {
		EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
	}
}
