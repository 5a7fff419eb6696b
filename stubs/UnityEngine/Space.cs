// Stand-in for Unity's UnityEngine.Space (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
