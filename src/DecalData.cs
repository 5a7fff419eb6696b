using System.Xml;

/// <summary>
/// A shape decal or border of the game settings ("shapeSettings/decals", "shapeSettings/borders").
/// </summary>
public class DecalData
{
	public DecalData(XmlNodeList xmlNodes)
	{
	}
}
