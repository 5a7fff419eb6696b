// Stand-in for Unity's UnityEngine.Texture2D (engine stand-in, not the real engine).
// Keeps its pixels in memory; EncodeToPNG writes a real PNG of them and LoadImage reads a PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] _pixels;
		private TextureFormat _format;
		private bool _mipmap;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
			_format = format;
			_mipmap = mipmap;
			_pixels = new Color32[width * height];
		}

		public override int width
		{
			get { return _width; }
			set { throw new NotSupportedException("Texture2D.width is read-only."); }
		}

		public override int height
		{
			get { return _height; }
			set { throw new NotSupportedException("Texture2D.height is read-only."); }
		}

		public TextureFormat format { get { return _format; } }
		public int mipmapCount { get { return _mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(_width, _height), 1), 2)) : 1; } }

		public bool Resize(int width, int height)
		{
			_width = width;
			_height = height;
			_pixels = new Color32[width * height];
			return true;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height)
				return;
			_pixels[y * _width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (_width == 0 || _height == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, _width - 1);
			y = Mathf.Clamp(y, 0, _height - 1);
			return _pixels[y * _width + x];
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, _width, _height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public Color[] GetPixels()
		{
			Color[] colors = new Color[_pixels.Length];
			for (int i = 0; i < _pixels.Length; i++)
				colors[i] = _pixels[i];
			return colors;
		}

		public void SetPixels32(Color32[] colors)
		{
			Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])_pixels.Clone();
		}

		// Reads from RenderTexture.active (or the blank screen when none is active) into this texture.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x;
			int sy = (int)source.y;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, rt != null ? rt.GetPixel(sx + i, sy + j) : Color.black);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			ReadPixels(source, destX, destY);
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = _format != TextureFormat.RGB24 && _format != TextureFormat.RGB565;
			int channels = alpha ? 4 : 3;
			int stride = _width * channels + 1;
			byte[] raw = new byte[stride * _height];
			// PNG rows run top to bottom; texture rows run bottom to top.
			for (int row = 0; row < _height; row++)
			{
				int o = row * stride;
				raw[o++] = 0;
				int y = _height - 1 - row;
				for (int x = 0; x < _width; x++)
				{
					Color32 c = _pixels[y * _width + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					if (alpha)
						raw[o++] = c.a;
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, _width);
			WriteInt(header, 4, _height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Loads a PNG (8 bits a channel, not interlaced); other data leaves the texture as it is and
		// returns false.
		public bool LoadImage(byte[] data)
		{
			try
			{
				return DecodePNG(data);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			return LoadImage(data);
		}

		private bool DecodePNG(byte[] data)
		{
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
				return false;
			int w = 0, h = 0, bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null;
			byte[] trns = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int start = pos + 8;
				if (type == "IHDR")
				{
					w = ReadInt(data, start);
					h = ReadInt(data, start + 4);
					bitDepth = data[start + 8];
					colorType = data[start + 9];
					interlace = data[start + 12];
				}
				else if (type == "PLTE")
				{
					palette = new byte[len];
					Array.Copy(data, start, palette, 0, len);
				}
				else if (type == "tRNS")
				{
					trns = new byte[len];
					Array.Copy(data, start, trns, 0, len);
				}
				else if (type == "IDAT")
					idat.Write(data, start, len);
				else if (type == "IEND")
					break;
				pos = start + len + 4;
			}
			if (w <= 0 || h <= 0 || bitDepth != 8 || interlace != 0)
				return false;
			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return false;
			}
			int stride = w * channels;
			byte[] raw = new byte[(stride + 1) * h];
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int read = 0;
				while (read < raw.Length)
				{
					int n = z.Read(raw, read, raw.Length - read);
					if (n <= 0)
						return false;
					read += n;
				}
			}
			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			Color32[] pixels = new Color32[w * h];
			for (int row = 0; row < h; row++)
			{
				int o = row * (stride + 1);
				byte filter = raw[o];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int x = raw[o + 1 + i];
					switch (filter)
					{
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) / 2; break;
						case 4: x += Paeth(a, b, c); break;
					}
					cur[i] = (byte)x;
				}
				int y = h - 1 - row;
				for (int px = 0; px < w; px++)
				{
					int k = px * channels;
					Color32 col;
					switch (colorType)
					{
						case 0: col = new Color32(cur[k], cur[k], cur[k], 255); break;
						case 2: col = new Color32(cur[k], cur[k + 1], cur[k + 2], 255); break;
						case 3:
							int p = cur[k];
							col = new Color32(palette[p * 3], palette[p * 3 + 1], palette[p * 3 + 2], trns != null && p < trns.Length ? trns[p] : (byte)255);
							break;
						case 4: col = new Color32(cur[k], cur[k], cur[k], cur[k + 1]); break;
						default: col = new Color32(cur[k], cur[k + 1], cur[k + 2], cur[k + 3]); break;
					}
					pixels[y * w + px] = col;
				}
				byte[] t = prev;
				prev = cur;
				cur = t;
			}
			_width = w;
			_height = h;
			_pixels = pixels;
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
				return a;
			return pb <= pc ? b : c;
		}

		private static int ReadInt(byte[] b, int o)
		{
			return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
		}

		private static void WriteInt(byte[] b, int o, int v)
		{
			b[o] = (byte)(v >> 24);
			b[o + 1] = (byte)(v >> 16);
			b[o + 2] = (byte)(v >> 8);
			b[o + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(0xFFFFFFFFu, typeBytes);
			crc = Crc32(crc, data) ^ 0xFFFFFFFFu;
			byte[] crcBytes = new byte[4];
			WriteInt(crcBytes, 0, (int)crc);
			s.Write(crcBytes, 0, 4);
		}

		private static uint[] _crcTable;

		private static uint Crc32(uint crc, byte[] data)
		{
			if (_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				_crcTable = table;
			}
			foreach (byte b in data)
				crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
