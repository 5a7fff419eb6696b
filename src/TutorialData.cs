using System.Xml;

/// <summary>
/// A "tutorialData" node of the level data; name is its "name" attribute, null when missing.
/// </summary>
public class TutorialData
{
	public string name;

	public TutorialData(XmlNode node)
	{
		XmlNode nameNode = node.Attributes.GetNamedItem("name");
		if (nameNode != null)
		{
			name = nameNode.Value;
		}
	}
}
