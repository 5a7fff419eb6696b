/*
 * A path as an ordered list of points at z 0 plus a start position on it; it round-trips through a
 * "path" element with "ps" and "pos" children, and Clone copies both.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// The path a level object moves along: "ps" holds the points as x,y pairs, "pos" the start
/// position on the path (0 to 1).
/// </summary>
[Serializable]
public class PathData
{
	public List<Vector3> points = new List<Vector3>();
	public float positionOnPath;

	public PathData()
	{
	}

	public PathData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "ps":
					string[] values = xmlNode.InnerText.Split(',');
					// Pairs as in an obstacle outline: "0,0,3,4" gives two points, and a trailing
					// unpaired value is dropped.
					for (int i = 0; i + 1 < values.Length; i += 2)
					{
						points.Add(new Vector3(float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[i + 1], System.Globalization.CultureInfo.InvariantCulture), 0));
					}
					break;
				case "pos":
					positionOnPath = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<path><ps>";
		for (int i = 0; i < points.Count; i++)
		{
			if (i > 0)
			{
				result += ",";
			}
			result += points[i].x + "," + points[i].y;
		}
		result += "</ps>";
		// Only a value above zero is written, so a zero or negative position reads back as 0.
		if (positionOnPath > 0)
		{
			result += "<pos>" + positionOnPath + "</pos>";
		}
		result += "</path>";
		return result;
	}

	public PathData Clone()
	{
		PathData result = new PathData();
		result.points = new List<Vector3>(points);
		result.positionOnPath = positionOnPath;
		return result;
	}
}
