using UnityEngine;

namespace iSlash
{
	/// <summary>
	/// A point where a segment crosses a polygon edge; index is the edge's index, -1 when unknown.
	/// </summary>
	public struct IntersectionPoint
	{
		private const float tolerance = 0.0001f;

		public float x;
		public float y;
		public int index;

		public IntersectionPoint(float x, float y, int index)
		{
			this.x = x;
			this.y = y;
			this.index = index;
		}

		/// <summary>
		/// The unset point: both coordinates 0 and no edge.
		/// </summary>
		public static IntersectionPoint zero
		{
			get { return new IntersectionPoint(0f, 0f, -1); }
		}

		public static bool EqualToPoint(IntersectionPoint a, IntersectionPoint b)
		{
			return Mathf.Abs(a.x - b.x) < tolerance && Mathf.Abs(a.y - b.y) < tolerance;
		}

		public static float Distance(IntersectionPoint a, IntersectionPoint b)
		{
			float dx = b.x - a.x;
			float dy = b.y - a.y;
			return Mathf.Sqrt(dx * dx + dy * dy);
		}
	}
}
