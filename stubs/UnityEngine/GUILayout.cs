// Stand-in for Unity's UnityEngine.GUILayout (engine stand-in, not the real engine).
// Immediate-mode calls with nothing drawn: fields hand back the text given, buttons answer through GUI.testPressedButton.

namespace UnityEngine
{
	public class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static void Space(float pixels)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Press(text);
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUI.Edit(text);
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			return GUI.Edit(text);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}
	}
}
