// Stand-in for Unity's UnityEngine.TextMesh (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
