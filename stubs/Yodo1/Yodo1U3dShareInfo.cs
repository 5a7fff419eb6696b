// Stand-in for the publisher SDK's Yodo1U3dShareInfo: what a share would post.

public class Yodo1U3dShareInfo
{
	public string imagePath;
	public string text;
}
