/*
 * Moves a level object under a parent transform: it stays in place, walks a path, or turns in
 * place while kept inside the boundary shape. Position and rotation live in fields, and the
 * transform only copies them. Init places the object and, for a usable path, measures it and puts
 * the object at its start fraction. Each Update eases the speed factor, scales the frame time by
 * it, runs UpdateLogic and then UpdateTransform. Subclasses set _isMoving, _speed and
 * _rotationSpeed and may supply the boundary push.
 */
using UnityEngine;

/// <summary>
/// Base of the level objects that stand still, follow a path or turn in place inside the boundary shape.
/// </summary>
public abstract class MoveableObject : MonoBehaviour
{
	protected GameController _gameController;
	protected BoundaryShape _boundaryShape;

	protected bool _isMoving;
	protected bool _unbinded;

	protected Vector3 _position;
	protected Quaternion _rotation = Quaternion.identity;
	protected float _rotationAngle;
	protected MoveableRotateType _rotateType;

	[SerializeField]
	protected float _rotationSpeed = 90f;

	[SerializeField]
	protected float _speed = 1f;

	[Header("Linked Objects")]
	[SerializeField]
	protected GameObject[] _parts = new GameObject[1];

	[SerializeField]
	protected GameObject _shadow;

	protected Vector3 _size;

	/// <summary>
	/// Path state: pathPosition is a fraction (0 to 1) of pathLength, the summed segment lengths,
	/// and pathDirection is +1 or -1.
	/// </summary>
	private PathData _path;
	private Vector3[] pathPoints;
	private float pathLength;
	private float pathPosition;
	private float pathDirection = 1f;

	/// <summary>
	/// speedFactor scales every frame's delta and moves toward targetSpeedFactor at
	/// speedFactorChangeRate per second.
	/// </summary>
	private float speedFactor = 1f;
	private float targetSpeedFactor = 1f;
	private float speedFactorChangeRate;

	public GameController gameController
	{
		get { return _gameController; }
	}

	public Vector3 position
	{
		get { return _position; }
	}

	public float rotationAngle
	{
		get { return _rotationAngle; }
	}

	public float rotationSpeed
	{
		get { return _rotationSpeed; }
	}

	public bool isRotating
	{
		// True only for a rotate type other than None or STATIC, with a positive rotation speed.
		get { return RotationDirection() != 0 && _rotationSpeed > 0; }
	}

	public bool unbinded
	{
		get { return _unbinded; }
	}

	public PathData path
	{
		get { return _path; }
	}

	public GameObject shadow
	{
		get { return _shadow; }
	}

	public GameObject[] parts
	{
		get { return _parts; }
	}

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float size, float angle, MoveableRotateType rotateType, PathData pathData = null, bool unbinded = false)
	{
		_gameController = controller;
		_boundaryShape = shape;
		_rotateType = rotateType;
		_unbinded = unbinded;

		if (_parts == null || _parts.Length == 0)
		{
			_parts = new GameObject[1];
		}

		// With no model set, the object itself is part 0, which UpdateSizes and ThrowOff use.
		if (_parts[0] == null)
		{
			_parts[0] = gameObject;
		}

		// Only x and y take the size; z keeps its value, and a size of 0 or less leaves _size as
		// it was.
		if (size > 0)
		{
			_size = new Vector3(size, size, _size.z);
		}

		// Read before reparenting, so the prefab's own local z is kept under the new parent.
		float z = transform.localPosition.z;

		transform.parent = parent;

		_position = new Vector3(position.x, position.y, z);

		_rotationAngle = angle;
		_rotation = Quaternion.Euler(0, 0, angle);

		_path = null;

		// A path needs at least two points; otherwise the object has no path and stays at
		// position.
		if (pathData != null && pathData.points != null && pathData.points.Count > 1)
		{
			_path = pathData;

			pathPoints = pathData.points.ToArray();

			pathLength = 0;

			for (int i = 1; i < pathPoints.Length; i++)
			{
				pathLength += Vector3.Distance(pathPoints[i - 1], pathPoints[i]);
			}

			pathPosition = Mathf.Clamp01(pathData.positionOnPath);
			pathDirection = 1f;

			SetPositionOnPath();
		}

		transform.localPosition = _position;
		transform.localRotation = _rotation;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		if (speedFactor != targetSpeedFactor)
		{
			// Example: from 1 toward 0 with a rate of 2 per second, the factor reaches 0 after 0.5
			// s.
			speedFactor = Mathf.MoveTowards(speedFactor, targetSpeedFactor, speedFactorChangeRate * deltaTime);
		}

		float delta = deltaTime * speedFactor;

		UpdateLogic(delta);

		UpdateTransform(delta);
	}

	/// <summary>
	/// Eases the movement speed to the given factor of the normal speed in time seconds; 0 stops the object.
	/// </summary>
	public void SetSpeedFactor(float speed, float time)
	{
		targetSpeedFactor = speed;

		if (time <= 0)
		{
			speedFactor = speed;
		}
		else
		{
			// The rate is taken from the current factor, so the change takes time seconds from
			// wherever the factor is now.
			speedFactorChangeRate = Mathf.Abs(speed - speedFactor) / time;
		}
	}

	/// <summary>
	/// Measures the object from the renderer of its model.
	/// </summary>
	public void UpdateSizes()
	{
		GameObject model = _parts != null && _parts.Length > 0 && _parts[0] != null ? _parts[0] : gameObject;

		Renderer r = model.GetComponent<Renderer>();

		if (r != null)
		{
			_size = r.bounds.size;
		}
	}

	/// <summary>
	/// Hides the shadow, stops updating and throws the object off with the force and torque.
	/// </summary>
	protected void ThrowOff(Vector3 force, Vector3 torque)
	{
		if (_shadow != null)
		{
			_shadow.SetActive(false);
		}

		// Disabling the component stops Update, so the position fields no longer drive the
		// transform.
		this.enabled = false;

		Remover.Throw(gameObject, _parts[0], force, torque);
	}

	protected virtual void UpdateLogic(float delta)
	{
		if (_isMoving)
		{
			if (_path != null)
			{
				UpdatePositionByPath(delta);
			}
			else
			{
				UpdateFreeMovementRotation(delta);
			}
		}
	}

	protected virtual void UpdateTransform(float delta)
	{
		transform.localPosition = _position;
		transform.localRotation = _rotation;
	}

	/// <summary>
	/// Moves along the path back and forth (or round, when the path is closed) at the object's speed.
	/// </summary>
	public void UpdatePositionByPath(float delta)
	{
		if (_path == null || pathLength <= 0)
		{
			return;
		}

		// The path counts as closed when its end points lie within 0.01 of each other.
		bool closed = Vector3.Distance(pathPoints[0], pathPoints[pathPoints.Length - 1]) < 0.01f;

		// Example: speed 1, path length 10 and delta 0.1 move the fraction by 0.01 in
		// pathDirection.
		pathPosition += pathDirection * _speed * delta / pathLength;

		if (closed)
		{
			// A closed path wraps around: 1.02 becomes 0.02.
			pathPosition = Mathf.Repeat(pathPosition, 1f);
		}
		else if (pathPosition > 1f)
		{
			// An open path bounces at the end: 1.03 becomes 0.97, and the object heads back.
			pathPosition = 2f - pathPosition;
			pathDirection = -1f;
		}
		else if (pathPosition < 0f)
		{
			pathPosition = -pathPosition;
			pathDirection = 1f;
		}

		SetPositionOnPath();

		if (isRotating)
		{
			Rotate(delta);
		}
	}

	/// <summary>
	/// Turns in place at the rotation speed (clockwise for CW) and keeps the object inside the boundary shape.
	/// </summary>
	public void UpdateFreeMovementRotation(float delta)
	{
		if (isRotating)
		{
			Rotate(delta);
		}

		// Bound objects are pushed back by the vector from GetBoundaryShapeIntersectionVector,
		// which is zero in this class.
		if (!_unbinded && _boundaryShape != null)
		{
			Vector2 push = GetBoundaryShapeIntersectionVector(_position, _rotationAngle);

			_position.x += push.x;
			_position.y += push.y;
		}
	}

	protected virtual Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		return Vector2.zero;
	}

	private void Rotate(float delta)
	{
		// Kept within 0 to 360 degrees; CW turns by a negative angle.
		_rotationAngle = Mathf.Repeat(_rotationAngle + RotationDirection() * _rotationSpeed * delta, 360f);
		_rotation = Quaternion.Euler(0, 0, _rotationAngle);
	}

	private int RotationDirection()
	{
		if (_rotateType == MoveableRotateType.STATIC || _rotateType == MoveableRotateType.None)
		{
			return 0;
		}

		// CW gives -1 (clockwise); any other rotating value gives +1.
		return _rotateType == MoveableRotateType.CW ? -1 : 1;
	}

	private void SetPositionOnPath()
	{
		// Only x and y are taken from the point at this fraction of the path, so the object keeps
		// its z.
		Vector3 p = iTween.PointOnPath(pathPoints, pathPosition);

		_position.x = p.x;
		_position.y = p.y;
	}
}
