// Stand-in for Unity's UnityEngine.Texture (engine stand-in, not the real engine).

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int _width;
		protected int _height;
	}
}
