// Stand-in for Unity's UnityEngine.PrimitiveType (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
