// Stand-in for Unity's UnityEngine.Bounds (engine stand-in, not the real engine).

namespace UnityEngine
{
	/// <summary>
	/// Only part of Unity's Bounds: members such as Contains, Intersects, ClosestPoint and Expand
	/// are absent here.
	/// </summary>
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			_center = min + _extents;
		}

		// Corner i (0 to 7) of the box: bits 0, 1 and 2 of i choose the max side in x, y and z.
		internal Vector3 Corner(int i)
		{
			return _center + new Vector3((i & 1) != 0 ? _extents.x : -_extents.x, (i & 2) != 0 ? _extents.y : -_extents.y, (i & 4) != 0 ? _extents.z : -_extents.z);
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public override bool Equals(object other)
		{
			if (!(other is Bounds))
				return false;
			Bounds b = (Bounds)other;
			return _center.Equals(b._center) && _extents.Equals(b._extents);
		}

		public override int GetHashCode()
		{
			return _center.GetHashCode() ^ (_extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format("Center: {0}, Extents: {1}", _center, _extents);
		}
	}
}
