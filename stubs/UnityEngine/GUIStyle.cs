// Stand-in for Unity's UnityEngine.GUIStyle (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class GUIStyle
	{
		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			font = other.font;
			fontSize = other.fontSize;
		}

		public Font font { get; set; }
		public int fontSize { get; set; }
	}
}
