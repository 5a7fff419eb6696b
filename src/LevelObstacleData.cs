/*
 * Holds one obstacle of a level: read from XML child nodes, written back by GetXMLString and
 * copied by Clone, on top of the name, position and path that LevelObjectData holds. drawPoints is
 * derived and is neither read nor written in XML, so UpdateDrawPoints must run after points, angle
 * or position change.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// An obstacle of a level. points is its outline around its position ("ps", x,y pairs);
/// drawPoints is that outline turned by angle and moved to the position.
/// </summary>
[Serializable]
public class LevelObstacleData: LevelObjectData
{
	public ObstacleType type;
	public List<Vector3> points = new List<Vector3>();
	public float angle;
	public MoveableRotateType rotateType;
	public LevelObstacleSettings settings = new LevelObstacleSettings();
	public List<Vector3> drawPoints = new List<Vector3>();

	public LevelObstacleData()
	{
	}

	public LevelObstacleData(XmlNodeList xmlNodes): base(xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "t":
					type = (ObstacleType)int.Parse(xmlNode.InnerText);
					break;
				case "ps":
					// Values are read in pairs: "0,0,2,0,2,1" gives three points, and an unpaired
					// last value is dropped.
					string[] values = xmlNode.InnerText.Split(',');
					for (int i = 0; i + 1 < values.Length; i += 2)
					{
						points.Add(new Vector3(float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[i + 1], System.Globalization.CultureInfo.InvariantCulture), 0));
					}
					break;
				case "a":
					angle = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "rt":
					rotateType = (MoveableRotateType)int.Parse(xmlNode.InnerText);
					break;
				case "set":
					settings = new LevelObstacleSettings(xmlNode.ChildNodes);
					break;
			}
		}
	}

	public void UpdateDrawPoints()
	{
		// A turn around z by angle degrees.
		Quaternion rotation = Quaternion.Euler(0, 0, angle);
		// Only x and y of the position are used, so drawPoints lie at z 0.
		Vector3 offset = new Vector3(_position.x, _position.y, 0);
		drawPoints = new List<Vector3>(points.Count);
		foreach (Vector3 point in points)
		{
			drawPoints.Add(rotation * point + offset);
		}
	}

	public string GetXMLString()
	{
		string result = "<ob>";
		result += "<t>" + (int)type + "</t>";
		result += GetXMLString(false);
		result += "<ps>";
		for (int i = 0; i < points.Count; i++)
		{
			if (i > 0)
			{
				result += ",";
			}
			result += points[i].x + "," + points[i].y;
		}
		result += "</ps>";
		// A zero angle and a None rotate type are left out; a missing node leaves the field at its
		// default when read back.
		if (angle != 0)
		{
			result += "<a>" + angle + "</a>";
		}
		if (rotateType != MoveableRotateType.None)
		{
			result += "<rt>" + (int)rotateType + "</rt>";
		}
		// The set node is written only when fire mode is on.
		if (settings.fireModeEnabled)
		{
			result += settings.GetXMLString();
		}
		result += "</ob>";
		return result;
	}

	public LevelObstacleData Clone()
	{
		LevelObstacleData result = new LevelObstacleData();
		result.name = _name;
		result.position = _position;
		result.unbinded = _unbinded;
		if (_pathData != null)
		{
			result.pathData = _pathData.Clone();
		}

		result.type = type;
		// The new lists hold copies of the Vector3 values, so editing the clone's outline leaves
		// this one alone.
		result.points = new List<Vector3>(points);
		result.angle = angle;
		result.rotateType = rotateType;
		result.settings = settings.Clone();
		result.drawPoints = new List<Vector3>(drawPoints);

		return result;
	}
}
