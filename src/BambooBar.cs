using UnityEngine;
using Holoville.HOTween;

using Ixtefen;

/// <summary>
/// The Standard-mode bar: the shape's remaining percentage, with a ribbon at the target percentage.
/// Percentages are fractions, where 1 means full.
/// </summary>
public class BambooBar : MonoBehaviour
{
	private const float sliceOffsetMinX = 0.025f;
	private const float sliceOffsetMaxX = 0.075f;

	/// <summary>
	/// The bar texture's height in pixels, scaled by pixelToPointRatio into world units.
	/// </summary>
	private const float textureHeight = 28f;

	private Vector2 _size;
	private Vector3 ribbonSize;
	private Vector3 ribbonLocalPosition;

	private MeshFilter meshFilter;
	private MeshBuilder meshBuilder;
	private Vector3[] points;
	private Vector2[] uv;
	private Vector3 center;

	private float targetPercent;

	[Header("Linked Objects")]
	public MeshFilter bar;
	public Renderer ribbon;
	public TMPro.TextMeshPro label;

	public Vector2 size
	{
		get { return _size; }
	}

	public Vector3 ribbonPosition
	{
		get { return ribbon.transform.position; }
	}

	public void Init(float boardWidth)
	{
		meshFilter = bar;
		meshBuilder = new MeshBuilder();

		_size = new Vector2(boardWidth, textureHeight * iSlash.Config.pixelToPointRatio);
		ribbonSize = ribbon.bounds.size;
		ribbonLocalPosition = ribbon.transform.localPosition;

		// The quad is built around the centre, so its local x runs from -size.x/2 to +size.x/2.
		center = new Vector3(-_size.x * 0.5f, -_size.y * 0.5f, 0f);
		points = new Vector3[4];
		points[0] = center;
		points[1] = new Vector3(center.x, center.y + _size.y, 0f);
		points[2] = new Vector3(center.x + _size.x, center.y + _size.y, 0f);
		points[3] = new Vector3(center.x + _size.x, center.y, 0f);

		uv = new Vector2[]
		{
			Vector2.zero,
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f)
		};

		MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
		meshFilter.sharedMesh = meshBuilder.CreateMesh();

		SetText(1f);
	}

	public void SetTargetPercentage(float percent)
	{
		targetPercent = percent;

		ribbonLocalPosition.x = GetRibbonX(percent);
		ribbon.transform.localPosition = ribbonLocalPosition;

		SetText(1f);
	}

	/// <summary>
	/// The target moves with a booster: the ribbon slides to its new place.
	/// </summary>
	public void ChangeTargetPercentageWithBooster(float percent)
	{
		targetPercent = percent;

		ribbonLocalPosition.x = GetRibbonX(percent);

		HOTween.To(ribbon.transform, 0.5f, new TweenParms().Prop("localPosition", ribbonLocalPosition));
	}

	/// <summary>
	/// The bar's end follows the remaining shape with a diagonal cut; a stronger slice cuts more aslant.
	/// </summary>
	public void SetPercentage(float shapePercent, float slicePower)
	{
		float offset = Mathf.Lerp(sliceOffsetMinX, sliceOffsetMaxX, Mathf.Clamp01(slicePower));

		float topRightX = center.x + _size.x * Mathf.Clamp01(shapePercent);
		float bottomRightX = Mathf.Max(Mathf.Min(topRightX, points[3].x), center.x);
		topRightX = Mathf.Min(topRightX + offset, points[2].x);

		points[2].x = topRightX;
		points[3].x = bottomRightX;

		uv[2].x = topRightX / _size.x + 0.5f;
		uv[3].x = bottomRightX / _size.x + 0.5f;

		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;

		SetText(shapePercent);
	}

	private void SetText(float shapePercent)
	{
		label.text = Mathf.Max(Mathf.CeilToInt((shapePercent - targetPercent) * 100f), 0).ToString() + "%";
	}

	/// <summary>
	/// The ribbon's right edge sits at the target percentage, clamped so it never goes past the bar's left end.
	/// </summary>
	private float GetRibbonX(float percentage)
	{
		float halfWidth = _size.x * 0.5f;
		float halfRibbonWidth = ribbonSize.x * 0.5f;

		return Mathf.Max(_size.x * percentage - halfWidth - halfRibbonWidth, -halfWidth + halfRibbonWidth);
	}
}
