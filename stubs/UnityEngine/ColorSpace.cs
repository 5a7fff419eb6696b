// Stand-in for Unity's UnityEngine.ColorSpace (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum ColorSpace
	{
		Gamma = 0,
		Linear = 1
	}
}
