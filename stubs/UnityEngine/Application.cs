// Stand-in for Unity's UnityEngine.Application: an Android player whose settings the host sets on Engine (engine stand-in, not the real engine).
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string version { get { return Engine.version; } }
		public static string bundleIdentifier { get { return Engine.bundleIdentifier; } }
		public static string productName { get { return Engine.productName; } }
		public static SystemLanguage systemLanguage { get { return Engine.systemLanguage; } }
		public static NetworkReachability internetReachability { get { return Engine.internetReachability; } }
		public static int targetFrameRate { get; set; } = -1;

		// The folder of the app's files, made on first use.
		public static string persistentDataPath
		{
			get {
				Directory.CreateDirectory(Engine.dataFolder);
				return Engine.dataFolder;
			}
		}

		// As in the editor, the folder that holds the Resources folder.
		public static string dataPath
		{
			get { return Path.GetDirectoryName(Player.resourcesRoot); }
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		// Nothing is opened.
		public static void OpenURL(string url)
		{
		}

		// Quits at the end of the frame (see Engine.Quit).
		public static void Quit()
		{
			Player._quitRequested = true;
		}
	}
}
