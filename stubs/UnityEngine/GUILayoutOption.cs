// Stand-in for Unity's UnityEngine.GUILayoutOption (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}
}
