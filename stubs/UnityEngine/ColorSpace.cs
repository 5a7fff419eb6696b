// Stand-in for Unity's UnityEngine.ColorSpace (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
		Linear = 1
	}
}
