// Stand-in for TextMesh Pro's TMPro.TextMeshPro (text component plug-in): a text holder that draws nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		TextContainer _textContainer;

		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
		public float fontSize { get; set; } = 36f;
		public float fontSizeMax { get; set; } = 72f;
		public Material fontMaterial { get; set; }
		public float lineSpacing { get; set; }
		public float characterSpacing { get; set; }
		public TextAlignmentOptions alignment { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }

		public TextContainer textContainer
		{
			get {
				if (_textContainer == null)
					_textContainer = new TextContainer();
				return _textContainer;
			}
		}

		// No font is loaded: an estimate of half an em (a tenth of fontSize) for a character, a full em for a wide one.
		public float preferredWidth
		{
			get {
				if (string.IsNullOrEmpty(text))
					return 0f;
				float ems = 0f;
				foreach (char c in text)
					ems += c >= '\u2E80' ? 1f : 0.5f;
				return ems * fontSize * 0.1f;
			}
		}
	}
}
