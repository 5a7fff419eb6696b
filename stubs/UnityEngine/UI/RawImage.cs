// Stand-in for Unity's UnityEngine.UI.RawImage (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		[SerializeField]
		private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}
	}
}
