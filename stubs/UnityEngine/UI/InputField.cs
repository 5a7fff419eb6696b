// Stand-in for Unity's UnityEngine.UI.InputField (engine stand-in, not the real engine).
// Takes no typing; keeps the text set on it.

namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		[SerializeField]
		private string m_Text = "";
		// A default InputField's placeholder is a Text.
		[SerializeField]
		private Text m_Placeholder;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
		}
	}
}
