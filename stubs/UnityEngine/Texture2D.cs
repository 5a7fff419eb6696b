// Stand-in for Unity's UnityEngine.Texture2D (engine stand-in, not the real engine).
// Keeps its pixels in memory; EncodeToPNG writes a real PNG of them.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] _pixels;
		private TextureFormat _format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The format only decides whether EncodeToPNG writes an alpha channel; mipmap is ignored,
		/// and pixels stay full 32-bit colours whatever the format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
			_format = format;
			_pixels = new Color32[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height)
				return;
			_pixels[y * _width + x] = color;
		}

		public void SetPixels32(Color32[] colors)
		{
			// Copies as many colours as fit, where Unity rejects an array of the wrong size.
			Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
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

		public void Apply()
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
