using UnityEngine;

namespace Ixtefen
{
	public static class MeshTools
	{
		/// <summary>
		/// Adds the quad v0-v1-v2-v3 as the triangles (v0, v1, v2) and (v0, v2, v3); its four
		/// vertices are added in that order.
		/// </summary>
		public static void BuildQuad(MeshBuilder meshBuilder, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
		{
			int index = meshBuilder.vertices.Count;

			meshBuilder.vertices.Add(v0);
			meshBuilder.vertices.Add(v1);
			meshBuilder.vertices.Add(v2);
			meshBuilder.vertices.Add(v3);

			meshBuilder.uvs.Add(uv0);
			meshBuilder.uvs.Add(uv1);
			meshBuilder.uvs.Add(uv2);
			meshBuilder.uvs.Add(uv3);

			meshBuilder.AddTriangle(index, index + 1, index + 2);
			meshBuilder.AddTriangle(index, index + 2, index + 3);
		}
	}
}
