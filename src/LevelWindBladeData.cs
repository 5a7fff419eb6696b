/*
 * One wind blade of a level: size, angle, blade count and rotate type are read from child nodes on
 * top of the base fields, written as a "wnd" element and copied by Clone with its own path.
 */
using System;
using System.Xml;

/// <summary>
/// A wind blade of a level.
/// </summary>
[Serializable]
public class LevelWindBladeData: LevelObjectData
{
	public float size;
	public float angle;
	public int bladeCount;
	public MoveableRotateType rotateType;

	public LevelWindBladeData()
	{
	}

	public LevelWindBladeData(XmlNodeList xmlNodes): base(xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "s":
					size = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "a":
					angle = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "bc":
					bladeCount = int.Parse(xmlNode.InnerText);
					break;
				case "rt":
					rotateType = (MoveableRotateType)int.Parse(xmlNode.InnerText);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<wnd>";
		result += GetXMLString(false);
		// Size and blade count are always written; angle and rotate type only when they are not
		// zero or None.
		result += "<s>" + size + "</s>";
		if (angle != 0)
		{
			result += "<a>" + angle + "</a>";
		}
		result += "<bc>" + bladeCount + "</bc>";
		if (rotateType != MoveableRotateType.None)
		{
			result += "<rt>" + (int)rotateType + "</rt>";
		}
		result += "</wnd>";
		return result;
	}

	public LevelWindBladeData Clone()
	{
		LevelWindBladeData result = new LevelWindBladeData();
		result.name = _name;
		result.position = _position;
		result.unbinded = _unbinded;
		if (_pathData != null)
		{
			// The path is cloned, so the copy can be edited on its own.
			result.pathData = _pathData.Clone();
		}

		result.size = size;
		result.angle = angle;
		result.bladeCount = bladeCount;
		result.rotateType = rotateType;

		return result;
	}
}
