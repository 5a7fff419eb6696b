// Stand-in for Unity's UnityEngine.UI.Text (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
