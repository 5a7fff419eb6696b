// Stand-in for Unity's UnityEngine.TextureWrapMode (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}
}
