using UnityEngine;
using iSlash;

using Math = iSlash.Math;

/// <summary>
/// Iron along one edge of the boundary shape, from shape point index to the next one. It stops the blade.
/// </summary>
public class IronEdge : BaseObstacle
{
	[SerializeField]
	private float width = 0.12f;

	public void Init(GameController controller, BoundaryShape shape, Transform container, int shapePointIndex)
	{
		ShapePoint[] shapePoints = shape.shapePoints;

		ShapePoint a = shapePoints[shapePointIndex];
		ShapePoint b = shapePoints[(shapePointIndex + 1) % shapePoints.Length];

		Vector2 pointA = new Vector2(a.x, a.y);
		Vector2 pointB = new Vector2(b.x, b.y);

		Vector2 edge = pointB - pointA;

		float halfLength = edge.magnitude * 0.5f;

		float angle = Mathf.Atan2(edge.y, edge.x) * Mathf.Rad2Deg;

		// The iron lies along the edge on the inner side of the shape.
		Vector2 inward = new Vector2(-edge.y, edge.x).normalized;

		float side = Math.PointInPolygon((pointA + pointB) * 0.5f + inward * width * 0.5f, shapePoints) ? 1f : -1f;

		Vector2[] localPoints = new Vector2[]
		{
			new Vector2(-halfLength, 0),
			new Vector2(halfLength, 0),
			new Vector2(halfLength, width * side),
			new Vector2(-halfLength, width * side)
		};

		base.Init(controller, shape, container, (pointA + pointB) * 0.5f, 0, angle, MoveableRotateType.STATIC);

		_isMoving = false;

		SetPoints(localPoints, true);
	}
}
