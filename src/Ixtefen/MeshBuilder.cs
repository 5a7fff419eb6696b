using UnityEngine;
using System.Collections.Generic;

namespace Ixtefen
{
	/// <summary>
	/// Collects vertices, UVs and triangles, then makes a Mesh of them.
	/// </summary>
	public class MeshBuilder
	{
		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector2> uvs = new List<Vector2>();
		private List<int> _triangles = new List<int>();

		/// <summary>
		/// Adds a triangle of three vertex indices; clockwise as seen from the camera faces it.
		/// </summary>
		public void AddTriangle(int index0, int index1, int index2)
		{
			_triangles.Add(index0);
			_triangles.Add(index1);
			_triangles.Add(index2);
		}

		public void Clear()
		{
			vertices.Clear();
			uvs.Clear();
			_triangles.Clear();
		}

		public Mesh CreateMesh()
		{
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = _triangles.ToArray();

			if (vertices.Count > 0)
			{
				Vector3 min = vertices[0];
				Vector3 max = vertices[0];
				foreach (Vector3 vertex in vertices)
				{
					min = new Vector3(Mathf.Min(min.x, vertex.x), Mathf.Min(min.y, vertex.y), Mathf.Min(min.z, vertex.z));
					max = new Vector3(Mathf.Max(max.x, vertex.x), Mathf.Max(max.y, vertex.y), Mathf.Max(max.z, vertex.z));
				}
				mesh.bounds = new Bounds((min + max) * 0.5f, max - min);
			}
			return mesh;
		}
	}
}
