using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Shows the slashes left in a level with a slash limit.
/// </summary>
public class SlashCounter : MonoBehaviour
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;

	private Vector3 originalScale = Vector3.one;

	void Awake()
	{
		originalScale = transform.localScale;
	}

	public void SetSlash(int count, bool withAnimation)
	{
		label.text = count.ToString();

		if (withAnimation)
		{
			Punch(1.2f);
		}
	}

	/// <summary>
	/// The count rises with an extra slash booster.
	/// </summary>
	public void ChangeSlashWithBooster(int count)
	{
		label.text = count.ToString();

		Punch(1.5f);
	}

	private void Punch(float scale)
	{
		transform.localScale = originalScale;

		HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", originalScale * scale).Loops(2, LoopType.Yoyo));
	}
}
