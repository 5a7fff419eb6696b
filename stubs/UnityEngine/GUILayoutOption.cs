// Stand-in for Unity's UnityEngine.GUILayoutOption (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Type
		{
			fixedWidth,
			fixedHeight
		}

		internal Type type;
		internal float value;

		internal GUILayoutOption(Type type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
