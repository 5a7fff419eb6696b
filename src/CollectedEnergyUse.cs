using UnityEngine;
using System.Collections;

/// <summary>
/// The animation that spends the energy friends sent: an energy icon flies from startPosition to
/// endPosition (the energy cell), the collected energy is then moved into the energy item, and the
/// callback target gets callbackMethod (with callbackParameter if one is given).
/// </summary>
public class CollectedEnergyUse : MonoBehaviour {

	public SpriteRenderer icon;

	public void Init (Vector3 startPosition, Vector3 endPosition, float duration, int sortingOrder, GameObject callbackTarget, object callbackParameter, string callbackMethod) {
		icon.sortingOrder = sortingOrder;
		transform.position = startPosition;
		StartCoroutine(Fly(startPosition, endPosition, duration, callbackTarget, callbackParameter, callbackMethod));
	}

	private IEnumerator Fly (Vector3 startPosition, Vector3 endPosition, float duration, GameObject callbackTarget, object callbackParameter, string callbackMethod) {
		float elapsed = 0f;
		while (elapsed < duration) {
			transform.position = Vector3.Lerp(startPosition, endPosition, elapsed / duration);
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		transform.position = endPosition;

		DataManager.Instance.UseCollectedEnergy();

		if (callbackTarget != null && !string.IsNullOrEmpty(callbackMethod)) {
			if (callbackParameter != null) {
				callbackTarget.SendMessage(callbackMethod, callbackParameter);
			}
			else {
				callbackTarget.SendMessage(callbackMethod);
			}
		}
		Destroy(gameObject);
	}
}
