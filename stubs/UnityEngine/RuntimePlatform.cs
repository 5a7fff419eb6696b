// Stand-in for Unity's UnityEngine.RuntimePlatform (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}
}
