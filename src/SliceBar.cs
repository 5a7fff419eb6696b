using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The Boss-mode bar: the boss's remaining hit points as a fraction of the full bar.
/// </summary>
public class SliceBar : MonoBehaviour
{
	/// <summary>
	/// The bar texture's height in pixels, scaled by pixelToPointRatio into world units.
	/// </summary>
	private const float textureHeight = 28f;

	private Vector2 _size;

	[Header("Linked Objects")]
	public Transform fill;

	public Vector2 size
	{
		get { return _size; }
	}

	public void Init(float width)
	{
		_size = new Vector2(width, textureHeight * iSlash.Config.pixelToPointRatio);

		fill.localPosition = new Vector3(-_size.x * 0.5f, fill.localPosition.y, fill.localPosition.z);

		SetPercentage(1f, false);
	}

	/// <summary>
	/// The fill is scaled from the bar's left end.
	/// </summary>
	public void SetPercentage(float percent, bool withAnimation = true)
	{
		Vector3 scale = new Vector3(_size.x * Mathf.Clamp01(percent), 1f, 1f);

		if (withAnimation)
		{
			HOTween.To(fill, 0.3f, new TweenParms().Prop("localScale", scale));
		}
		else
		{
			fill.localScale = scale;
		}
	}
}
