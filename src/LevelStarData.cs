/*
 * One star of a level: its type and angle fields are parsed from child nodes by name on top of the
 * base LevelObjectData fields, written back as a "star" element, and copied field by field in
 * Clone, with the path cloned as well.
 */
using System;
using System.Xml;

/// <summary>
/// A star of a level.
/// </summary>
[Serializable]
public class LevelStarData: LevelObjectData
{
	public StarType type;
	public StarAngleType angleType;
	public float angle;
	public float angleStart;

	public LevelStarData()
	{
	}

	public LevelStarData(XmlNodeList xmlNodes): base(xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "t":
					type = (StarType)int.Parse(xmlNode.InnerText);
					break;
				case "at":
					angleType = (StarAngleType)int.Parse(xmlNode.InnerText);
					break;
				case "a":
					angle = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "as":
					angleStart = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<star>";
		result += "<t>" + (int)type + "</t>";
		result += GetXMLString(false);
		// Only values off their usual setting are written; a missing node leaves the field at its
		// default when read back.
		if (angleType != StarAngleType.Fixed)
		{
			result += "<at>" + (int)angleType + "</at>";
		}
		if (angle != 0)
		{
			result += "<a>" + angle + "</a>";
		}
		if (angleStart != 0)
		{
			result += "<as>" + angleStart + "</as>";
		}
		result += "</star>";
		return result;
	}

	public LevelStarData Clone()
	{
		LevelStarData result = new LevelStarData();
		result.name = _name;
		result.position = _position;
		result.unbinded = _unbinded;
		if (_pathData != null)
		{
			// The path is cloned, so edits to the copy's path do not reach this star.
			result.pathData = _pathData.Clone();
		}

		result.type = type;
		result.angleType = angleType;
		result.angle = angle;
		result.angleStart = angleStart;

		return result;
	}
}
