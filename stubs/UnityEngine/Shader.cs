// Stand-in for Unity's UnityEngine.Shader (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public bool isSupported
		{
			get { return true; }
		}
	}
}
