/*
 * Fire mode settings of one obstacle, read from a "set" node's children, written back in the same
 * form, and copied by Clone into an independent object.
 */
using System;
using System.Xml;

/// <summary>
/// Fire mode of an obstacle or an iron edge, written as a "set" node.
/// </summary>
[Serializable]
public class LevelObstacleSettings
{
	public bool fireModeEnabled;
	public float fireModeInterval;
	public float fireModeDelay;
	public bool fireModeOn;

	public LevelObstacleSettings()
	{
	}

	public LevelObstacleSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "fm":
					// Only the exact text "1" counts as true; "true" or "0" give false.
					fireModeEnabled = xmlNode.InnerText == "1";
					break;
				case "fi":
					fireModeInterval = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "fd":
					fireModeDelay = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "fon":
					fireModeOn = xmlNode.InnerText == "1";
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<set>";
		// When fire mode is off, an empty set element is written.
		if (fireModeEnabled)
		{
			result += "<fm>1</fm>";
			result += "<fi>" + fireModeInterval + "</fi>";
			// A zero delay and an off start are left out, since a missing node leaves the same
			// values on reading.
			if (fireModeDelay > 0)
			{
				result += "<fd>" + fireModeDelay + "</fd>";
			}
			if (fireModeOn)
			{
				result += "<fon>1</fon>";
			}
		}
		result += "</set>";
		return result;
	}

	public LevelObstacleSettings Clone()
	{
		LevelObstacleSettings result = new LevelObstacleSettings();
		result.fireModeEnabled = fireModeEnabled;
		result.fireModeInterval = fireModeInterval;
		result.fireModeDelay = fireModeDelay;
		result.fireModeOn = fireModeOn;
		return result;
	}
}
