// Stand-in for Unity's UnityEngine.KeyCode (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
	}
}
