/*
 * Keeps an obstacle's polygon in two forms: local points around the object, and an ObstacleShape
 * copy turned by the rotation angle and moved to the position, which the slicing and intersection
 * code works on. SetPoints fixes the outline, size, centre and mesh. UpdateLogic moves the object,
 * refreshes the shape copy and then runs the fire cycle. Slice splits the shape copy and stores
 * the kept part back as local points, leaving the original area alone so the area percentage
 * falls. Kick, Detach and RemoveByThunderbolt take the obstacle off the board through the game
 * controller, turning any fire off first.
 */
using UnityEngine;
using System.Collections.Generic;
using iSlash;

using Math = iSlash.Math;

/// <summary>
/// A polygon object on the shape (an obstacle or an iron edge): it can burn, be sliced, kicked off or struck by a thunderbolt.
/// </summary>
public abstract class BaseObstacle : MoveableObject
{
	/// <summary>
	/// The obstacle's polygon in the shape's coordinates.
	/// </summary>
	public class ObstacleShape
	{
		/// <summary>
		/// Starts empty, so points and the intersection test see no edges before the first
		/// SetPoints.
		/// </summary>
		private ShapePoint[] _points = new ShapePoint[0];

		/// <summary>
		/// Returns the live array, which SetPoints refills in place when the count is unchanged, so
		/// a caller holding it sees later updates.
		/// </summary>
		public ShapePoint[] points
		{
			get { return _points; }
		}

		public void SetPoints(Vector2[] localPoints, Vector2 position, float angle)
		{
			// Reallocates only when the vertex count changes; moving or turning the same polygon
			// reuses the array.
			if (_points.Length != localPoints.Length)
			{
				_points = new ShapePoint[localPoints.Length];
			}

			for (int i = 0; i < localPoints.Length; i++)
			{
				// Turn first, then move: local (1,0) at angle 90 with position (5,5) lands on
				// (5,6).
				Vector2 p = RotatePoint(localPoints[i], angle) + position;

				_points[i] = new ShapePoint(p.x, p.y, ShapePointType.Normal, i, 0);
			}
		}

		/// <summary>
		/// The crossing of the segment with the polygon's outline nearest to point1.
		/// </summary>
		public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection)
		{
			intersection = IntersectionPoint.zero;

			bool found = false;

			float minDistance = float.MaxValue;

			int count = _points.Length;

			for (int i = 0; i < count; i++)
			{
				IntersectionPoint ip;

				// The modulo closes the outline: with four points the last test is the edge from
				// point 3 back to point 0.
				if (Math.SegmentsIntersection(point1, point2, _points[i], _points[(i + 1) % count], out ip, 0f))
				{
					float distance = Vector2.Distance(point1, new Vector2(ip.x, ip.y));

					if (distance < minDistance)
					{
						minDistance = distance;

						intersection = ip;

						found = true;
					}
				}
			}

			// With no points or no crossing this is false, and intersection stays
			// IntersectionPoint.zero.
			return found;
		}
	}

	private enum ObstacleStatus
	{
		Normal,
		Kicked
	}

	/// <summary>
	/// Kicked is set once by Kick and never reset here; it blocks a second kick and the dragon
	/// breath fire break.
	/// </summary>
	private ObstacleStatus _status = ObstacleStatus.Normal;

	protected ObstacleShape _shape = new ObstacleShape();

	protected Vector2[] _localPoints;

	/// <summary>
	/// Area of the outline last set with isOriginal true; slices pass false, so it stays fixed
	/// while the polygon shrinks.
	/// </summary>
	protected float _originalArea;

	/// <summary>
	/// Plain average of the local vertices, not an area centroid.
	/// </summary>
	private Vector2 localCenter;

	[SerializeField]
	protected float _depth = 0.2f;

	[Header("Linked Objects")]
	public MeshFilter meshFilter;

	public GameObject fireEffect;

	[System.NonSerialized]
	public bool isDebugMode = false;

	private bool _isFireModeEnabled;
	private bool _isBurning;
	private float _fireInterval;
	private float _fireDelay;
	/// <summary>
	/// Seconds since the last toggle of the interval cycle.
	/// </summary>
	private float fireTrackTime;
	/// <summary>
	/// Seconds left of a dragon breath break; while above zero the delay and the interval are
	/// paused.
	/// </summary>
	private float fireBreakTime;

	public ObstacleShape shape
	{
		get { return _shape; }
	}

	public bool isBurning
	{
		get { return _isBurning; }
	}

	public Vector3 size
	{
		get { return _size; }
	}

	/// <summary>
	/// The centre of the polygon relative to the position, in the shape's coordinates.
	/// </summary>
	public Vector3 center
	{
		get
		{
			Vector2 c = RotatePoint(localCenter, _rotationAngle);

			// Turned but not moved; add the position to get a point in the shape's coordinates, as
			// RemoveByThunderbolt does.
			return new Vector3(c.x, c.y, 0);
		}
	}

	public float shapeAreaPercentage
	{
		// Example: an original area of 4 cut down to 1 gives 0.25; the result is 0 when no
		// original area was recorded.
		get { return _originalArea > 0 ? Mathf.Abs(Math.ShapeArea(_shape.points)) / _originalArea : 0; }
	}

	protected void SetPoints(Vector2[] localPoints, bool isOriginal)
	{
		_localPoints = localPoints;

		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		Vector2 sum = Vector2.zero;

		foreach (Vector2 p in localPoints)
		{
			min = Vector2.Min(min, p);
			max = Vector2.Max(max, p);
			sum += p;
		}

		// The size is the local bounding box, so it does not change as the object turns; the depth
		// gives the z extent.
		_size = new Vector3(max.x - min.x, max.y - min.y, _depth);

		localCenter = localPoints.Length > 0 ? sum / localPoints.Length : Vector2.zero;

		// Uses the current position and angle, so those must already be set before this call.
		_shape.SetPoints(localPoints, _position, _rotationAngle);

		if (isOriginal)
		{
			_originalArea = Mathf.Abs(Math.ShapeArea(_shape.points));
		}

		if (meshFilter != null)
		{
			// The mesh is built from local points at z 0 and follows the object's transform.
			meshFilter.mesh = BuildMesh(localPoints, 0);
		}
	}

	protected void UpdateShape()
	{
		_shape.SetPoints(_localPoints, _position, _rotationAngle);
	}

	protected override void UpdateLogic(float delta)
	{
		// A stopped obstacle keeps its shape copy as it is; only the fire cycle runs every frame.
		if (_isMoving)
		{
			base.UpdateLogic(delta);

			UpdateShape();
		}

		UpdateFire(delta);
	}

	/// <summary>
	/// Starts the burn cycle: the fire is on or off at first, changes after delay and then every interval seconds.
	/// </summary>
	public void SetFireModeEnabled(float interval, float delay, bool on)
	{
		_isFireModeEnabled = true;
		_fireInterval = interval;
		_fireDelay = delay;
		fireTrackTime = 0;
		fireBreakTime = 0;

		ChangeFireStatus(on);
	}

	private void UpdateFire(float delta)
	{
		if (!_isFireModeEnabled)
		{
			return;
		}

		// A break wins over both the delay and the interval; when it ends the fire comes back on
		// and the interval restarts from zero.
		if (fireBreakTime > 0)
		{
			fireBreakTime -= delta;

			if (fireBreakTime <= 0)
			{
				fireTrackTime = 0;

				ChangeFireStatus(true);
			}

			return;
		}

		if (_fireDelay > 0)
		{
			_fireDelay -= delta;

			if (_fireDelay <= 0)
			{
				fireTrackTime = 0;

				// After the delay the fire flips once, and from the next frame on the interval
				// takes over.
				ChangeFireStatus(!_isBurning);
			}

			return;
		}

		if (_fireInterval > 0)
		{
			fireTrackTime += delta;

			// Strictly greater: with an interval of 2 the flip happens on the first frame past 2
			// seconds.
			if (fireTrackTime > _fireInterval)
			{
				fireTrackTime = 0;

				ChangeFireStatus(!_isBurning);
			}
		}
	}

	private void ChangeFireStatus(bool status)
	{
		// The effect is set on every call, even when the status is unchanged, so it matches
		// _isBurning right after SetFireModeEnabled.
		if (fireEffect != null)
		{
			fireEffect.SetActive(status);
		}

		// The event goes out only on a real change.
		if (_isBurning == status)
		{
			return;
		}

		_isBurning = status;

		EventManager.ObstacleFireStatusChanged(this, status);
	}

	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		if (_isFireModeEnabled && _status == ObstacleStatus.Normal)
		{
			// The 0.01 floor keeps the break branch live even when the configured time is zero or
			// less, so the fire still comes back on.
			fireBreakTime = Mathf.Max(BoosterController.dragonBreathObstacleFireBreakTime, 0.01f);

			ChangeFireStatus(false);
		}
	}

	/// <summary>
	/// Cuts the polygon along the segment. The part on the side of the removed shape becomes a RemovedObstacle
	/// (when withRemovedObject), the rest stays. Returns false when the segment does not cross the polygon.
	/// </summary>
	public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] removedShapePoints, bool withRemovedObject, out RemovedObstacle removed)
	{
		removed = null;

		ShapePoint[] points = _shape.points;

		int crossings = 0;

		IntersectionPoint ip;

		for (int i = 0; i < points.Length; i++)
		{
			// Counts the edges the cut crosses; a segment that only touches the polygon or ends
			// inside it crosses fewer than twice.
			if (Math.SegmentsIntersection(point1, point2, points[i], points[(i + 1) % points.Length], out ip, 0f))
			{
				crossings++;
			}
		}

		if (crossings < 2)
		{
			return false;
		}

		Vector2 removedCenter = Math.GetShapeCenter(removedShapePoints);

		// Mathf.Sign returns 1 for zero, so a centre lying on the cut line counts as the positive
		// side.
		float removedSide = Mathf.Sign(Side(point1, point2, removedCenter));

		List<Vector2> keep = new List<Vector2>();
		List<Vector2> cut = new List<Vector2>();

		for (int i = 0; i < points.Length; i++)
		{
			Vector2 a = new Vector2(points[i].x, points[i].y);
			Vector2 b = new Vector2(points[(i + 1) % points.Length].x, points[(i + 1) % points.Length].y);

			// Multiplying by removedSide makes a positive value mean the removed shape's side,
			// whichever way the segment runs.
			float sa = Side(point1, point2, a) * removedSide;
			float sb = Side(point1, point2, b) * removedSide;

			// A vertex exactly on the line (value zero) stays with the kept part.
			if (sa > 0)
			{
				cut.Add(a);
			}
			else
			{
				keep.Add(a);
			}

			if ((sa > 0 && sb <= 0) || (sa <= 0 && sb > 0))
			{
				// Interpolates the side values to where they reach zero: sa 2 and sb -1 give t =
				// 2/3.
				float t = sa / (sa - sb);

				Vector2 p = a + (b - a) * t;

				// The crossing point goes into both parts, so they share the cut edge.
				keep.Add(p);
				cut.Add(p);
			}
		}

		// A part with fewer than three points is no polygon, and the obstacle is then left
		// unchanged.
		if (keep.Count < 3 || cut.Count < 3)
		{
			return false;
		}

		Vector2[] localKeep = new Vector2[keep.Count];

		for (int i = 0; i < keep.Count; i++)
		{
			// Inverse of ObstacleShape.SetPoints: move back by the position, then turn by minus
			// the angle.
			localKeep[i] = RotatePoint(keep[i] - (Vector2)_position, -_rotationAngle);
		}

		// Passing false keeps _originalArea, so shapeAreaPercentage reflects the loss.
		SetPoints(localKeep, false);

		if (withRemovedObject)
		{
			GameObject go = new GameObject(name + " - Removed");

			go.layer = gameObject.layer;

			go.transform.parent = transform.parent;

			// The cut points are already in shape coordinates, so the new object sits at the
			// parent's origin with no rotation and keeps only the z.
			go.transform.localPosition = new Vector3(0, 0, _position.z);
			go.transform.localRotation = Quaternion.identity;

			Renderer r = meshFilter != null ? meshFilter.GetComponent<Renderer>() : null;

			removed = go.AddComponent<RemovedObstacle>();

			// The removed piece shares the obstacle's material.
			removed.Init(BuildMesh(cut.ToArray(), 0), r != null ? r.material : null);
		}

		return true;
	}

	/// <summary>
	/// Kick this obstacle off the shape
	/// </summary>
	public void Kick(Vector3 force, Vector3 torque)
	{
		if (_status == ObstacleStatus.Kicked)
		{
			return;
		}

		_status = ObstacleStatus.Kicked;

		Detach();

		ThrowOff(force, torque);
	}

	/// <summary>
	/// Stops moving and burning and leaves the controller's lists.
	/// </summary>
	public void Detach()
	{
		_isMoving = false;

		// Turning the fire off while fire mode is still on sends the status-changed event, so
		// listeners stop counting this obstacle as burning.
		if (_isBurning)
		{
			ChangeFireStatus(false);
		}

		_isFireModeEnabled = false;

		_gameController.DetachObject(this);
	}

	public void RemoveByThunderbolt()
	{
		GameObject prefab = _gameController.assetManager.GetGameObject("Thunderbolt Anim");

		if (prefab != null)
		{
			Transform anim = Instantiate(prefab).transform;

			anim.parent = _boundaryShape.fxContainer;

			// The effect is placed at the polygon's centre, pulled back along z by the depth.
			anim.localPosition = _position + center - new Vector3(0, 0, _size.z);
		}

		Detach();

		// Detach runs first, so the controller drops the obstacle before it is destroyed.
		Destroy(gameObject);
	}

	void OnEnable()
	{
		// The subscription lasts only while the obstacle is enabled; OnDisable removes it, so a
		// disabled or destroyed obstacle gets no dragon breath calls.
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
	}

	void OnDisable()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
	}

	private static float Side(Vector2 point1, Vector2 point2, Vector2 p)
	{
		// Cross product of (point2 - point1) and (p - point1): positive when p lies left of the
		// direction from point1 to point2, negative to the right, zero on the line.
		return (point2.x - point1.x) * (p.y - point1.y) - (point2.y - point1.y) * (p.x - point1.x);
	}

	private static Vector2 RotatePoint(Vector2 point, float angle)
	{
		// Angles are in degrees and the turn is counter-clockwise, so (1,0) at 90 becomes (0,1).
		float rad = angle * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);

		return new Vector2(point.x * cos - point.y * sin, point.x * sin + point.y * cos);
	}

	private static Mesh BuildMesh(Vector2[] points, float z)
	{
		Vector3[] vertices = new Vector3[points.Length];

		for (int i = 0; i < points.Length; i++)
		{
			vertices[i] = new Vector3(points[i].x, points[i].y, z);
		}

		// A fan around vertex 0: five points give triangles (0,1,2), (0,2,3) and (0,3,4), nine
		// indices; fewer than three points give none.
		int[] triangles = new int[Mathf.Max(0, points.Length - 2) * 3];

		for (int i = 0; i < points.Length - 2; i++)
		{
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = i + 1;
			triangles[i * 3 + 2] = i + 2;
		}

		Mesh mesh = new Mesh();

		mesh.vertices = vertices;
		mesh.triangles = triangles;

		return mesh;
	}
}
