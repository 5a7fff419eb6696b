// Stand-in for Unity's UnityEngine.TextMesh (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public Font font { get; set; }
	}
}
