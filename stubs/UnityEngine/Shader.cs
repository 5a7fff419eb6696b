// Stand-in for Unity's UnityEngine.Shader (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public bool isSupported
		{
			get { return true; }
		}
	}
}
