// Stand-in for Unity's UnityEngine.UI.Graphic (engine stand-in, not the real engine). Draws nothing.

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
