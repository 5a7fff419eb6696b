using UnityEngine;

/// <summary>
/// Circle mesh builder.
/// Generates a filled circle as a mesh.
/// </summary>
[ExecuteInEditMode]
public class BuildFilledCircleMesh : MonoBehaviour
{
	/// <summary>
	/// How many elements the circle will get splitted up into.
	/// </summary>
	public int elements = 16;
		
	/// <summary>
	/// Radius of circle in world units.
	/// </summary>
	public float radius = 50;
		
	private int savedElements;
		
	private float savedRadius;
		
	public Mesh mesh;

	/// <summary>
	/// Array for all vertices.
	/// </summary>
	private Vector3[] allVertices = new Vector3[0];
		
	/// <summary>
	/// Array for all UVs.
	/// </summary>
	private Vector2[] allUVs = new Vector2[0];
		
	/// <summary>
	/// Array for all triangles.
	/// </summary>
	private int[] allTriangles = new int[0];
		
	/// <summary>
	/// UV for the core of circle and all vertices that share the same UV.
	/// </summary>
	public Vector2 uv1 = new Vector2(0, 0);
		
	/// <summary>
	/// UV for all vertices.
	/// </summary>
	public Vector2 uv2 = new Vector2(0, 1);
		
	/// <summary>
	/// Creates new mesh. If this is false, new mesh is only created when recalculating mesh. This is inherited from old Circle-script and is useful with its sh*t legacy codes. Don't use this.
	/// </summary>
	public bool createNewMeshInAwake = true;
	private bool busy;

	private void Awake()
	{
		// Dropping both references makes RecalculateMesh build a fresh Mesh instead of clearing
		// one that other objects may share.
		if (createNewMeshInAwake)
		{
			MeshFilter mf = transform.GetComponent<MeshFilter>();
			if (mf)
				mf.sharedMesh = null;
				
			mesh = null;
				
			RecalculateMesh();
		}
	}
		
	private void RecalculateMesh()
	{
		// Guards against re-entry while a rebuild is under way.
		if (busy) return;
		busy = true;
		// These are stored before the clamp below. With elements = 2, savedElements stays 2 while
		// elements becomes 3, so the next Update rebuilds once more and then settles.
		savedRadius = radius;
		savedElements = elements;

		if (elements <= 2)
		{
			Debug.LogWarning("Number of elements can't be < 3", gameObject);
			elements = 3;
		}

		// One centre vertex plus one per rim point, so 16 elements give 17 vertices. Only the
		// first elements * 3 triangle entries are written. The rest stay 0.
		allVertices = new Vector3[elements + 1];
		allUVs = new Vector2[elements + 1];
		allTriangles = new int[elements * 6];

		if (!gameObject.GetComponent<MeshFilter>())
			gameObject.AddComponent<MeshFilter>();
		if (!gameObject.GetComponent<MeshRenderer>())
			gameObject.AddComponent<MeshRenderer>();

		if (!mesh)
			mesh = GetComponent<MeshFilter>().sharedMesh;
		if (!mesh)
		{
			mesh = new Mesh();
			mesh.name = "Filled Circle Mesh for " + gameObject.name;
			GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		mesh.Clear();

		allVertices[0] = Vector3.zero;
		allUVs[0] = uv1;
			
		// Angle step per segment, for example 360 / 16 = 22.5 degrees.
		float theta = 360f / elements;
		float curAngle = 0;
		Quaternion rot = Quaternion.identity;
			
		for (int i = 1; i <= elements; i++)
		{
			// Rim points start at (0, radius, 0) and step round the -Z axis in the XY plane.
			rot = Quaternion.AngleAxis(curAngle, -Vector3.forward);
			allVertices[i] = rot * new Vector3(0, radius, 0);
			allUVs[i] = uv2;

			allTriangles[(i - 1) * 3] = 0;
			allTriangles[(i - 1) * 3 + 1] = i;

			// The last triangle wraps back to vertex 1 to close the fan.
			if (i + 1 <= elements)
				allTriangles[(i - 1) * 3 + 2] = i + 1;
			else
				allTriangles[(i - 1) * 3 + 2] = 1;

			curAngle += theta;
		}
			
		mesh.vertices = allVertices;
		mesh.uv = allUVs;
		mesh.triangles = allTriangles;

		mesh.bounds = new Bounds(Vector3.zero, new Vector3(radius*2, radius*2, 0.1f));
		busy = false;
	}
		
	private void Update()
	{
		// A null mesh also triggers a rebuild, for example after the mesh was destroyed.
		if (radius != savedRadius || elements != savedElements || mesh == null)
			RecalculateMesh();
	}
}
