// Stand-in for Unity's UnityEngine.Mesh (engine stand-in, not the real engine).
// Keeps its arrays; the array properties hand out copies, as Unity's do.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];
		private Bounds _bounds;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				// Bounds are recalculated when vertices are set and not when triangles are set in
				// this stub, unlike Unity, which recalculates them when triangles are assigned.
				RecalculateBounds();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				int[] t = value != null ? value : new int[0];
				foreach (int i in t)
					if (i < 0 || i >= _vertices.Length)
						throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
				_triangles = (int[])t.Clone();
			}
		}

		public Bounds bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Vector3 min = _vertices[0];
			Vector3 max = _vertices[0];
			for (int i = 1; i < _vertices.Length; i++)
			{
				min = Vector3.Min(min, _vertices[i]);
				max = Vector3.Max(max, _vertices[i]);
			}
			_bounds = new Bounds();
			_bounds.SetMinMax(min, max);
		}
	}
}
