using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

#if UNITY_EDITOR
using UnityEditor;
#endif
	
[Serializable]
public class LevelData
{
	public string name;
	public int setId;
	public LevelSettings settings;
	public LevelShapeData shape;
	public List<LevelBonusData> bonuses = new List<LevelBonusData>();
	public List<LevelStarData>[] stars = new List<LevelStarData>[2];
	public LevelBossData boss;
	
	public List<LevelObstacleData> obstacles;
	public List<LevelElectricPodData> electricPods;
	public List<LevelFlamethrowerData> flamethrowers;
	public List<LevelWindBladeData> windBlades;
	
	public bool isDisabled;
	
	public LevelData()
	{
		name = null;
		settings = new LevelSettings();
		shape = new LevelShapeData();
		
		foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
		{
			if (type != BonusType.None)
			{
				bonuses.Add(new LevelBonusData(type, 0.25f, true));
			}
		}
		
		boss = new LevelBossData();
	}
	
	public LevelData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "name":
					name = xmlNode.InnerText;
					break;
				case "disabled":
					isDisabled = true;
					break;
				case "sId":
					setId = int.Parse(xmlNode.InnerText);
					break;
				case "settings":
					settings = new LevelSettings(xmlNode.ChildNodes);
					break;
				case "shape":
					shape = new LevelShapeData(xmlNode.ChildNodes);
					break;
				case "stars":
					if (stars[0] == null)
					{
						stars[0] = new List<LevelStarData>();
					}
					
					int i = 0;
					
					foreach (XmlNode starNode in xmlNode.ChildNodes)
					{
						LevelStarData starData = new LevelStarData(starNode.ChildNodes);
						starData.name = "Star " + (++i);
						stars[0].Add(starData);
					}
					break;
				case "stars_n":
					if (stars[1] == null)
					{
						stars[1] = new List<LevelStarData>();
					}
					
					i = 0;
					
					foreach (XmlNode starNode in xmlNode.ChildNodes)
					{
						LevelStarData starData = new LevelStarData(starNode.ChildNodes);
						starData.name = "Star " + (++i);
						stars[1].Add(starData);
					}
					break;
				case "obs":
					obstacles = new List<LevelObstacleData>();
					
					int j = 0;
					
					foreach (XmlNode node in xmlNode.ChildNodes)
					{
						LevelObstacleData data = new LevelObstacleData(node.ChildNodes);
						data.name = "Obstacle " + (++j);
						data.UpdateDrawPoints();
						obstacles.Add(data);
					}
					break;
				case "epods":
					electricPods = new List<LevelElectricPodData>();
					
					int l = 0;
					
					foreach (XmlNode node in xmlNode.ChildNodes)
					{
						LevelElectricPodData data = new LevelElectricPodData(node.ChildNodes);
						data.name = "Pod " + (++l);
						electricPods.Add(data);
					}
					break;
				case "fts":
					flamethrowers = new List<LevelFlamethrowerData>();
					
					int m = 0;
					
					foreach (XmlNode node in xmlNode.ChildNodes)
					{
						LevelFlamethrowerData data = new LevelFlamethrowerData(node.ChildNodes);
						data.name = "Flamethrower " + (++m);
						flamethrowers.Add(data);
					}
					break;
				case "wnds":
					windBlades = new List<LevelWindBladeData>();
					
					int n = 0;
					
					foreach (XmlNode node in xmlNode.ChildNodes)
					{
						LevelWindBladeData data = new LevelWindBladeData(node.ChildNodes);
						data.name = "Wind Blade " + (++n);
						windBlades.Add(data);
					}
					break;
				case "boss":
					boss = new LevelBossData(xmlNode.ChildNodes);
					break;
				case "bonus":
					string[] bonusParams = xmlNode.InnerText.Split(',');
					
					for (int i0 = 0; i0 < bonusParams.Length; i0 += 2)
					{
						bonuses.Add(new LevelBonusData(
							(BonusType)int.Parse(bonusParams[i0]),
							float.Parse(bonusParams[i0 + 1], System.Globalization.CultureInfo.InvariantCulture),
							true
						));
					}
					break;
			}
		}		
	}
	
	public LevelData Clone()
	{
		LevelData result = new LevelData();
		
		result.name = string.IsNullOrEmpty(name) ? null : name + " Clone";
		result.setId = setId;
		result.settings = settings.Clone();
		result.shape = shape.Clone();
		
		if (boss != null)
		{
			result.boss = boss.Clone();
		}
		
		result.bonuses.Clear();
		
		foreach (LevelBonusData bonus in bonuses)
		{
			result.bonuses.Add(bonus.Clone());
		}
		
		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] != null)
			{
				result.stars[i] = new List<LevelStarData>();
				
				foreach (LevelStarData star in stars[i])
				{
					result.stars[i].Add(star.Clone());
				}
			}
		}
		
		if (obstacles != null)
		{
			result.obstacles = new List<LevelObstacleData>();
			foreach (LevelObstacleData obstacle in obstacles)
			{
				result.obstacles.Add(obstacle.Clone());
			}
		}
		
		if (electricPods != null)
		{
			result.electricPods = new List<LevelElectricPodData>();
			foreach (LevelElectricPodData pod in electricPods)
			{
				result.electricPods.Add(pod.Clone());
			}
		}
		
		if (flamethrowers != null)
		{
			result.flamethrowers = new List<LevelFlamethrowerData>();
			foreach (LevelFlamethrowerData flamethrower in flamethrowers)
			{
				result.flamethrowers.Add(flamethrower.Clone());
			}
		}
		
		if (windBlades != null)
		{
			result.windBlades = new List<LevelWindBladeData>();
			foreach (LevelWindBladeData windBlade in windBlades)
			{
				result.windBlades.Add(windBlade.Clone());
			}
		}
		
		return result;
	}
	
	public string GetXMLString(bool includeAll = true)
	{
		string result = "<level>";
		
		if (includeAll && name != null && name != string.Empty)
		{
			result += "<name>" + name + "</name>";
		}
		
		if (isDisabled)
		{
			result += "<disabled />";
		}
		
		result += "<sId>" + setId + "</sId>";
		result += settings.GetXMLString();
		
		int enabledBonusCount = 0;
		
		for (int i = 0; i < bonuses.Count; i++)
		{
			if (bonuses[i].enabled)
			{
				enabledBonusCount++;
			}
		}
		
		if (enabledBonusCount > 0)
		{
			int count = 0;
			result += "<bonus>";
			for (int i = 0; i < bonuses.Count; i++)
			{
				if (bonuses[i].enabled)
				{
					if (count > 0)
					{
						result += ",";
					}
					
					result += bonuses[i].GetXMLString();
					count++;
				}
			}
			result += "</bonus>";
		}
		
		if (settings.gameMode == GameMode.Boss)
		{
			result += boss.GetXMLString();
		}
		
		if (stars[0] != null && stars[0].Count > 0)
		{
			result += "<stars>";
			for (int i = 0; i < stars[0].Count; i++)
			{
				result += stars[0][i].GetXMLString();
			}
			result += "</stars>";
		}
		
		if (stars[1] != null && stars[1].Count > 0)
		{
			result += "<stars_n>";
			for (int i = 0; i < stars[1].Count; i++)
			{
				result += stars[1][i].GetXMLString();
			}
			result += "</stars_n>";
		}
		
		if (obstacles != null && obstacles.Count > 0)
		{
			result += "<obs>";
			for (int i = 0; i < obstacles.Count; i++)
			{
				result += obstacles[i].GetXMLString();
			}
			result += "</obs>";
		}
		
		if (electricPods != null && electricPods.Count > 0)
		{
			result += "<epods>";
			for (int i = 0; i < electricPods.Count; i++)
			{
				result += electricPods[i].GetXMLString();
			}
			result += "</epods>";
		}
		
		if (flamethrowers != null && flamethrowers.Count > 0)
		{
			result += "<fts>";
			for (int i = 0; i < flamethrowers.Count; i++)
			{
				result += flamethrowers[i].GetXMLString();
			}
			result += "</fts>";
		}
		
		if (windBlades != null && windBlades.Count > 0)
		{
			result += "<wnds>";
			for (int i = 0; i < windBlades.Count; i++)
			{
				result += windBlades[i].GetXMLString();
			}
			result += "</wnds>";
		}
		
		result += shape.GetXMLString();
		result += "</level>";
		
		return result;
	}
	
	public List<LevelStarData> GetStars(LevelMode levelMode)
	{
		if (levelMode == LevelMode.Normal)
		{
			return stars[0];
		}
		return stars[1] != null && stars[1].Count > 0 ? stars[1] : stars[0];
	}
	
	public static bool HasFireObstacle(LevelData levelData)
	{
		List<LevelObstacleSettings> ironEdgeSettings = levelData.shape.ironEdgeSettings;
		if (ironEdgeSettings != null)
		{
			if (ironEdgeSettings.Find(x => x.fireModeEnabled == true) != null)
			{
				return true;
			}
		}
		
		List<LevelObstacleData> obstacles = levelData.obstacles;
		if (obstacles != null)
		{
			if (obstacles.Find(x => x.settings.fireModeEnabled == true) != null)
			{
				return true;
			}
		}

		return false;
	}
}
