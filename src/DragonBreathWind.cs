using UnityEngine;
using System.Collections;
using iSlash;

/// <summary>
/// The gust of the Dragon Breath booster: after delay it sweeps across the screen in the wind's
/// direction, then removes itself.
/// </summary>
public class DragonBreathWind : MonoBehaviour {

	public float duration = 1f;
	public float travelWidth = 12f;

	public void Init (Direction direction, float delay) {
		StartCoroutine(Blow(direction, delay));
	}

	private IEnumerator Blow (Direction direction, float delay) {
		float sign = (direction == Direction.Right) ? 1f : -1f;
		Vector3 from = new Vector3(-sign * travelWidth * 0.5f, 0f, transform.position.z);
		Vector3 to = new Vector3(sign * travelWidth * 0.5f, 0f, transform.position.z);
		transform.localScale = new Vector3(sign, 1f, 1f);
		transform.position = from;
		yield return new WaitForSeconds(delay);

		float elapsed = 0f;
		while (elapsed < duration) {
			transform.position = Vector3.Lerp(from, to, elapsed / duration);
			yield return null;
			elapsed += Time.deltaTime;
		}
		Destroy(gameObject);
	}
}
