// Stand-in for Unity's UnityEngine.Texture (engine stand-in, not the real engine).

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public virtual int width
		{
			get { return _width; }
			set { _width = value; }
		}

		public virtual int height
		{
			get { return _height; }
			set { _height = value; }
		}

		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}
}
