/*
 * Draws a horizontal percentage bar as a quad mesh whose right edge moves to a percentage, with a
 * slanted cut, plus a glow quad and a ribbon marker. Awake builds the full-size rectangle, centred
 * on the origin, from a 589×28 pixel size scaled by pixelToPointRatio. InitBambooBar draws the bar
 * to the target, glows the span up to the current value in pulsing yellow and puts the ribbon at
 * the target. InitHitPointBar hides targetBar and pulses a white glow from the left edge to the
 * current value. Awake must run first, because both Init methods use the points, uv and meshes it
 * creates.
 */
using UnityEngine;

using Ixtefen;


public class TargetPercentShowcase : MonoBehaviour
{
	/// <summary>
	/// A random value in this range is added to the top-right x, slanting the bar's right edge.
	/// </summary>
	private const float sliceOffsetMinX = 0.025f;
	private const float sliceOffsetMaxX = 0.075f;

	/// <summary>
	/// Left start of the fill as a fraction of width; at its default 0, a percentage p maps to x =
	/// center.x + size.x * p.
	/// </summary>
	private float barOffset;
	private Vector2 size;
	private Vector3 ribbonSize;
	private Vector3 ribbonLocalPosition;

	private MeshFilter meshFilter;
	private MeshFilter glowBarMeshFilter;

	private MeshBuilder meshBuilder;
	private MeshBuilder glowMeshBuilder;
	private Vector3[] points;
	private Vector2[] uv;
	private Vector3 center;

	[Header("Materials")]
	public Material hpMaterial;

	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;
	public GameObject targetBar;
	public GameObject missBar;
	public GameObject glowBar;
	public Transform ribbon;

	private Vector2 pivot = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// Pixel size of the bar texture; Awake converts it to world units.
	/// </summary>
	private Vector2 textureSize = new Vector2(589f, 28f); // 589 x 28


	private void Awake()
	{
		meshFilter = targetBar.GetComponent<MeshFilter>();
		glowBarMeshFilter = glowBar.GetComponent<MeshFilter>();

		meshBuilder = new MeshBuilder();
		glowMeshBuilder = new MeshBuilder();

		size = new Vector2(textureSize.x * iSlash.Config.pixelToPointRatio, textureSize.y * iSlash.Config.pixelToPointRatio);
		ribbonSize = ribbon.GetComponent<Renderer>().bounds.size;
		ribbonLocalPosition = ribbon.localPosition;

		// With pivot 0.5 the corner is (-w/2, -h/2), so the quad spans -w/2 to w/2. The points run
		// bottom-left, top-left, top-right, bottom-right, with matching uv.
		this.center = new Vector3(-this.size.x * pivot.x, -this.size.y * pivot.x, 0f);
		points = new Vector3[4];
		points[0] = this.center;
		points[1] = new Vector3(this.center.x, this.center.y + this.size.y, 0f);
		points[2] = new Vector3(this.center.x + this.size.x, this.center.y + this.size.y, 0f);
		points[3] = new Vector3(this.center.x + this.size.x, this.center.y, 0f);

		uv = new Vector2[]
		{
			Vector2.zero,
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f)
		};

		UpdateShape(meshBuilder);
		// Later code writes through meshFilter.mesh, which Unity hands out as a per-object copy of
		// this shared mesh.
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}

	public void InitBambooBar(float currentPercent, float targetPercent)
	{
		// Set text
		SetText(currentPercent, targetPercent);

		// Set glow effect
		Material mat = glowBar.GetComponent<Renderer>().material;

		// The glow pulses between alpha 1 and 0.65; Loops(-1, Yoyo) repeats back and forth without
		// end.
		mat.color = new Color(1f, 0.84705883f, 0f, 1f);
		Color to = new Color(1f, 0.84705883f, 0f, 0.65f);

		// Set ribbon position
		ribbon.gameObject.SetActive(true);
		// The ribbon marks the target percentage; see GetRibbonX for its clamping.
		ribbonLocalPosition.x = GetRibbonX(targetPercent);
		ribbon.localPosition = ribbonLocalPosition;

		// Set percentage
		SetPercentage(currentPercent, targetPercent);

		// Anim
		Holoville.HOTween.HOTween.To(mat, 0.5f, new Holoville.HOTween.TweenParms().Prop("color", to).Loops(-1, Holoville.HOTween.LoopType.Yoyo));
	}

	public void InitHitPointBar(float leftShapePercent)
	{
		// Set text
		SetText(leftShapePercent, 0f);

		// Set glow effect
		Material mat = glowBar.GetComponent<Renderer>().material;

		mat.color = new Color(1f, 1f, 1f, 0f);
		Color to = new Color(1f, 1f, 1f, 0.35f);

		// Disable target bar
		targetBar.SetActive(false);

		// Set percentage
		SetPercentage(leftShapePercent);

		// Anim
		Holoville.HOTween.HOTween.To(mat, 0.5f, new Holoville.HOTween.TweenParms().Prop("color", to).Loops(-1, Holoville.HOTween.LoopType.Yoyo));
	}

	// Set label's text
	private void SetText(float currentPercent, float targetPercent)
	{
		// The label shows the gap between current and target as a whole percent, floored and at
		// least 1. For current 0.5 and target 0.25 the gap is 25, using "X_LEFT"; a gap below 0.15
		// uses "ONLY_X_LEFT".
		float leftPercent = currentPercent - targetPercent;
		string textID = leftPercent < 0.15f ? "GAME_HELPER/SAVE_ME/ONLY_X_LEFT" :"GAME_HELPER/SAVE_ME/X_LEFT";
		label.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(textID),
		                             Mathf.Max((int)(leftPercent * 100), 1).ToString());
	}
	
	// Targeted bar
	private void SetPercentage(float currentPercentage, float targetPercentage)
	{
		// Adjust this 0.01f accodring to your style.
		if (currentPercentage - targetPercentage < 0.01f)
			currentPercentage = targetPercentage + 0.01f;
		
		// Calculate offset to show diagonal shape
		float offset = Random.Range(sliceOffsetMinX, sliceOffsetMaxX);
		
		// Each bound reads the points left by the previous call: the bottom cannot pass the old
		// bottom-right x, the top is capped at the old top-right x, and the bottom never goes left
		// of the fill start. In the first call these equal w/2.
		float currentTopX = center.x + size.x * (barOffset + (1f - barOffset) * currentPercentage);
		float currentBottomX = Mathf.Min(currentTopX, points[3].x);
		currentTopX = Mathf.Min(currentTopX + offset, points[2].x);
		currentBottomX = Mathf.Max(currentBottomX, center.x + size.x * barOffset);
		
		// Apply current HP rate
		points[2].x = currentTopX;
		points[3].x = currentBottomX;
		
		// Setup uv
		uv[2].x = currentTopX / size.x + 0.5f;
		uv[3].x = currentBottomX / size.x + 0.5f;
		
		// Save current HP rate points and uvs
		Vector3 point2 = points[2];
		Vector3 point3 = points[3];
		Vector2 uv2 = uv[2];
		Vector2 uv3 = uv[3];
		
		// Setup target HP rate
		float targetTopX = center.x + size.x * (barOffset + (1f - barOffset) * targetPercentage);
		// The target bottom x is held between the fill start and the current bottom x, and the
		// target top gets no random offset.
		float targetBottomX = Mathf.Max(Mathf.Min(targetTopX, points[3].x), center.x + size.x * barOffset);
		
		// Apply target HP rate
		points[2].x = targetTopX;
		points[3].x = targetBottomX;
		
		// Setup uv
		uv[2].x = targetTopX / size.x + 0.5f;
		uv[3].x = targetBottomX / size.x + 0.5f;
		
		// Apply target mesh
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
		
		// Apply target glow effect
		glowMeshBuilder.Clear();
		// Corner order is target bottom, target top, current top, current bottom, mirroring the
		// point order built in Awake.
		MeshTools.BuildQuad(glowMeshBuilder, points[3], points[2], point2, point3, uv[3], uv[2], uv2, uv3);
		
		Mesh mesh = glowMeshBuilder.CreateMesh();
		glowBarMeshFilter.mesh = mesh;
	}

	// Extremely experimental and hacky code!!
	private void SetPercentage(float currentPercentage)
	{
		// Calculate offset to show diagonal shape
		float offset = Random.Range(sliceOffsetMinX, sliceOffsetMaxX);
		
		// Same edge calculation as the two-argument version, but there is no target, so the bar
		// ends at the current value.
		float currentTopX = center.x + size.x * (barOffset + (1f - barOffset) * currentPercentage);
		float currentBottomX = Mathf.Min(currentTopX, points[3].x);
		currentTopX = Mathf.Min(currentTopX + offset, points[2].x);
		currentBottomX = Mathf.Max(currentBottomX, center.x + size.x * barOffset);
		
		// Apply current HP rate
		points[2].x = currentTopX;
		points[3].x = currentBottomX;
		
		// Setup uv
		uv[2].x = currentTopX / size.x + 0.5f;
		uv[3].x = currentBottomX / size.x + 0.5f;
		
		// Apply target mesh
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
		
		// Apply target glow effect
		glowMeshBuilder.Clear();
		// The glow covers the whole bar, from the left edge to the current slanted edge.
		MeshTools.BuildQuad(glowMeshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
		
		Mesh mesh = glowMeshBuilder.CreateMesh();
		glowBarMeshFilter.mesh = mesh;
	}

	// Initial rect
	private void UpdateShape(MeshBuilder meshBuilder)
	{
		// Appends the initial full rectangle to the given builder; Awake turns it into the shared
		// mesh.
		MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
	}

	private float GetRibbonX(float percentage)
	{
		float halfWidth = size.x * 0.5f;
		float halfRibbonWidth = ribbonSize.x * 0.5f;

		// Places the ribbon's right edge at the percentage, clamped so its left edge stays on the
		// bar. With w 10 and ribbon 2, p 0.5 gives -1, while p 0.1 gives -5 and is clamped to -4.
		return Mathf.Max(size.x * percentage - halfWidth - halfRibbonWidth, -halfWidth + halfRibbonWidth);
	}
}
