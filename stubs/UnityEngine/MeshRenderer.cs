// Stand-in for Unity's UnityEngine.MeshRenderer (engine stand-in, not the real engine). Draws nothing.

namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override bool GetLocalBounds(out Bounds local)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null)
			{
				local = new Bounds();
				return false;
			}
			local = filter.sharedMesh.bounds;
			return true;
		}
	}
}
