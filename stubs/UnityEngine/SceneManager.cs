// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and Scene: scenes are built by the host (Engine.RegisterScene) (engine stand-in, not the real engine).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int _handle;
		internal string _name;

		internal Scene(int handle, string name)
		{
			_handle = handle;
			_name = name;
		}

		public string name { get { return _name; } }

		public GameObject[] GetRootGameObjects()
		{
			int handle = _handle;
			return Player.gameObjects.FindAll(go => !go._dead && !go._isAsset && go.transform.parent == null && go._scene._handle == handle).ToArray();
		}

		public override int GetHashCode()
		{
			return _handle;
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other)._handle == _handle;
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs._handle == rhs._handle;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs._handle != rhs._handle;
		}
	}

	public class SceneManager
	{
		internal static readonly Scene dontDestroyScene = new Scene(-1, "DontDestroyOnLoad");
		static int _lastHandle = 1;
		internal static Scene _active = new Scene(1, "");

		public static Scene GetActiveScene()
		{
			return _active;
		}

		public static void LoadScene(string sceneName)
		{
			Player.RequestLoad(Player.SceneIndex(sceneName), sceneName, false);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			Player.RequestLoad(sceneBuildIndex, sceneBuildIndex.ToString(), false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Player.RequestLoad(Player.SceneIndex(sceneName), sceneName, true);
		}

		internal static Scene NewScene(string name)
		{
			_active = new Scene(++_lastHandle, name);
			return _active;
		}

		internal static void Reset()
		{
			_active = new Scene(++_lastHandle, "");
		}
	}
}
