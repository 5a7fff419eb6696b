// Stand-in for Unity's UnityEngine.TextureFormat (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		RGB565 = 7,
	}
}
