// The tests' harness: a fresh start of the program for each test (engine, game statics, a temp
// persistentDataPath and a temp Resources folder holding the repo's Resources/ and the tests' own plain
// data), the tests' pass-through codec, and helpers to run frames, find popups and press buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine and the game's singletons are static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameHarness : IDisposable
{
	public readonly string dataFolder;
	public readonly string resourcesFolder;
	// What the game logged (Debug.Log*, exceptions) since the harness started.
	public readonly StringWriter log = new StringWriter();
	readonly TextWriter _out = Console.Out;
	readonly TextWriter _error = Console.Error;

	// withCodec false: started as users start it, the hidden data stays hidden.
	public GameHarness(bool withCodec = true)
	{
		Engine.Reset();
		ResetStatics();
		string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		dataFolder = Path.Combine(root, "data");
		resourcesFolder = Path.Combine(root, "Resources");
		Directory.CreateDirectory(dataFolder);
		string repo = RepoFolder();
		CopyFolder(Path.Combine(repo, "Resources"), resourcesFolder);
		foreach (string file in Directory.GetFiles(Path.Combine(repo, "tests", "Data"), "*.xml"))
			File.Copy(file, Path.Combine(resourcesFolder, "Data", Path.GetFileName(file)), true);
		Engine.dataFolder = dataFolder;
		Engine.resourcesFolder = resourcesFolder;
		Crypto.codec = withCodec ? (Func<byte[], byte[]>)(b => b) : null;
		Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PayFail;
		Yodo1SDK.testVideoAdFinishes = false;
		Yodo1SDK.testCDKeyAnswer = null;
		GUI.testPressedButton = null;
		GUI.testTypedText = null;
		Console.SetOut(log);
		Console.SetError(log);
		Register();
	}

	// The program's scenes, and the stage background that the tests' data's set names (art).
	static void Register()
	{
		Scenes.Register();
		Engine.RegisterPrefab("Bg/Game_Bg_1", () => new GameObject("Game_Bg_1"));
	}

	public void Dispose()
	{
		Engine.Reset();
		Console.SetOut(_out);
		Console.SetError(_error);
		Crypto.codec = null;
		try {
			Directory.Delete(Path.GetDirectoryName(dataFolder), true);
		} catch (IOException) {
		}
	}

	// Loads the boot scene (build index 0), as the player does at launch.
	public void Start()
	{
		SceneManager.LoadScene(0);
	}

	// Quits the program and launches it again on the same data folder (PlayerPrefs and files kept),
	// with the same codec; the game's statics start afresh. whileStopped runs between the two.
	public void Restart(Action whileStopped = null)
	{
		Func<byte[], byte[]> codec = Crypto.codec;
		Engine.Quit();
		if (whileStopped != null)
			whileStopped();
		Engine.Reset();
		ResetStatics();
		Crypto.codec = codec;
		Register();
		Start();
	}

	// Runs frames until condition holds (checked after each frame); false when maxFrames ran out.
	public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++) {
			Engine.Step();
			if (condition())
				return true;
		}
		return false;
	}

	public static string activeScene {
		get { return SceneManager.GetActiveScene().name; }
	}

	// The live popup made by PopupController.CreatePopup(name), or null.
	public static Popup FindPopup(string name)
	{
		// A popup kept after handing over to the next one is out of sight (window scaled to zero).
		return UnityEngine.Object.FindObjectsOfType<Popup>().FirstOrDefault(p => p.gameObject.name == "Popup - " + name
			&& p.window.localScale != Vector3.zero);
	}

	// Taps the active button named buttonName under root (a popup, its content, a menu).
	public static void Press(Component root, string buttonName)
	{
		Button button = root.GetComponentsInChildren<Button>().FirstOrDefault(b => b.buttonName == buttonName);
		if (button == null)
			throw new InvalidOperationException("No active button " + buttonName + " under " + root.name);
		button.Press();
	}

	// A fresh process for each test: the static fields of the game and the non-engine stand-ins go back
	// to the values their static initializers gave them (taken once, before any game code ran; the
	// engine is reset by Engine.Reset).
	static readonly List<KeyValuePair<FieldInfo, object>> _statics = TakeStatics();

	static List<KeyValuePair<FieldInfo, object>> TakeStatics()
	{
		List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Assembly assembly in new[] { typeof(DataManager).Assembly, typeof(Yodo1SDK).Assembly })
			foreach (Type t in assembly.GetTypes()) {
				if (t.ContainsGenericParameters || (t.Namespace ?? "").StartsWith("UnityEngine"))
					continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral)
						statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			}
		return statics;
	}

	static void ResetStatics()
	{
		foreach (KeyValuePair<FieldInfo, object> s in _statics) {
			if (!s.Key.IsInitOnly)
				s.Key.SetValue(null, Copy(s.Value));
			else if (s.Value is IList && !(s.Value is Array)) {
				IList list = (IList)s.Key.GetValue(null);
				list.Clear();
				foreach (object o in (IList)s.Value)
					list.Add(o);
			} else if (s.Value is IDictionary) {
				IDictionary dict = (IDictionary)s.Key.GetValue(null);
				dict.Clear();
				foreach (DictionaryEntry e in (IDictionary)s.Value)
					dict.Add(e.Key, e.Value);
			}
		}
	}

	// A collection is copied (its items are shared), so the initial contents stay as they were.
	static object Copy(object value)
	{
		if (value is Array)
			return ((Array)value).Clone();
		if (value is IDictionary) {
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry e in (IDictionary)value)
				copy.Add(e.Key, e.Value);
			return copy;
		}
		if (value is IList) {
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object o in (IList)value)
				copy.Add(o);
			return copy;
		}
		return value;
	}

	static string RepoFolder()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "tests", "Data")) && Directory.Exists(Path.Combine(d.FullName, "Resources")))
				return d.FullName;
		throw new DirectoryNotFoundException("repository root (tests/Data and Resources) not found");
	}

	static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		foreach (string dir in Directory.GetDirectories(from))
			CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
	}
}
