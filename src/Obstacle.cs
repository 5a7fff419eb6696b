using UnityEngine;

/// <summary>
/// An iron, flat iron or wood obstacle inside the shape. Iron stops the blade; wood is sliced unless it burns.
/// </summary>
public class Obstacle : BaseObstacle
{
	public ObstacleType type;

	private float _collideRadius;

	public bool obstacleForBlade
	{
		get { return type != ObstacleType.Wood || isBurning; }
	}

	public bool isMoving
	{
		get { return _isMoving; }
	}

	public float collideRadius
	{
		get { return _collideRadius; }
	}

	/// <summary>
	/// points are the polygon around position, before the rotation by angle.
	/// </summary>
	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector3[] points, Vector2 position, float angle, MoveableRotateType rotateType, PathData pathData, float speed, float rotationSpeed)
	{
		_speed = speed;
		_rotationSpeed = rotationSpeed;

		Vector2[] localPoints = new Vector2[points.Length];

		_collideRadius = 0;

		for (int i = 0; i < points.Length; i++)
		{
			localPoints[i] = points[i];

			_collideRadius = Mathf.Max(_collideRadius, localPoints[i].magnitude);
		}

		base.Init(controller, shape, parent, position, 0, angle, rotateType, pathData);

		_isMoving = path != null || isRotating;

		SetPoints(localPoints, true);
	}
}
