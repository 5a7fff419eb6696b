using UnityEngine;

/// <summary>
/// The level background: it pans a little with the device tilt and shakes with the shape.
/// </summary>
public class GameBackground : MonoBehaviour
{
	/// <summary>
	/// How far the background moves sideways at full tilt.
	/// </summary>
	private const float panDistance = 0.15f;

	private Vector3 basePosition;

	private float panOffset;

	private float shakeMagnitude;
	private float shakeTime;
	private float shakeMaxMagnitudeTime;
	private float shakeElapsed;
	private bool shakeUnscaledTime;

	public void Init(Vector3 position)
	{
		basePosition = position;

		transform.position = position;
	}

	/// <summary>
	/// tilt runs from -1 to 1.
	/// </summary>
	public void Pan(float tilt)
	{
		panOffset = Mathf.Clamp(tilt, -1f, 1f) * panDistance;

		UpdatePosition(Vector3.zero);
	}

	/// <summary>
	/// Shakes for time seconds at magnitude, kept at full strength for maxMagnitudeTime and then fading out.
	/// </summary>
	public void Shake(float magnitude, float time, float maxMagnitudeTime, bool useUnscaledTime)
	{
		shakeMagnitude = magnitude;
		shakeTime = time;
		shakeMaxMagnitudeTime = maxMagnitudeTime;
		shakeUnscaledTime = useUnscaledTime;
		shakeElapsed = 0;
	}

	void Update()
	{
		if (shakeElapsed >= shakeTime)
		{
			return;
		}

		shakeElapsed += shakeUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

		if (shakeElapsed >= shakeTime)
		{
			UpdatePosition(Vector3.zero);

			return;
		}

		float fade = shakeElapsed <= shakeMaxMagnitudeTime ? 1f : 1f - (shakeElapsed - shakeMaxMagnitudeTime) / Mathf.Max(shakeTime - shakeMaxMagnitudeTime, 0.0001f);

		float magnitude = shakeMagnitude * fade;

		UpdatePosition(new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0));
	}

	private void UpdatePosition(Vector3 shakeOffset)
	{
		transform.position = basePosition + new Vector3(panOffset, 0, 0) + shakeOffset;
	}
}
