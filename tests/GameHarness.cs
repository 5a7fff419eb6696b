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
using Xunit;
using Object = UnityEngine.Object;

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
		return Object.FindObjectsOfType<Popup>().FirstOrDefault(p => p.gameObject.name == "Popup - " + name
			&& p.window.localScale != Vector3.zero);
	}

	// Runs frames until the popup is up, then while it comes in: its buttons work.
	public Popup WaitForPopup(string name)
	{
		Assert.True(RunUntil(() => FindPopup(name) != null, 600), name + "\n" + log);
		RunUntil(() => false, 60);
		return FindPopup(name);
	}

	// Taps the active button named buttonName under root (a popup, its content, a menu).
	public static void Press(Component root, string buttonName)
	{
		Button button = root.GetComponentsInChildren<Button>().FirstOrDefault(b => b.buttonName == buttonName);
		if (button == null)
			throw new InvalidOperationException("No active button " + buttonName + " under " + root.name);
		button.Press();
	}

	// The main menu, reached as on a second launch (the opening comic seen).
	public CNMainMenu StartAtMenu()
	{
		PlayerPrefs.SetInt("comic_did_show", 1);
		Start();
		Assert.True(RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), log.ToString());
		RunUntil(() => false, 30);
		return Object.FindObjectOfType<CNMainMenu>();
	}

	// Casual levels 1 to lastLevel won with stars, as the game saves the progress.
	public static void FinishLevels(int lastLevel, int stars = 3)
	{
		for (int level = 1; level <= lastLevel; level++)
			DataManager.Instance.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, level, 60000, stars, 0);
	}

	// The boosters that unlock up to level, collected as on their "Booster Unlock" popups.
	public static void MeetBoosters(int level)
	{
		foreach (BoosterType booster in GameBoard.boosterDisplayOrder)
			if (DataManager.Instance.GetBoosterUnlockLevel(booster) <= level)
				DataManager.Instance.BoosterUnlocked(booster);
	}

	// The main menu's "Play": the map.
	public MapMenu OpenMap()
	{
		Press(Object.FindObjectOfType<CNMainMenu>(), "Play");
		Assert.True(RunUntil(() => Object.FindObjectOfType<MapMenu>() != null, 60), log.ToString());
		RunUntil(() => false, 120);
		return Object.FindObjectOfType<MapMenu>();
	}

	// The map's point for level, tapped: its "Level Start" popup (the one already up, if any).
	public Popup OpenLevelStart(int level)
	{
		if (FindPopup("Level Start") == null)
			Object.FindObjectOfType<Map>().points[level - 1].Press();
		return WaitForPopup("Level Start");
	}

	// Levels before level won and the boosters met so far collected, then setup; the map and the
	// level's "Level Start".
	public Popup GoToLevelStart(int level, Action setup = null)
	{
		StartAtMenu();
		FinishLevels(level - 1, 1);
		MeetBoosters(level);
		if (setup != null)
			setup();
		OpenMap();
		return OpenLevelStart(level);
	}

	// The game's own way in: map point, "Level Start" "PlayCostEnergy", the Loader, the Game scene.
	public GameController EnterLevel(int level, Action setup = null)
	{
		GoToLevelStart(level, setup);
		return PlayFromLevelStart(level);
	}

	public GameController PlayFromLevelStart(int level)
	{
		Press(FindPopup("Level Start"), "PlayCostEnergy");
		Assert.True(RunUntil(() => activeScene == "Game", 600), log.ToString());
		return WaitUntilPlaying(level);
	}

	// Until the Game scene's level is playable.
	public GameController WaitUntilPlaying(int level)
	{
		GameController controller = null;
		Assert.True(RunUntil(() => (controller = Object.FindObjectOfType<GameController>()) != null && controller.status == GameStatus.Playing, 600), log.ToString());
		Assert.Equal(level, controller.level);
		return controller;
	}

	// The test's own level data: xml added to the level's element in this harness's copy of tests/Data.
	public void AddToLevel(int level, string xml)
	{
		string path = Path.Combine(resourcesFolder, "Data", "LevelData.xml");
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.Load(path);
		System.Xml.XmlDocumentFragment fragment = doc.CreateDocumentFragment();
		fragment.InnerXml = xml;
		doc.GetElementsByTagName("level")[level - 1].AppendChild(fragment);
		doc.Save(path);
	}

	// A finger swipe between two points of the shape's plane, in steps framesPerStep frames apart, as
	// the perspective camera that GameController projects touches with sees them.
	public void Swipe(Vector2 from, Vector2 to, int steps = 4, int framesPerStep = 1)
	{
		EasyTouch.FingerDown(ToScreen(from));
		RunUntil(() => false, framesPerStep);
		for (int i = 1; i <= steps; i++) {
			EasyTouch.FingerMove(ToScreen(Vector2.Lerp(from, to, (float)i / steps)));
			RunUntil(() => false, framesPerStep);
		}
		EasyTouch.FingerUp(ToScreen(to));
		RunUntil(() => false, 1);
	}

	// GameController takes the touch's point on the plane distanceFromCamera in front of the camera as
	// the shape's point.
	static Vector2 ToScreen(Vector2 shapePoint)
	{
		Camera camera = GameController.cameraPerspective;
		float z = camera.transform.position.z + Object.FindObjectOfType<BoundaryShape>().distanceFromCamera;
		return camera.WorldToScreenPoint(new Vector3(shapePoint.x, shapePoint.y, z));
	}

	// The main menu's "Settings", once the popup has come in and its buttons work.
	public Popup OpenSettings()
	{
		Press(Object.FindObjectOfType<CNMainMenu>(), "Settings");
		return WaitForPopup("SettingsAndroid");
	}

	// The popup's "Close", until it is gone.
	public void Close(Popup popup)
	{
		string name = popup.name;
		Press(popup, "Close");
		Assert.True(RunUntil(() => !popup, 120), name + " stays");
		RunUntil(() => false, 60);
	}

	// The current player's save file, and what it holds as written (the tests' codec passes it through).
	public string saveFile {
		get { return Path.Combine(dataFolder, UserDataIO.savePrefix + DataManager.Instance.userData.playerId); }
	}

	public string SavedUserData()
	{
		return File.ReadAllText(saveFile);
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

	// The files under from copied to the same places under to (replacing those there).
	public static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
		foreach (string dir in Directory.GetDirectories(from))
			CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
	}
}
