// Stand-in for Unity's UnityEngine.WWW: never reaches the network; a test may answer through Engine.webResponder (engine stand-in, not the real engine).
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly byte[] _bytes;
		readonly string _error;

		public WWW(string url)
		{
			_bytes = Engine.webResponder != null ? Engine.webResponder(url) : null;
			if (_bytes == null)
				_error = "no network in the stand-in";
		}

		public bool isDone { get { return true; } }
		public string error { get { return _error; } }
		public byte[] bytes { get { return _bytes ?? new byte[0]; } }

		public string text
		{
			get { return _bytes == null ? "" : new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
		}

		public AssetBundle assetBundle
		{
			get { return _bytes == null ? null : AssetBundle.LoadFromMemory(_bytes); }
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public void Dispose()
		{
		}
	}
}
