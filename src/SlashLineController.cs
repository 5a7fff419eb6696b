/*
 * Draws short-lived lines in an effects container: a ray for a successful cut, chosen by slash
 * type, and a warning line for a refused one. Both go through ShowLine, which places, rotates and
 * stretches a copy of the prefab between the two points, then starts a coroutine that destroys it
 * after that line's duration. Init must run first to set the container and depth.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Draws the ray left by a successful cut and the warning line of a cut that was refused.
/// </summary>
public class SlashLineController : MonoBehaviour
{
	private const float rayDuration = 0.3f;

	private const float warningLineDuration = 0.6f;

	[Header("Prefabs")]
	public GameObject slashRayPrefab;
	public GameObject powerSlashRayPrefab;
	public GameObject bossSlashRayPrefab;
	public GameObject warningLinePrefab;

	/// <summary>
	/// The depth given to every line in the container's local space, set by Init.
	/// </summary>
	private float z;

	private Transform container;

	public void Init(SlashType slashType, float lineZ, Transform fxContainer, GameController controller)
	{
		z = lineZ;
		container = fxContainer;
	}

	public void ShowSlashRay(SlashType slashType, Vector2 point1, Vector2 point2)
	{
		ShowLine(GetRayPrefab(slashType), point1, point2, rayDuration);
	}

	public void ShowWarningLine(Vector2 point1, Vector2 point2)
	{
		ShowLine(warningLinePrefab, point1, point2, warningLineDuration);
	}

	private GameObject GetRayPrefab(SlashType slashType)
	{
		if (slashType == SlashType.PowerSlash)
		{
			return powerSlashRayPrefab;
		}

		// Both boss slash types share one ray.
		if (slashType == SlashType.BossMid || slashType == SlashType.BossHi)
		{
			return bossSlashRayPrefab;
		}

		return slashRayPrefab;
	}

	/// <summary>
	/// The line's prefab is one unit long along x; it is stretched from point1 to point2.
	/// </summary>
	private void ShowLine(GameObject prefab, Vector2 point1, Vector2 point2, float duration)
	{
		if (prefab == null)
		{
			return;
		}

		Transform line = Instantiate(prefab).transform;

		line.parent = container;

		Vector2 middle = (point1 + point2) * 0.5f;

		line.localPosition = new Vector3(middle.x, middle.y, z);

		// The angle of the direction from point1 to point2; from (0,0) to (1,1) gives 45 degrees.
		line.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(point2.y - point1.y, point2.x - point1.x) * Mathf.Rad2Deg);

		Vector3 scale = line.localScale;
		// Only x is stretched, so a line from (0,0) to (3,4) becomes 5 units long while y and z
		// keep the prefab's scale.
		scale.x = Vector2.Distance(point1, point2);
		line.localScale = scale;

		StartCoroutine(RemoveLine(line.gameObject, duration));
	}

	IEnumerator RemoveLine(GameObject line, float delay)
	{
		yield return new WaitForSeconds(delay);

		// Skips a line that was already destroyed before the delay ended.
		if (line)
		{
			Destroy(line);
		}
	}
}
