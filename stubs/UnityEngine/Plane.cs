// Stand-in for Unity's UnityEngine.Plane (engine stand-in, not the real engine).

namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = Vector3.Normalize(inNormal);
			_distance = -Vector3.Dot(inNormal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			_normal = Vector3.Normalize(inNormal);
			_distance = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			_normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			_distance = -Vector3.Dot(_normal, a);
		}

		public Vector3 normal { get { return _normal; } set { _normal = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = Vector3.Normalize(inNormal);
			_distance = -Vector3.Dot(inNormal, inPoint);
		}

		public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
		{
			_normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			_distance = -Vector3.Dot(_normal, a);
		}

		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(_normal, inPt) + _distance;
		}

		public bool GetSide(Vector3 inPt)
		{
			return Vector3.Dot(_normal, inPt) + _distance > 0f;
		}

		public bool SameSide(Vector3 inPt0, Vector3 inPt1)
		{
			float d0 = GetDistanceToPoint(inPt0);
			float d1 = GetDistanceToPoint(inPt1);
			return (d0 > 0f && d1 > 0f) || (d0 <= 0f && d1 <= 0f);
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, _normal);
			float ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString()
		{
			return string.Format("(normal:({0:F1}, {1:F1}, {2:F1}), distance:{3:F1})", _normal.x, _normal.y, _normal.z, _distance);
		}
	}
}
