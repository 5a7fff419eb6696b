using UnityEngine;

/// <summary>
/// Chooses the slash sounds from the touch: a swish when the finger moves fast, and the cut sound, louder for longer cuts.
/// </summary>
public class SlashSoundHelper
{
	/// <summary>
	/// Finger speed in screen pixels per second above which a stroke swishes.
	/// </summary>
	private const float swishSpeed = 1500f;

	/// <summary>
	/// A cut this long (in shape units) or longer plays at full volume.
	/// </summary>
	private const float fullVolumeSliceLength = 4f;

	private SoundManager soundManager;

	private Vector2 lastPosition;

	private float lastTime;

	private bool hasSwished;

	private bool isInsideShape;

	public SlashSoundHelper(SoundManager aSoundManager)
	{
		soundManager = aSoundManager;
	}

	public void OnTouchStart(Vector2 position)
	{
		lastPosition = position;
		lastTime = Time.realtimeSinceStartup;
		hasSwished = false;
		isInsideShape = false;
	}

	public void OnTouchMove(Vector2 position)
	{
		float now = Time.realtimeSinceStartup;
		float dt = now - lastTime;

		if (!hasSwished && dt > 0 && Vector2.Distance(position, lastPosition) / dt > swishSpeed)
		{
			hasSwished = true;

			soundManager.Play("Slash");
		}

		lastPosition = position;
		lastTime = now;
	}

	public void OnTouchEnd(Vector2 position)
	{
		hasSwished = false;
		isInsideShape = false;
	}

	public void OnShapeIntersectionStart()
	{
		isInsideShape = true;
	}

	public void OnShapeIntersectionEnd()
	{
		isInsideShape = false;
	}

	public void OnShapeSliced(float length)
	{
		soundManager.Play("Slice", Mathf.Clamp(length / fullVolumeSliceLength, 0.5f, 1f));

		hasSwished = true;
	}

	public void OnSlashInteruppted()
	{
		if (isInsideShape)
		{
			soundManager.Play("Slash Interrupted");
		}

		isInsideShape = false;
		hasSwished = true;
	}
}
