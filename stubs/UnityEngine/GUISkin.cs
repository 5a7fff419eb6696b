// Stand-in for Unity's UnityEngine.GUISkin (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class GUISkin : Object
	{
		public Font font { get; set; }
	}
}
