// Stand-in for Unity's UnityEngine.HideFlags (engine stand-in, not the real engine).

namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61
	}
}
