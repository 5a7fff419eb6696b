using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class LevelShapeData
{
	public MeshCreatorSettings meshSettings;
	public MeshCreatorSettings meshSettingsRaw;
	public int presetId = -1;
	public int presetIdRaw = -1;
	public List<LevelShapePointData> points = new List<LevelShapePointData>();
	public List<LevelObstacleSettings> ironEdgeSettings = new List<LevelObstacleSettings>();
	public List<LevelDecalData> decals;
	public LevelBorderData border;
	
	public LevelShapeData()
	{
		meshSettingsRaw = new MeshCreatorSettings();
	}

	public LevelShapeData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch(xmlNode.Name)
			{
				case "pId":
					presetIdRaw = int.Parse(xmlNode.InnerText);
					break;
				case "mesh":
					meshSettingsRaw = new MeshCreatorSettings(xmlNode.ChildNodes);
					break;
				case "ps":
					string pointsText = xmlNode.InnerText;
					if (!string.IsNullOrEmpty(pointsText))
					{
						string[] pointsStrings = pointsText.Split(',');
						for (int i1 = 0; i1 < pointsStrings.Length; i1 += 3)
						{
							Vector2 point = new Vector2(
								float.Parse(pointsStrings[i1], System.Globalization.CultureInfo.InvariantCulture),
								float.Parse(pointsStrings[i1 + 1], System.Globalization.CultureInfo.InvariantCulture)
							);
							iSlash.ShapePointType type = int.Parse(pointsStrings[i1 + 2]) == 0 ? iSlash.ShapePointType.Normal : iSlash.ShapePointType.Curve;
							points.Add(new LevelShapePointData(point, type));
						}
					}
					break;
				case "ie":
					foreach (XmlNode obstacleDataNode in xmlNode.ChildNodes)
					{
						ironEdgeSettings.Add(new LevelObstacleSettings(obstacleDataNode.ChildNodes));
					}
					break;
				case "dcls":
					decals = new List<LevelDecalData>();
					int j = 0;
					foreach (XmlNode decalDataNode in xmlNode.ChildNodes)
					{
						LevelDecalData decalData = new LevelDecalData(decalDataNode.ChildNodes);
						decalData.name = "Decal " + (++j);
						decals.Add(decalData);
					}
					break;
				case "brd":
					border = new LevelBorderData(xmlNode.ChildNodes);
					break;
			}
		}
		
		if (meshSettingsRaw == null)
		{
			meshSettingsRaw = new MeshCreatorSettings();
		}
	}
	
	public string GetXMLString()
	{
		string result = "<shape>";
		
		if (presetIdRaw != -1)
		{
			result += "<pId>" + presetIdRaw + "</pId>";
		}
		
		if (meshSettingsRaw != null)
		{
			string meshSettingsString = meshSettingsRaw.GetXMLString();
			if (!string.IsNullOrEmpty(meshSettingsString))
			{
				result += meshSettingsString;
			}
		}
		
		if (points.Count > 0)
		{
			result += "<ps>";
			
			for (int i = 0; i < points.Count; i++)
			{
				if (i > 0)
				{
					result += ",";
				}
				
				result += points[i].GetXMLString();
			}
			
			result += "</ps>";
		}
		
		if (ironEdgeSettings != null && ironEdgeSettings.Count > 0)
		{
			result += "<ie>";
			for (int i = 0; i < ironEdgeSettings.Count; i++)
			{
				result += ironEdgeSettings[i].GetXMLString();
			}
			result += "</ie>";
		}
		
		if (decals != null && decals.Count > 0)
		{
			result += "<dcls>";
			foreach (LevelDecalData decal in decals)
			{
				result += decal.GetXMLString();
			}
			result += "</dcls>";
		}
		
		if (border != null && border.id != -1)
		{
			result += border.GetXMLString();
		}
		
		result += "</shape>";
		
		return result;
	}

	public LevelShapeData Clone()
	{
		LevelShapeData result = new LevelShapeData();
		
		result.presetIdRaw = presetIdRaw;
		result.meshSettingsRaw = meshSettingsRaw.Clone();
		
		int pointCount = points.Count;
		
		if (pointCount > 0)
		{
			result.points = new List<LevelShapePointData>(pointCount);
			for (int i = 0; i < pointCount; i++)
			{
				result.points.Add(points[i].Clone());
			}
		}
		
		if (ironEdgeSettings != null)
		{
			int edgeCount = ironEdgeSettings.Count;
			
			if (edgeCount > 0)
			{
				result.ironEdgeSettings = new List<LevelObstacleSettings>(edgeCount);
				for (int i = 0; i < edgeCount; i++)
				{
					result.ironEdgeSettings.Add(ironEdgeSettings[i].Clone());
				}
			}
		}
		
		if (decals != null)
		{
			int decalCount = decals.Count;
			
			if (decalCount > 0)
			{
				result.decals = new List<LevelDecalData>();
				for (int i = 0; i < decalCount; i++)
				{
					result.decals.Add(decals[i].Clone());
				}
			}
		}
		
		if (border != null)
		{
			result.border = border.Clone();
		}
		
		return result;
	}
}
