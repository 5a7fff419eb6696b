// Stand-in for Unity's UnityEngine.Plane (engine stand-in, not the real engine).

namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			_normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			_distance = -Vector3.Dot(_normal, a);
		}

		public Vector3 normal { get { return _normal; } set { _normal = value; } }

		public override string ToString()
		{
			return string.Format("(normal:({0:F1}, {1:F1}, {2:F1}), distance:{3:F1})", _normal.x, _normal.y, _normal.z, _distance);
		}
	}
}
