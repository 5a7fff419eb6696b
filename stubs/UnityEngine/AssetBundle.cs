// Stand-in for Unity's UnityEngine.AssetBundle: a holder; bundle data is not read, so a bundle holds no assets (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null ? null : new AssetBundle();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			return _assets.TryGetValue(name, out asset) && type.IsInstanceOfType(asset) ? asset : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in _assets.Values)
					asset._dead = true;
			_assets.Clear();
			_dead = true;
		}
	}
}
