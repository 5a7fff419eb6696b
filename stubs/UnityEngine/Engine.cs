// The engine stand-in's host interface (not Unity's API): what Unity's player does around the game's code,
// here driven by the host program and the tests: scenes, prefabs, the frame loop, input, pause and quit.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		// Player settings and device state, read through Application.
		public static string productName = "Game";
		public static string companyName = "DefaultCompany";
		public static string version = "1.0";
		public static string bundleIdentifier = "com.Company.ProductName";
		public static SystemLanguage systemLanguage = SystemLanguage.ChineseSimplified;
		public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
		// Simulated seconds per frame.
		public static float frameDelta = 1f / 60f;
		// Answers a WWW request (url -> response bytes); null or a null answer = no network.
		public static Func<string, byte[]> webResponder;
		// The Resources folder; null = the first "Resources" next to a "src" folder, going up from
		// the current directory or the program's folder.
		public static string resourcesFolder;

		static string _dataFolder;

		// Application.persistentDataPath, also holding the PlayerPrefs file "prefs".
		public static string dataFolder
		{
			get {
				return _dataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
					"unity3d", companyName, productName);
			}
			set {
				_dataFolder = value;
				PlayerPrefs.Unload();
			}
		}

		// True once Quit (or Application.Quit) has run.
		public static bool hasQuit { get; private set; }

		// Adds a scene to the build: build index = order of registration (index 0 = the first scene the
		// player loads). build makes the scene's root objects; they wake (Awake/OnEnable) when it returns.
		public static void RegisterScene(string name, Action build)
		{
			Player.scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		// A prefab for Resources.Load(path), built on first load; everything it creates is an asset
		// (in no scene, never woken) that Instantiate copies.
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			Player.prefabBuilders[path] = build;
			Player.prefabs.Remove(path);
		}

		// Presses a key during the next frame (released the frame after).
		public static void PressKey(KeyCode key)
		{
			Input._queuedKeys.Add(key);
		}

		// Presses a mouse button (0 = also a touch) at a screen position during the next frame.
		public static void PressMouseButton(int button, Vector3 position)
		{
			Input._queuedButtons.Add(button);
			Input._mousePosition = position;
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !hasQuit; i++)
				Step();
		}

		public static void RunFor(float seconds)
		{
			Run((int)Math.Ceiling(seconds / frameDelta - 1e-4));
		}

		// One frame: the last frame's OnBecameVisible/Invisible, scene load, Start, FixedUpdate, Update,
		// coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines, destruction.
		public static void Step()
		{
			if (!hasQuit)
				Player.Step();
		}

		// OnApplicationPause(paused) to every live behaviour; PlayerPrefs are saved on pause, as on a phone.
		public static void Pause(bool paused)
		{
			Player.SendToLive("OnApplicationPause", paused);
			if (paused)
				PlayerPrefs.Save();
		}

		// OnApplicationQuit to every live behaviour, PlayerPrefs saved, then every object destroyed.
		public static void Quit()
		{
			if (hasQuit)
				return;
			Player._quitRequested = false;
			Player.SendToLive("OnApplicationQuit");
			PlayerPrefs.Save();
			Player.DestroyAll();
			hasQuit = true;
		}

		// For tests: destroys every object and forgets scenes, prefabs, time, input and settings
		// (dataFolder and resourcesFolder stay; PlayerPrefs are read again from dataFolder).
		public static void Reset()
		{
			Player.Reset();
			hasQuit = false;
			productName = "Game";
			companyName = "DefaultCompany";
			version = "1.0";
			bundleIdentifier = "com.Company.ProductName";
			systemLanguage = SystemLanguage.ChineseSimplified;
			internetReachability = NetworkReachability.NotReachable;
			frameDelta = 1f / 60f;
			webResponder = null;
			Application.targetFrameRate = -1;
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Unload();
		}

		// Fills the null serialized fields (public, or [SerializeField]) that the MonoBehaviours of go
		// declare: a GameObject/Transform/Component field gets a new blank child named after the field
		// (with that component, itself filled, to a depth of 2); a Sprite/Texture/other asset field a
		// blank asset; as Unity's serializer, a string becomes "", an array or List<> empty, a
		// [Serializable] class a new instance.
		public static void Placeholder(GameObject go)
		{
			Serializer.Placeholder(go);
		}
	}
}
