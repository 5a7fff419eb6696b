using UnityEngine;

/// <summary>
/// Circle mesh builder.
/// Generates a ring, or the arc of it from startAngle to endAngle, as a mesh.
/// </summary>
[ExecuteInEditMode]
public class BuildCircleMesh : MonoBehaviour
{
	/// <summary>
	/// How many elements the full circle will get splitted up into.
	/// </summary>
	public int elements = 32;

	/// <summary>
	/// Outer radius of the ring in world units.
	/// </summary>
	public float radius = 50;

	/// <summary>
	/// Width of the ring in world units, measured inwards from radius.
	/// </summary>
	public float thickness = 10;

	/// <summary>
	/// Angles in degrees, clockwise from the top of the circle. Nothing is drawn when endAngle is
	/// not greater than startAngle.
	/// </summary>
	public float startAngle = 0;
	public float endAngle = 360;

	private int savedElements;
	private float savedRadius;
	private float savedThickness;
	private float savedStartAngle;
	private float savedEndAngle;

	public Mesh mesh;

	/// <summary>
	/// UV of the inner edge; the outer edge gets uv2. The u of both runs from 0 to 1 along the arc.
	/// </summary>
	public Vector2 uv1 = new Vector2(0, 0);
	public Vector2 uv2 = new Vector2(0, 1);

	private void Awake()
	{
		// Dropping both references makes RecalculateMesh build a fresh Mesh instead of clearing
		// one that other objects may share, e.g. the prefab's.
		MeshFilter mf = transform.GetComponent<MeshFilter>();
		if (mf)
			mf.sharedMesh = null;

		mesh = null;

		RecalculateMesh();
	}

	private void RecalculateMesh()
	{
		savedElements = elements;
		savedRadius = radius;
		savedThickness = thickness;
		savedStartAngle = startAngle;
		savedEndAngle = endAngle;

		if (elements <= 2)
		{
			Debug.LogWarning("Number of elements can't be < 3", gameObject);
			elements = 3;
		}

		if (!gameObject.GetComponent<MeshFilter>())
			gameObject.AddComponent<MeshFilter>();
		if (!gameObject.GetComponent<MeshRenderer>())
			gameObject.AddComponent<MeshRenderer>();

		if (!mesh)
			mesh = GetComponent<MeshFilter>().sharedMesh;
		if (!mesh)
		{
			mesh = new Mesh();
			mesh.name = "Circle Mesh for " + gameObject.name;
			GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		mesh.Clear();

		float arc = Mathf.Min(endAngle - startAngle, 360f);
		if (arc <= 0)
		{
			return;
		}

		// The arc gets its share of the full circle's elements, at least one; e.g. 32 elements and
		// 90 degrees give 8 steps.
		int steps = Mathf.Max(1, Mathf.CeilToInt(elements * arc / 360f));
		float innerRadius = Mathf.Max(radius - thickness, 0);

		Vector3[] vertices = new Vector3[(steps + 1) * 2];
		Vector2[] uvs = new Vector2[(steps + 1) * 2];
		int[] triangles = new int[steps * 6];

		for (int i = 0; i <= steps; i++)
		{
			float u = (float)i / steps;
			Quaternion rot = Quaternion.AngleAxis(startAngle + arc * u, -Vector3.forward);

			vertices[i * 2] = rot * new Vector3(0, innerRadius, 0);
			vertices[i * 2 + 1] = rot * new Vector3(0, radius, 0);
			uvs[i * 2] = new Vector2(u, uv1.y);
			uvs[i * 2 + 1] = new Vector2(u, uv2.y);

			if (i < steps)
			{
				// Clockwise seen from the front: inner, outer, next outer; inner, next outer, next inner.
				int t = i * 6;
				triangles[t] = i * 2;
				triangles[t + 1] = i * 2 + 1;
				triangles[t + 2] = i * 2 + 3;
				triangles[t + 3] = i * 2;
				triangles[t + 4] = i * 2 + 3;
				triangles[t + 5] = i * 2 + 2;
			}
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;

		mesh.bounds = new Bounds(Vector3.zero, new Vector3(radius * 2, radius * 2, 0.1f));
	}

	private void Update()
	{
		if (elements != savedElements || radius != savedRadius || thickness != savedThickness ||
			startAngle != savedStartAngle || endAngle != savedEndAngle || mesh == null)
			RecalculateMesh();
	}
}
