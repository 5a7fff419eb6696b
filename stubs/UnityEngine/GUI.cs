// Stand-in for Unity's UnityEngine.GUI (engine stand-in, not the real engine).
// Nothing is drawn (GUI.color and GUI.matrix are kept). A button answers true only when a host or a test has pressed it by its text.

namespace UnityEngine
{
	public class GUI
	{
		private static GUISkin _skin;
		private static string _nextControlName;
		private static string _focusedControl = "";

		// Test/host hook: the text of the button to press; the next Button call showing that text
		// returns true once and clears it.
		public static string testPressedButton;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Color color { get; set; } = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (_skin == null)
					_skin = new GUISkin();
				return _skin;
			}
			set { _skin = value; }
		}

		public static void SetNextControlName(string name)
		{
			_nextControlName = name;
		}

		public static string GetNameOfFocusedControl()
		{
			return _focusedControl;
		}

		public static void FocusControl(string name)
		{
			_focusedControl = name ?? "";
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		internal static bool Press(string text)
		{
			_nextControlName = null;
			if (testPressedButton != null && testPressedButton == text)
			{
				testPressedButton = null;
				return true;
			}
			return false;
		}

		internal static string Edit(string text)
		{
			_nextControlName = null;
			return text;
		}
	}
}
