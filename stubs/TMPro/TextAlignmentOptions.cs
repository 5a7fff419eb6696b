// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions (text component plug-in).
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Center
	}
}
