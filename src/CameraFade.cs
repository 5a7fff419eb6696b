/*
 * Draws fadeTexture over the whole screen in OnGUI, tinted with color at alpha, and Update moves
 * alpha toward targetAlpha at fadeSpeed per unscaled second. FadeFrom shows the flash colour and
 * starts fading it out at once. EventManager fades wait for their delay in a coroutine and then
 * set the target. Each new request first stops any pending coroutine, so a delayed fade cannot
 * overwrite a newer one.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A full-screen colour over the camera's view: the damage flash, and the dimming asked for by FadeToBlack / FadeToWhite.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Texture2D fadeTexture;

	public Color flashColor = Color.white;

	private Color color = Color.black;

	private float alpha;

	private float targetAlpha;

	private float fadeSpeed;

	/// <summary>
	/// Flashes: the colour starts at alpha and fades out in time seconds.
	/// </summary>
	public void FadeFrom(float fromAlpha, float time)
	{
		StopAllCoroutines();

		color = flashColor;

		alpha = fromAlpha;

		FadeTo(0, time);
	}

	private void FadeTo(float toAlpha, float time)
	{
		targetAlpha = toAlpha;

		// A zero or negative time jumps straight to the target and avoids dividing by zero.
		if (time <= 0)
		{
			alpha = toAlpha;
		}
		else
		{
			// The speed makes the fade last time seconds, e.g. alpha 0.6 to 0 over 0.3 s gives 2
			// per second.
			fadeSpeed = Mathf.Abs(toAlpha - alpha) / time;
		}
	}

	void Update()
	{
		if (alpha != targetAlpha)
		{
			// Unscaled time keeps fades running while the time scale is zero.
			alpha = Mathf.MoveTowards(alpha, targetAlpha, fadeSpeed * Time.unscaledDeltaTime);
		}
	}

	void OnGUI()
	{
		if (alpha <= 0 || fadeTexture == null)
		{
			return;
		}

		GUI.color = new Color(color.r, color.g, color.b, alpha);

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}

	private void OnFadeToBlack(float amount, float time, float delay)
	{
		StopAllCoroutines();

		StartCoroutine(Fade(Color.black, amount, time, delay));
	}

	private void OnFadeToWhite(float time, float delay)
	{
		StopAllCoroutines();

		StartCoroutine(Fade(color, 0, time, delay));
	}

	IEnumerator Fade(Color toColor, float toAlpha, float time, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		// The tint changes only when nothing is showing, so a visible overlay never jumps colour
		// mid-fade.
		if (alpha <= 0)
		{
			color = toColor;
		}

		FadeTo(toAlpha, time);
	}

	void OnEnable()
	{
		EventManager.OnFadeToBlack += OnFadeToBlack;
		EventManager.OnFadeToWhite += OnFadeToWhite;
	}

	void OnDisable()
	{
		EventManager.OnFadeToBlack -= OnFadeToBlack;
		EventManager.OnFadeToWhite -= OnFadeToWhite;
	}
}
