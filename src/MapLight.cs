/*
 * A light sprite that fades in or out with HOTween and, once fully shown, flickers from Update.
 * After a random start delay, each burst sets a random alpha a random number of times. It then
 * returns to full alpha and waits a random gap before the next burst. Awake makes it fully
 * transparent.
 */
using UnityEngine;
using Holoville.HOTween;

public class MapLight : MonoBehaviour {

	[Header ("Settings")]
	
	public bool isFlickEnabled = true;
	
	public float minFlickStartDelay;
	public float maxFlickStartDelay = 5f;
	
	public int minFlickCount = 5;
	public int maxFlickCount = 10;
	
	public float minAlpha = 0.75f;
	public float maxAlpha = 1f;
	
	public float minDelayBetweenFlicks = 10f;
	public float maxDelayBetweenFlicks = 30f;
	
	public float minDelayBetweenFlick = 0.1f;
	public float maxDelayBetweenFlick = 0.15f;
	
	
	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Shared working colour. Show, Hide and the flicker change only its alpha and then push it to
	/// the renderer.
	/// </summary>
	private Color color = new Color(1f, 1f, 1f, 0f);
	
	// Flick
	private bool isFlicking = false;
	private int flickCount;
	private float flickStartDelay;
	private float delayBetweenBursts;
	private float delayBetweenSingleFlicks;
	
	
#region Init
	
	void Awake () {
		
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.color = color;
	}
	
#endregion
	
#region Show - Hide
	
	public void Show (bool withAnimation, float delay=0f) {
		
		gameObject.SetActive(true);
		
		// Flickering is switched off during the fade so Update cannot overwrite the tweened alpha.
		// It starts again only when the fade completes.
		isFlicking = false;
		
		color.a = 1f;
		
		if (withAnimation) {
			HOTween.To(spriteRenderer, 1f, new TweenParms()
				.Delay(delay)
				.Prop("color", color)
				.OnComplete(OnShowAnimDidFinish)
			);
		}
		else {
			spriteRenderer.color = color;
			
			OnShowAnimDidFinish();
		}
	}
	
	private void OnShowAnimDidFinish () {
		
		if (isFlickEnabled) {
			StartFlick();
		}
	}
	
	public void Hide (bool withAnimation, float delay=0f) {
	
		// Stops the flicker before fading out. The object is deactivated once the fade ends.
		StopFlick();
		
		color.a = 0f;
		
		if (withAnimation) {
			HOTween.To(spriteRenderer, 1f, new TweenParms()
				.Delay(delay)
				.Prop("color", color)
				.OnComplete(OnHideAnimDidFinish)
			);
		}
		else {
			spriteRenderer.color = color;
			
			OnHideAnimDidFinish();
		}
	}
	
	private void OnHideAnimDidFinish () {
		
		gameObject.SetActive(false);
	}
	
#endregion
	
#region Flick
	
	private void StartFlick () {
		
		isFlicking = true;
		
		// The integer Range excludes its maximum, so the defaults give 5 to 9 steps per burst. The
		// float ranges include both ends.
		flickCount = UnityEngine.Random.Range(minFlickCount, maxFlickCount);
		flickStartDelay = UnityEngine.Random.Range(minFlickStartDelay, maxFlickStartDelay);
		delayBetweenBursts = UnityEngine.Random.Range(minDelayBetweenFlicks, maxDelayBetweenFlicks);
	}
	
	private void StopFlick () {
		
		isFlicking = false;
	}
	
	void Update () {
		
		if (!isFlicking) {
			return;
		}
		
		float d = Time.deltaTime;
		
		// The start delay runs once per StartFlick. After that, Update alternates between the gap
		// between bursts and the short delays inside a burst.
		if (flickStartDelay > 0) {
			flickStartDelay -= d;
		}
		else {
		
			if (delayBetweenBursts <= 0) {
				if (delayBetweenSingleFlicks <= 0) {
					
					// Decrementing before the check means a count of 5 gives 4 dimmed flicks, and
					// the fifth step restores full alpha and rolls a new gap and count.
					flickCount -= 1;
					if (flickCount > 0) {
						color.a = UnityEngine.Random.Range(minAlpha, maxAlpha);
						delayBetweenSingleFlicks = UnityEngine.Random.Range(minDelayBetweenFlick, maxDelayBetweenFlick);
					}
					else {
						color.a = 1f;
						delayBetweenBursts = UnityEngine.Random.Range(minDelayBetweenFlicks, maxDelayBetweenFlicks);
						flickCount = UnityEngine.Random.Range(minFlickCount, maxFlickCount);
					}
						
					spriteRenderer.color = color;
				}
				else {
					delayBetweenSingleFlicks -= d;
				}
			}
			else {
				delayBetweenBursts -= d;
			}
		}
	}
	
#endregion
	
}
