// Stand-in for Unity's UnityEngine.GUI (engine stand-in, not the real engine).
// Nothing is drawn (GUI.color and GUI.matrix are kept). A button answers true only when a host or a test has pressed it by its text;
// a field shows only what a host or a test has typed into it.

namespace UnityEngine
{
	public class GUI
	{
		private static GUISkin _skin;
		private static string _focusedControl = "";

		// Test/host hook: the text of the button to press; the next Button call showing that text
		// returns true once and clears it.
		public static string testPressedButton;
		// Test/host hook: text typed into the next text field or area drawn (added to its text), once.
		public static string testTypedText;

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
			if (testPressedButton != null && testPressedButton == text)
			{
				testPressedButton = null;
				return true;
			}
			return false;
		}

		internal static string Edit(string text)
		{
			if (testTypedText != null)
			{
				text += testTypedText;
				testTypedText = null;
			}
			return text;
		}
	}
}
