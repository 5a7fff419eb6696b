using System;
using System.Xml;

/// <summary>
/// The border of a level's shape: "id" is an index into DataManager.shapeBorders, -1 for none.
/// </summary>
[Serializable]
public class LevelBorderData
{
	public int id = -1;

	public LevelBorderData()
	{
	}

	public LevelBorderData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "id":
					id = int.Parse(xmlNode.InnerText);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		return "<brd><id>" + id + "</id></brd>";
	}

	public LevelBorderData Clone()
	{
		LevelBorderData result = new LevelBorderData();
		result.id = id;
		return result;
	}
}
