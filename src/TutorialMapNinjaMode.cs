using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The map tutorial hint pointing at the Ninja mode tab. Init puts it at the target's world position, in front of
/// the camera's scene; Hide fades it out and removes it.
/// </summary>
public class TutorialMapNinjaMode : MonoBehaviour {

	public SpriteRenderer hand;
	public float fadeDuration = 0.25f;

	public void Init (Vector3 targetPosition, Camera camera) {
		transform.position = new Vector3(targetPosition.x, targetPosition.y, camera.transform.position.z + camera.nearClipPlane + 1f);
	}

	public void Hide () {
		Color clear = hand.color;
		clear.a = 0f;
		HOTween.To(hand, fadeDuration, new TweenParms()
			.Prop("color", clear)
			.OnComplete(OnHideAnimDidFinish));
	}

	private void OnHideAnimDidFinish () {
		Destroy(gameObject);
	}
}
