// Stand-in for Unity's UnityEngine.FilterMode (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}
}
