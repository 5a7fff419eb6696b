// Stand-in for Unity's UnityEngine.ForceMode (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse = 1
	}
}
