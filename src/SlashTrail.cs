using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

/// <summary>
/// The trail that follows the finger; its look follows the slash type.
/// </summary>
public class SlashTrail : MonoBehaviour
{
	[Header("Linked Objects")]
	public SmoothTrail normalTrail;
	public SmoothTrail powerSlashTrail;
	public SmoothTrail bossTrail;

	private SmoothTrail activeTrail;

	private bool isDrawing;

	void Awake()
	{
		activeTrail = normalTrail;
	}

	/// <summary>
	/// The first point of a stroke moves the trail there without drawing; later points draw.
	/// </summary>
	public void Draw(Vector3 worldPoint)
	{
		if (!isDrawing)
		{
			activeTrail.Emit = false;
		}

		activeTrail.transform.position = worldPoint;

		activeTrail.Emit = true;

		isDrawing = true;
	}

	public void Stop()
	{
		isDrawing = false;

		activeTrail.Emit = false;
	}

	public void SetSlashType(SlashType type)
	{
		SmoothTrail trail = normalTrail;

		if (type == SlashType.PowerSlash)
		{
			trail = powerSlashTrail;
		}
		else if (type == SlashType.BossMid || type == SlashType.BossHi)
		{
			trail = bossTrail;
		}

		if (trail == activeTrail)
		{
			return;
		}

		activeTrail.Emit = false;

		activeTrail = trail;

		isDrawing = false;
	}
}
