using UnityEngine;
using System.Collections.Generic;

public class CNAssetBundleManager
{
		//key,bundle name, if we don't use bundle caching, this should be null
		public static Dictionary<string,AssetBundle> bundleCache;

		//bundle file name, loaded bundle; lets events that share a file reuse one bundle
		private static Dictionary<string,AssetBundle> bundleFiles = new Dictionary<string, AssetBundle> ();


		//Special Event Bundle
		public static AssetBundle LoadLocalSpecialEventBundle (string bundleName)
		{
				// Bundles are stored under Resources as a TextAsset per platform; every platform
				// except iPhone falls back to the Android folder.
				string platform = "Android";
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
						platform = "iOS";
				}
				// The path has no extension, as Resources.Load requires, so bundleName must name
				// the bytes asset without it.
				string bundlePath = "Bundle/" + platform + "/" + bundleName;
				TextAsset bundleTextAsset = Resources.Load <TextAsset> (bundlePath);
				if (bundleTextAsset != null) {
						//get bundle from memory
						AssetBundle assetBundle = AssetBundle.LoadFromMemory (bundleTextAsset.bytes);
						if (assetBundle != null) {
								return assetBundle;
						} else {
								Debug.LogError (">>>>>>> Can't load bundle!!");
						}
				} else {
						Debug.LogError (">>>>>>> Can't Find bytes Object!!!");
				}

				// Returns null on either failure; the error is only logged, never thrown.
				return null;
		}

		/// <summary>
		/// Caches the local special event bundle.
		/// </summary>
		/// <returns><c>true</c>, if local special event bundle was cached, <c>false</c> otherwise.</returns>
		/// <param name="settings">Settings.</param>
		public static bool CacheLocalSpecialEventBundle (SpecialEventSettings settings)
		{
				// settings.bundleName selects the file, but the cache key is settings.eventName,
				// so two events may share one bundle file.
				AssetBundle bundle;
				if (!bundleFiles.TryGetValue (settings.bundleName, out bundle) || bundle == null) {
						bundle = LoadLocalSpecialEventBundle (settings.bundleName);
						if (bundle != null) {
								bundleFiles [settings.bundleName] = bundle;
						}
				}
				if (bundle != null) {
						AddLocalBundle (settings.eventName, bundle);
						return true;
				}
				return false;
		}

		/// <summary>
		/// Adds the local bundle.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="bundle">Bundle.</param>
		public static void AddLocalBundle (string eventName, AssetBundle bundle)
		{
				// The cache is created lazily on first add, so it stays null until some bundle has
				// been added.
				if (bundleCache == null) {
						bundleCache = new Dictionary<string, AssetBundle> ();
				}

				// Replacing a key unloads the old bundle with Unload(false): assets already loaded
				// from it stay alive, only the bundle itself is released.
				if (bundleCache.ContainsKey (eventName) && bundleCache [eventName] != bundle) {
						bundleCache [eventName].Unload (false);
				}
				
				// The indexer both inserts and overwrites, so a duplicate key never throws.
				bundleCache [eventName] = bundle;
		}
	
		/// <summary>
		/// Gets the local bundle.
		/// </summary>
		/// <returns>The local bundle.</returns>
		/// <param name="eventName">Event name.</param>
		public static AssetBundle GetLocalBundle (string eventName)
		{
				// Returns null when nothing was cached yet or the event has no bundle.
				if (bundleCache != null) {
						if (bundleCache.ContainsKey (eventName)) {
								return bundleCache [eventName];
						}
				}

				return null;
		}
}
