// Stand-in for Unity's UnityEngine.MeshFilter (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh _sharedMesh;
		// Instance id of the filter that made the mesh instance in _sharedMesh; a copy (Instantiate) has
		// another id and makes its own.
		private int _instanceOwner;

		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set
			{
				_sharedMesh = value;
				_instanceOwner = 0;
			}
		}

		// The first use makes this filter's own copy of its mesh (a new empty mesh when it has none).
		public Mesh mesh
		{
			get
			{
				if (_sharedMesh != null && _instanceOwner == GetInstanceID())
					return _sharedMesh;
				Mesh instance = new Mesh();
				if (_sharedMesh != null)
				{
					instance.name = _sharedMesh.name + " Instance";
					instance.vertices = _sharedMesh.vertices;
					instance.uv = _sharedMesh.uv;
					instance.triangles = _sharedMesh.triangles;
					instance.bounds = _sharedMesh.bounds;
				}
				_sharedMesh = instance;
				_instanceOwner = GetInstanceID();
				return instance;
			}
			set { sharedMesh = value; }
		}
	}
}
