/*
 * A level object that also carries a decal id, read from and written back to the level XML as a
 * "dcl" element.
 */
using System;
using System.Xml;

/// <summary>
/// A decal placed on a level's shape: "id" is an index into DataManager.shapeDecals.
/// </summary>
[Serializable]
public class LevelDecalData: LevelObjectData
{
	public int id;

	public LevelDecalData()
	{
	}

	/// <summary>
	/// The base constructor gets the same nodes; this loop picks out only "id" and passes over
	/// every other child name.
	/// </summary>
	public LevelDecalData(XmlNodeList xmlNodes): base(xmlNodes)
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
		string result = "<dcl>";
		result += "<id>" + id + "</id>";
		// The inherited overload's output goes between the id and the closing tag.
		result += GetXMLString(false);
		result += "</dcl>";
		return result;
	}

	/// <summary>
	/// The inherited fields are copied one by one; pathData goes through its own Clone and is set
	/// only when the source has one.
	/// </summary>
	public LevelDecalData Clone()
	{
		LevelDecalData result = new LevelDecalData();
		result.name = _name;
		result.position = _position;
		result.unbinded = _unbinded;
		if (_pathData != null)
		{
			result.pathData = _pathData.Clone();
		}

		result.id = id;

		return result;
	}
}
