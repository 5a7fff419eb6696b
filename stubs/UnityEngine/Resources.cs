// Stand-in for Unity's UnityEngine.Resources, TextAsset and ResourceRequest: files of the repo's Resources/ folder and prefabs the host registered (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Loads only the prefabs the host registered and the text files found under
	/// Player.resourcesRoot; for sprite, texture and audio types it can give a blank asset even
	/// when no file exists at the path, where Unity's Resources.Load gives null.
	/// </summary>
	public sealed class Resources
	{
		static readonly string[] _textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			GameObject prefab = Player.GetPrefab(path);
			if (prefab != null) {
				if (type.IsAssignableFrom(typeof(GameObject)))
					return prefab;
				if (typeof(Component).IsAssignableFrom(type))
					return prefab.GetComponent(type);
			}
			bool text = type.IsAssignableFrom(typeof(TextAsset));
			bool blank = type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || type == typeof(AudioClip);
			if (!text && !blank)
				return null;
			string key = (text ? "text:" : type.FullName + ":") + path;
			Object asset;
			if (_loaded.TryGetValue(key, out asset) && asset)
				return asset;
			if (text) {
				string file = FindFile(path);
				asset = file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			} else
				asset = Serializer.Blank(type, Path.GetFileName(path));
			if (asset != null)
				_loaded[key] = asset;
			return asset;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		/// <summary>
		/// Loads at once and returns a request that is already done, where Unity's LoadAsync loads
		/// in the background.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request._asset = Load(path, type);
			request._isDone = true;
			return request;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(_loaded))
				if (ReferenceEquals(p.Value, assetToUnload))
					_loaded.Remove(p.Key);
		}

		/// <summary>
		/// Unloads nothing, unlike Unity, which unloads assets nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { _isDone = true };
		}

		internal static void Reset()
		{
			_loaded.Clear();
		}

		// path + .xml/.txt/.json/.bytes/.csv, else any extension; names match regardless of case.
		static string FindFile(string path)
		{
			string dir = Player.resourcesRoot;
			if (dir == null || !Directory.Exists(dir))
				return null;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				dir = Match(Directory.GetDirectories(dir), parts[i], false);
				if (dir == null)
					return null;
			}
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			string name = parts[parts.Length - 1];
			foreach (string ext in _textExtensions) {
				string file = Match(files, name + ext, false);
				if (file != null)
					return file;
			}
			return Match(files, name, true);
		}

		static string Match(string[] paths, string name, bool withoutExtension)
		{
			foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
				foreach (string p in paths)
					if (string.Equals(withoutExtension ? Path.GetFileNameWithoutExtension(p) : Path.GetFileName(p), name, cmp))
						return p;
			return null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object _asset;

		public Object asset
		{
			get { return _asset; }
		}
	}
}
