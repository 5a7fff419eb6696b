using UnityEngine;
using System.Collections.Generic;

using iSlash;
using Ixtefen;
using Vectrosity;

/// <summary>
/// The polygon the player slices. Its points are in the level's units on the z = 0 plane, the
/// plane the touches are projected on; edge i runs from point i to point i + 1 and the last point
/// joins the first. A cut splits it in two along a chord; the piece the caller gives up flies off
/// as a RemovedShape and the area drops by that piece's area.
/// </summary>
public class BoundaryShape : MonoBehaviour
{
	private const float depth = 0.3f;

	/// <summary>
	/// Rotation around the y axis, in degrees, at full tilt.
	/// </summary>
	private const float maxRotationAngle = 5f;

	/// <summary>
	/// The kept piece must reach at least this far past the cut line.
	/// </summary>
	private const float minCutThickness = 0.01f;

	/// <summary>
	/// Points nearer than this are one point.
	/// </summary>
	private const float pointTolerance = 0.0001f;

	/// <summary>
	/// How far a slice end may lie from its edge and still be on it.
	/// </summary>
	private const float edgeTolerance = 0.001f;

	public static ShapeColliderType shapeColliderType = ShapeColliderType.BoxCollider;

	public static ShapeColliderType removedShapeColliderType = ShapeColliderType.BoxCollider;

	private ShapePoint[] _originalPoints;

	private ShapePoint[] _shapePoints;

	private float _originalArea;

	private float _currentArea;

	private float _areaPercentage = 1;

	private int _sliceCount;

	/// <summary>
	/// Bound of the original outline; the front face's UVs span it, so cuts do not move the texture.
	/// </summary>
	private Rect _uvBound;

	private float _frontZ;

	private float _distanceFromCamera;

	private Transform _starContainer;

	private Transform _obstacleContainer;

	private Transform _ironEdgeContainer;

	private Transform _othersContainer;

	private Transform _fxContainer;

	private MeshFilter _meshFilter;

	private MeshRenderer _meshRenderer;

	private BoxCollider _collider;

	private MeshBuilder _meshBuilder = new MeshBuilder();

	private Vector3 _position;

	private float _shakeMagnitude;

	private float _shakeDuration;

	private float _shakeMaxMagnitudeTime;

	private float _shakeTime;

	private bool _shakeUnscaledTime;

	private bool _isShaking;

	private bool _isDebugMode;

	private VectorLine _debugLine;

	public ShapePoint[] shapePoints
	{
		get { return _shapePoints; }
	}

	public float originalArea
	{
		get { return _originalArea; }
	}

	public float currentArea
	{
		get { return _currentArea; }
	}

	/// <summary>
	/// Remaining area as a fraction of the original, 1 before any cut.
	/// </summary>
	public float areaPercentage
	{
		get { return _areaPercentage; }
	}

	/// <summary>
	/// World z of the face turned to the camera.
	/// </summary>
	public float frontZ
	{
		get { return _frontZ; }
	}

	/// <summary>
	/// Distance from the perspective camera to the z = 0 plane of the shape's points.
	/// </summary>
	public float distanceFromCamera
	{
		get { return _distanceFromCamera; }
	}

	public Transform starContainer
	{
		get { return _starContainer; }
	}

	public Transform obstacleContainer
	{
		get { return _obstacleContainer; }
	}

	public Transform ironEdgeContainer
	{
		get { return _ironEdgeContainer; }
	}

	public Transform othersContainer
	{
		get { return _othersContainer; }
	}

	public Transform fxContainer
	{
		get { return _fxContainer; }
	}

	/// <summary>
	/// Draws the outline on top of the shape while on.
	/// </summary>
	public bool isDebugMode
	{
		get { return _isDebugMode; }
		set
		{
			_isDebugMode = value;
			UpdateDebugLine();
		}
	}

	private void OnEnable()
	{
		EventManager.OnGameReset += OnGameReset;
	}

	private void OnDisable()
	{
		EventManager.OnGameReset -= OnGameReset;
	}

	public void Init(GameController gameController, AssetManager assetManager, LevelData levelData)
	{
		List<LevelShapePointData> points = levelData.shape.points;
		int count = points.Count;

		// A last point that repeats the first only closes the outline, which is closed anyway.
		if (count > 1 && points[count - 1].point == points[0].point)
		{
			count--;
		}

		_originalPoints = new ShapePoint[count];

		for (int i = 0; i < count; i++)
		{
			LevelShapePointData pointData = points[i];
			_originalPoints[i] = new ShapePoint(pointData.point.x, pointData.point.y, pointData.type, i, 0);
		}

		_originalArea = Math.ShapeArea(_originalPoints);
		_uvBound = Math.GetBound(_originalPoints);

		_position = transform.localPosition;
		_frontZ = transform.position.z - depth * 0.5f;

		Camera cameraPerspective = GameController.cameraPerspective;
		if (cameraPerspective != null)
		{
			_distanceFromCamera = Mathf.Abs(transform.position.z - cameraPerspective.transform.position.z);
		}

		_starContainer = CreateContainer("Stars");
		_obstacleContainer = CreateContainer("Obstacles");
		_ironEdgeContainer = CreateContainer("Iron Edges");
		_othersContainer = CreateContainer("Others");
		_fxContainer = CreateContainer("Fx");

		_meshFilter = gameObject.AddComponent<MeshFilter>();
		_meshRenderer = gameObject.AddComponent<MeshRenderer>();

		if (shapeColliderType == ShapeColliderType.BoxCollider)
		{
			_collider = gameObject.AddComponent<BoxCollider>();
		}

		_sliceCount = 0;
		SetPoints((ShapePoint[])_originalPoints.Clone(), _originalArea);
	}

	private Transform CreateContainer(string containerName)
	{
		GameObject container = new GameObject(containerName);
		container.layer = gameObject.layer;
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		return container.transform;
	}

	/// <summary>
	/// The level restarts from its original outline.
	/// </summary>
	private void OnGameReset()
	{
		if (_originalPoints == null)
		{
			return;
		}

		_sliceCount = 0;
		SetPoints((ShapePoint[])_originalPoints.Clone(), _originalArea);
	}

	private void SetPoints(ShapePoint[] points, float area)
	{
		_shapePoints = points;
		_currentArea = Mathf.Max(area, 0);
		_areaPercentage = _originalArea > 0 ? _currentArea / _originalArea : 0;

		if (_meshFilter.sharedMesh != null)
		{
			Destroy(_meshFilter.sharedMesh);
		}

		Mesh mesh = CreateMesh(points);
		mesh.name = "Shape Mesh";
		_meshFilter.sharedMesh = mesh;

		if (_collider != null)
		{
			_collider.center = mesh.bounds.center;
			_collider.size = mesh.bounds.size;
		}

		UpdateDebugLine();
	}

	public bool PointIsInside(Vector2 point)
	{
		return Math.PointInPolygon(point, _shapePoints);
	}

	/// <summary>
	/// Fills intersections with the points where the segment point1-point2 crosses the outline,
	/// ordered from point1; each carries the index of its edge. A crossing through a vertex is
	/// listed once.
	/// </summary>
	public void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ref List<IntersectionPoint> intersections)
	{
		if (intersections == null)
		{
			intersections = new List<IntersectionPoint>();
		}

		intersections.Clear();

		int count = _shapePoints.Length;
		IntersectionPoint intersection;

		for (int i = 0; i < count; i++)
		{
			if (!Math.SegmentsIntersection(point1, point2, _shapePoints[i], _shapePoints[(i + 1) % count], out intersection))
			{
				continue;
			}

			intersection.index = i;

			float distance = SqrDistance(point1, intersection);
			int insertAt = intersections.Count;
			bool isDuplicate = false;

			for (int j = 0; j < intersections.Count; j++)
			{
				if (IntersectionPoint.EqualToPoint(intersections[j], intersection))
				{
					isDuplicate = true;
					break;
				}

				if (insertAt == intersections.Count && distance < SqrDistance(point1, intersections[j]))
				{
					insertAt = j;
				}
			}

			if (!isDuplicate)
			{
				intersections.Insert(insertAt, intersection);
			}
		}
	}

	private static float SqrDistance(Vector2 point, IntersectionPoint intersection)
	{
		float dx = intersection.x - point.x;
		float dy = intersection.y - point.y;
		return dx * dx + dy * dy;
	}

	/// <summary>
	/// Splits the outline along the chord point1-point2. sliceOne runs from point1 forward along the
	/// outline to point2, sliceTwo from point2 on to point1; both are closed by the chord.
	/// sliceOneIsLeft tells whether sliceOne lies left of the direction point1 to point2. Returns
	/// false, and no slices, when the chord does not cut the shape in two: both ends on one edge,
	/// an end off the outline, or the chord leaving the shape on its way.
	/// </summary>
	public bool GetSlices(IntersectionPoint point1, IntersectionPoint point2, out ShapePoint[] sliceOne, out ShapePoint[] sliceTwo, out bool sliceOneIsLeft)
	{
		sliceOne = null;
		sliceTwo = null;
		sliceOneIsLeft = false;

		if (IntersectionPoint.EqualToPoint(point1, point2))
		{
			return false;
		}

		Vector2 a = new Vector2(point1.x, point1.y);
		Vector2 b = new Vector2(point2.x, point2.y);

		// The indices may come from before an earlier cut of the same slash, so the edges are
		// looked up again.
		int edge1 = FindEdge(a, point1.index);
		int edge2 = FindEdge(b, point2.index);

		if (edge1 < 0 || edge2 < 0 || edge1 == edge2 || ChordCrossesOutline(a, b, edge1, edge2))
		{
			return false;
		}

		int newSliceIndex = _sliceCount + 1;

		// The new point that starts a piece of a cut edge keeps that edge's type; the one that
		// starts the chord is Normal.
		List<ShapePoint> one = new List<ShapePoint>(_shapePoints.Length + 2);
		one.Add(new ShapePoint(a.x, a.y, _shapePoints[edge1].type, 0, newSliceIndex));
		AddOutline(one, edge1, edge2);
		AddPoint(one, new ShapePoint(b.x, b.y, ShapePointType.Normal, 0, newSliceIndex));

		List<ShapePoint> two = new List<ShapePoint>(_shapePoints.Length + 2);
		two.Add(new ShapePoint(b.x, b.y, _shapePoints[edge2].type, 0, newSliceIndex));
		AddOutline(two, edge2, edge1);
		AddPoint(two, new ShapePoint(a.x, a.y, ShapePointType.Normal, 0, newSliceIndex));

		if (one.Count < 3 || two.Count < 3)
		{
			return false;
		}

		ShapePoint[] oneArray = ToIndexedArray(one);
		ShapePoint[] twoArray = ToIndexedArray(two);

		if (Math.ShapeArea(oneArray) <= 0 || Math.ShapeArea(twoArray) <= 0)
		{
			return false;
		}

		sliceOne = oneArray;
		sliceTwo = twoArray;

		// Walking the outline's own way, a counter-clockwise outline has its inside on the left,
		// which puts sliceOne on the right of point1 to point2.
		sliceOneIsLeft = SignedArea(_shapePoints) < 0;

		return true;
	}

	/// <summary>
	/// The edge that point lies on: index when it does, otherwise the nearest edge within
	/// edgeTolerance, or -1.
	/// </summary>
	private int FindEdge(Vector2 point, int index)
	{
		int count = _shapePoints.Length;

		if (index >= 0 && index < count && DistanceToEdge(point, index) <= edgeTolerance)
		{
			return index;
		}

		int edge = -1;
		float minDistance = edgeTolerance;

		for (int i = 0; i < count; i++)
		{
			float distance = DistanceToEdge(point, i);
			if (distance <= minDistance)
			{
				minDistance = distance;
				edge = i;
			}
		}

		return edge;
	}

	private float DistanceToEdge(Vector2 point, int edge)
	{
		Vector2 p1 = _shapePoints[edge];
		Vector2 p2 = _shapePoints[(edge + 1) % _shapePoints.Length];
		Vector2 segment = p2 - p1;
		float lengthSqr = segment.sqrMagnitude;
		float t = lengthSqr > 0 ? Mathf.Clamp01(Vector2.Dot(point - p1, segment) / lengthSqr) : 0;
		return (point - (p1 + segment * t)).magnitude;
	}

	/// <summary>
	/// True when the chord a-b meets another edge between its ends.
	/// </summary>
	private bool ChordCrossesOutline(Vector2 a, Vector2 b, int edge1, int edge2)
	{
		int count = _shapePoints.Length;
		Vector2 crossing;

		for (int i = 0; i < count; i++)
		{
			if (i == edge1 || i == edge2)
			{
				continue;
			}

			if (Math.SegmentsIntersection(a, b, _shapePoints[i], _shapePoints[(i + 1) % count], out crossing) &&
				(crossing - a).magnitude > edgeTolerance && (crossing - b).magnitude > edgeTolerance)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Adds the outline points after edge fromEdge's start up to edge toEdge's start.
	/// </summary>
	private void AddOutline(List<ShapePoint> points, int fromEdge, int toEdge)
	{
		int count = _shapePoints.Length;

		for (int i = (fromEdge + 1) % count; ; i = (i + 1) % count)
		{
			AddPoint(points, _shapePoints[i]);

			if (i == toEdge)
			{
				break;
			}
		}
	}

	/// <summary>
	/// A point on top of the last one replaces it, so no edge has zero length; the type that stays
	/// is the one of the edge that goes on from there.
	/// </summary>
	private static void AddPoint(List<ShapePoint> points, ShapePoint point)
	{
		int last = points.Count - 1;

		if (last >= 0 && Mathf.Abs(points[last].x - point.x) < pointTolerance && Mathf.Abs(points[last].y - point.y) < pointTolerance)
		{
			points[last] = point;
			return;
		}

		points.Add(point);
	}

	private static ShapePoint[] ToIndexedArray(List<ShapePoint> points)
	{
		ShapePoint[] result = points.ToArray();

		for (int i = 0; i < result.Length; i++)
		{
			result[i].index = i;
		}

		return result;
	}

	/// <summary>
	/// Whether the mesh keeps a piece worth keeping: the kept side (sliceOne when keepSliceOne,
	/// which lies left of point1 to point2 when sliceOneIsLeft) must reach at least
	/// minCutThickness past the cut line.
	/// </summary>
	public bool MeshDoesAllowCut(Vector2 point1, Vector2 point2, bool keepSliceOne, bool sliceOneIsLeft)
	{
		Vector2 direction = point2 - point1;
		float length = direction.magnitude;

		if (length <= 0)
		{
			return false;
		}

		bool keepLeft = keepSliceOne == sliceOneIsLeft;
		float maxDistance = 0;

		foreach (ShapePoint point in _shapePoints)
		{
			// Positive on the left of the line.
			float distance = (direction.x * (point.y - point1.y) - direction.y * (point.x - point1.x)) / length;

			if (!keepLeft)
			{
				distance = -distance;
			}

			if (distance > maxDistance)
			{
				maxDistance = distance;
			}
		}

		return maxDistance >= minCutThickness;
	}

	/// <summary>
	/// Makes the cut: the shape becomes remainingPoints, its area drops by the area of removedPoints,
	/// and removedPoints becomes a RemovedShape at the shape's place moved by positionOffset and
	/// pushed by force and torque. The caller has put the kept piece first, so the side flags only
	/// describe it. Returns null, changing nothing, when the removed piece is not a polygon.
	/// </summary>
	public RemovedShape CreateSlice(Vector2 slicePoint1, Vector2 slicePoint2, ref ShapePoint[] remainingPoints, ref ShapePoint[] removedPoints, bool handleStarsIfPercentGreater, Vector3 force, Vector3 torque, Vector3 positionOffset, Plane[] slicePlanes, bool keepSliceOne, bool sliceOneIsLeft)
	{
		if (remainingPoints == null || removedPoints == null || remainingPoints.Length < 3 || removedPoints.Length < 3)
		{
			return null;
		}

		float removedArea = Math.ShapeArea(removedPoints);

		_sliceCount++;

		SetPoints(remainingPoints, _currentArea - removedArea);

		GameObject go = new GameObject("Removed Shape " + _sliceCount);
		go.layer = gameObject.layer;

		Transform removedTransform = go.transform;
		removedTransform.parent = transform.parent;
		removedTransform.position = transform.position;
		removedTransform.rotation = transform.rotation;
		removedTransform.Translate(positionOffset);

		Mesh mesh = CreateMesh(removedPoints);
		mesh.name = "Removed Shape Mesh";

		RemovedShape removedShape = go.AddComponent<RemovedShape>();
		removedShape.Init(mesh, _meshRenderer.sharedMaterial, force, torque);

		return removedShape;
	}

	/// <summary>
	/// Tilts the shape around the y axis; tilt runs from -1 to 1.
	/// </summary>
	public void Rotate(float tilt)
	{
		transform.localRotation = Quaternion.Euler(0, Mathf.Clamp(tilt, -1, 1) * maxRotationAngle, 0);
	}

	/// <summary>
	/// Shakes the shape for time seconds: at full magnitude for maxMagnitudeTime, then fading out.
	/// </summary>
	public void Shake(float magnitude, float time, float maxMagnitudeTime, bool useUnscaledTime)
	{
		if (!_isShaking)
		{
			_position = transform.localPosition;
		}

		_shakeMagnitude = magnitude;
		_shakeDuration = time;
		_shakeMaxMagnitudeTime = Mathf.Min(maxMagnitudeTime, time);
		_shakeUnscaledTime = useUnscaledTime;
		_shakeTime = 0;
		_isShaking = true;
	}

	private void Update()
	{
		if (!_isShaking)
		{
			return;
		}

		_shakeTime += _shakeUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

		if (_shakeTime >= _shakeDuration)
		{
			_isShaking = false;
			transform.localPosition = _position;
			return;
		}

		float magnitude = _shakeMagnitude;

		if (_shakeTime > _shakeMaxMagnitudeTime)
		{
			magnitude *= 1 - (_shakeTime - _shakeMaxMagnitudeTime) / (_shakeDuration - _shakeMaxMagnitudeTime);
		}

		transform.localPosition = _position + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);
	}

	/// <summary>
	/// Front face at -depth / 2 (towards the camera), back face at depth / 2, and the side walls
	/// between them.
	/// </summary>
	private Mesh CreateMesh(ShapePoint[] points)
	{
		_meshBuilder.Clear();

		int count = points.Length;
		float front = -depth * 0.5f;
		float back = depth * 0.5f;
		bool counterClockwise = SignedArea(points) > 0;

		for (int i = 0; i < count; i++)
		{
			_meshBuilder.vertices.Add(new Vector3(points[i].x, points[i].y, front));
			_meshBuilder.uvs.Add(GetUV(points[i]));
		}

		List<int> triangles = Triangulate(points, counterClockwise);

		// The triangles come counter-clockwise; the camera sees clockwise ones.
		for (int i = 0; i < triangles.Count; i += 3)
		{
			_meshBuilder.AddTriangle(triangles[i], triangles[i + 2], triangles[i + 1]);
		}

		for (int i = 0; i < count; i++)
		{
			// Taken counter-clockwise round the outline, each wall faces outwards.
			Vector2 p1 = counterClockwise ? points[i] : points[(i + 1) % count];
			Vector2 p2 = counterClockwise ? points[(i + 1) % count] : points[i];

			MeshTools.BuildQuad(_meshBuilder,
				new Vector3(p1.x, p1.y, front), new Vector3(p2.x, p2.y, front), new Vector3(p2.x, p2.y, back), new Vector3(p1.x, p1.y, back),
				new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0));
		}

		return _meshBuilder.CreateMesh();
	}

	private Vector2 GetUV(ShapePoint point)
	{
		float u = _uvBound.width > 0 ? (point.x - _uvBound.x) / _uvBound.width : 0;
		float v = _uvBound.height > 0 ? (point.y - _uvBound.y) / _uvBound.height : 0;
		return new Vector2(u, v);
	}

	/// <summary>
	/// Ear clipping: index triples of the polygon's triangles, counter-clockwise.
	/// </summary>
	private static List<int> Triangulate(ShapePoint[] points, bool counterClockwise)
	{
		int count = points.Length;
		List<int> triangles = new List<int>((count - 2) * 3);
		List<int> indices = new List<int>(count);

		for (int i = 0; i < count; i++)
		{
			indices.Add(counterClockwise ? i : count - 1 - i);
		}

		while (indices.Count > 3)
		{
			int remaining = indices.Count;
			bool clipped = false;

			for (int i = 0; i < remaining; i++)
			{
				int previous = indices[(i + remaining - 1) % remaining];
				int current = indices[i];
				int next = indices[(i + 1) % remaining];

				if (IsEar(points, indices, previous, current, next))
				{
					triangles.Add(previous);
					triangles.Add(current);
					triangles.Add(next);
					indices.RemoveAt(i);
					clipped = true;
					break;
				}
			}

			// A self-touching outline has no ear left; what is left is not filled.
			if (!clipped)
			{
				return triangles;
			}
		}

		if (indices.Count == 3)
		{
			triangles.Add(indices[0]);
			triangles.Add(indices[1]);
			triangles.Add(indices[2]);
		}

		return triangles;
	}

	private static bool IsEar(ShapePoint[] points, List<int> indices, int previous, int current, int next)
	{
		Vector2 a = points[previous];
		Vector2 b = points[current];
		Vector2 c = points[next];

		if (Cross(b - a, c - b) <= 0)
		{
			return false;
		}

		foreach (int index in indices)
		{
			if (index == previous || index == current || index == next)
			{
				continue;
			}

			Vector2 p = points[index];

			if (Cross(b - a, p - a) >= 0 && Cross(c - b, p - b) >= 0 && Cross(a - c, p - c) >= 0)
			{
				return false;
			}
		}

		return true;
	}

	private static float Cross(Vector2 v1, Vector2 v2)
	{
		return v1.x * v2.y - v1.y * v2.x;
	}

	/// <summary>
	/// Positive for counter-clockwise points.
	/// </summary>
	private static float SignedArea(ShapePoint[] points)
	{
		int count = points.Length;
		float area = 0;

		for (int i = 0; i < count; i++)
		{
			area += points[i].x * points[(i + 1) % count].y - points[(i + 1) % count].x * points[i].y;
		}

		return area * 0.5f;
	}

	private void UpdateDebugLine()
	{
		if (_debugLine != null)
		{
			Destroy(_debugLine.vectorObject);
			_debugLine = null;
		}

		if (!_isDebugMode || _shapePoints == null)
		{
			return;
		}

		Vector3[] linePoints = new Vector3[_shapePoints.Length + 1];

		for (int i = 0; i <= _shapePoints.Length; i++)
		{
			ShapePoint point = _shapePoints[i % _shapePoints.Length];
			linePoints[i] = new Vector3(point.x, point.y, -depth * 0.5f - 0.01f);
		}

		_debugLine = new VectorLine("Shape Bound", linePoints, Color.red, null, 1f, LineType.Continuous);
		_debugLine.vectorObject.transform.parent = transform;
		_debugLine.vectorObject.transform.localPosition = Vector3.zero;
		_debugLine.layer = gameObject.layer;
		_debugLine.Draw3DAuto();
	}
}
