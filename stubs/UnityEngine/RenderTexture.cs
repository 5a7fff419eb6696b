// Stand-in for Unity's UnityEngine.RenderTexture (engine stand-in, not the real engine).
// Holds a colour buffer: a camera rendering into it clears it to its background colour (nothing else is drawn).

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private Color[] _pixels;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			_pixels = new Color[width * height];
		}

		public int width
		{
			get { return _width; }
			set { _width = value; _pixels = new Color[_width * _height]; }
		}

		public int height
		{
			get { return _height; }
			set { _height = value; _pixels = new Color[_width * _height]; }
		}

		internal Color GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height)
				return Color.black;
			return _pixels[y * _width + x];
		}

		internal void Fill(Color color)
		{
			for (int i = 0; i < _pixels.Length; i++)
				_pixels[i] = color;
		}

		internal void CopyFrom(RenderTexture source)
		{
			for (int y = 0; y < _height; y++)
				for (int x = 0; x < _width; x++)
					_pixels[y * _width + x] = source.GetPixel(x * source._width / System.Math.Max(_width, 1), y * source._height / System.Math.Max(_height, 1));
		}
	}
}
