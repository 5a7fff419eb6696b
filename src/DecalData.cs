using System.Xml;

/// <summary>
/// A shape decal or border of the game settings ("shapeSettings/decals", "shapeSettings/borders").
/// </summary>
public class DecalData
{
	public string name;

	public DecalData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "name":
					name = xmlNode.InnerText;
					break;
			}
		}
	}
}
