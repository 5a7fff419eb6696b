using UnityEngine;
using System.Collections;

/// <summary>
/// The "level complete" banner played over the board. It grows in, stays, and when done tells the
/// game controller (OnLevelCompleteAnimationDidFinish) and removes itself. It runs on real time,
/// since the game is slowed down meanwhile; speed scales its length.
/// </summary>
public class LevelCompleteAnimation : MonoBehaviour {

	public Transform banner;
	public float appearDuration = 0.4f;
	public float stayDuration = 1.2f;

	public void Play (float speed, GameController gameController) {
		StartCoroutine(PlayAnimation(speed, gameController));
	}

	private IEnumerator PlayAnimation (float speed, GameController gameController) {
		float appear = appearDuration / speed;
		float total = (appearDuration + stayDuration) / speed;
		float elapsed = 0f;
		while (elapsed < total) {
			float scale = Mathf.Clamp01(elapsed / appear);
			banner.localScale = new Vector3(scale, scale, 1f);
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		gameController.gameObject.SendMessage("OnLevelCompleteAnimationDidFinish");
		Destroy(gameObject);
	}
}
