using UnityEngine;

namespace iSlash
{
	/// <summary>
	/// A vertex of a sliceable polygon. The edge with the same index runs from this point to the
	/// next one, and type tells what kind of edge it is.
	/// </summary>
	public struct ShapePoint
	{
		public float x;
		public float y;
		public ShapePointType type;
		/// <summary>
		/// Position of the point in its polygon.
		/// </summary>
		public int index;
		/// <summary>
		/// Number of the cut that made this point; 0 for the points of the original outline.
		/// </summary>
		public int sliceIndex;

		public ShapePoint(float x, float y, ShapePointType type, int index, int sliceIndex)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.index = index;
			this.sliceIndex = sliceIndex;
		}

		/// <summary>
		/// Rotates the point counter-clockwise by angle degrees around the origin.
		/// </summary>
		public static ShapePoint Rotate(ShapePoint point, float angle)
		{
			float rad = angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(rad);
			float sin = Mathf.Sin(rad);
			ShapePoint result = point;
			result.x = point.x * cos - point.y * sin;
			result.y = point.x * sin + point.y * cos;
			return result;
		}

		public static ShapePoint operator +(ShapePoint point, Vector2 offset)
		{
			ShapePoint result = point;
			result.x += offset.x;
			result.y += offset.y;
			return result;
		}

		public static implicit operator Vector2(ShapePoint point)
		{
			return new Vector2(point.x, point.y);
		}
	}
}
