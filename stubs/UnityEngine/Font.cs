// Stand-in for Unity's UnityEngine.Font (engine stand-in, not the real engine). Holds no glyphs.

namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			return CreateDynamicFontFromOSFont(new string[] { fontname }, size);
		}

		public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
		{
			return new Font(fontnames.Length > 0 ? fontnames[0] : "");
		}
	}
}
