using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Special-event asset bundles downloaded from a url, one per url and version. Bundles are kept in
/// memory once loaded; only those count as cached.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
	private static AssetBundleManager _instance;

	private static Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

	private static AssetBundleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject managerObject = new GameObject("AssetBundleManager");
				DontDestroyOnLoad(managerObject);
				_instance = managerObject.AddComponent<AssetBundleManager>();
			}
			return _instance;
		}
	}

	private static string GetKey(string url, int version)
	{
		return url + "#" + version;
	}

	public static bool IsAssetBundleCached(string url, int version)
	{
		return _bundles.ContainsKey(GetKey(url, version));
	}

	/// <summary>
	/// Null until the bundle of that url and version has been downloaded.
	/// </summary>
	public static AssetBundle GetAssetBundle(string url, int version)
	{
		AssetBundle bundle;
		_bundles.TryGetValue(GetKey(url, version), out bundle);
		return bundle;
	}

	/// <summary>
	/// Calls onLoaded(url, version) once the bundle is ready, or onFailed(url, version).
	/// </summary>
	public static void DownloadAssetBundle(string url, int version, Action<string, int> onLoaded, Action<string, int> onFailed)
	{
		Instance.StartCoroutine(Download(url, version, onLoaded, onFailed));
	}

	private static IEnumerator Download(string url, int version, Action<string, int> onLoaded, Action<string, int> onFailed)
	{
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		while (!www.isDone)
		{
			yield return null;
		}
		AssetBundle bundle = string.IsNullOrEmpty(www.error) ? www.assetBundle : null;
		if (bundle == null)
		{
			if (onFailed != null)
			{
				onFailed(url, version);
			}
			yield break;
		}
		_bundles[GetKey(url, version)] = bundle;
		if (onLoaded != null)
		{
			onLoaded(url, version);
		}
	}
}
