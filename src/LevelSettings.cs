using UnityEngine;
using System;
using System.Xml;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class LevelSettings
{
	public GameMode gameMode;
	public float[] targetPercents = new float[2];
	public int targetSlashCount;
	public float ironObstacleSpeed = -1;
	public float ironObstacleRotationSpeed = -1;
	public float flatIronObstacleSpeed = -1;
	public float flatIronObstacleRotationSpeed = -1;
	public float woodObstacleSpeed = -1;
	public float woodObstacleRotationSpeed = -1;
	public int? levelStartEnergy;
	public int[] levelCompleteEnergies;
	public float? scoreDifficultyModifier;
	public int? threeStarScore;
	public int? minScoreStar;
	public bool cloudEnabled;

	public LevelSettings()
	{
	}

	public LevelSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch(xmlNode.Name)
			{
				case "m":
					switch (xmlNode.InnerText)
					{
						case "0":
							gameMode = GameMode.Standard;
							break;
						case "1":
							gameMode = GameMode.Boss;
							break;
					}
					break;
				case "p":
					if (gameMode == GameMode.Standard)
					{
						targetPercents[0] = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					}
					break;
				case "p_n":
					if (gameMode == GameMode.Standard)
					{
						targetPercents[1] = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					}
					break;
				case "sc_n":
					targetSlashCount = int.Parse(xmlNode.InnerText);
					break;
				case "os_i":
					ironObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "ors_i":
					ironObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "os_f":
					flatIronObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "ors_f":
					flatIronObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "os_w":
					woodObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "ors_w":
					woodObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "lse":
					levelStartEnergy = int.Parse(xmlNode.InnerText);
					break;
				case "lce":
					levelCompleteEnergies = Ixtefen.Utils.ConvertToIntArray(xmlNode.InnerText);
					break;
				case "s_dm":
					scoreDifficultyModifier = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "s_ts":
					threeStarScore = int.Parse(xmlNode.InnerText);
					break;
				case "s_ms":
					minScoreStar = int.Parse(xmlNode.InnerText);
					break;
				case "cld":
					cloudEnabled = xmlNode.InnerText == "1";
					break;
			}
		}
	}
	
	
	public string GetXMLString()
	{
		string result = "<settings>";
		
		result += "<m>" + (int)gameMode + "</m>";
		result += "<p>" + targetPercents[0] + "</p>";
		
		if (targetPercents[1] > 0)
		{
			result += "<p_n>" + targetPercents[1] + "</p_n>";
		}
		
		if (targetSlashCount > 0)
		{
			result += "<sc_n>" + targetSlashCount + "</sc_n>";
		}
		
		if (ironObstacleSpeed > 0)
		{
			result += "<os_i>" + ironObstacleSpeed + "</os_i>";
		}
		
		if (ironObstacleRotationSpeed > 0)
		{
			result += "<ors_i>" + ironObstacleRotationSpeed + "</ors_i>";
		}
		
		if (flatIronObstacleSpeed > 0)
		{
			result += "<os_f>" + flatIronObstacleSpeed + "</os_f>";
		}
		
		if (flatIronObstacleRotationSpeed > 0)
		{
			result += "<ors_f>" + flatIronObstacleRotationSpeed + "</ors_f>";
		}
		
		if (woodObstacleSpeed > 0)
		{
			result += "<os_w>" + woodObstacleSpeed + "</os_w>";
		}
		
		if (woodObstacleRotationSpeed > 0)
		{
			result += "<ors_w>" + woodObstacleRotationSpeed + "</ors_w>";
		}
		
		if (levelStartEnergy.HasValue)
		{
			result += "<lse>" + levelStartEnergy + "</lse>";
		}
		
		if (levelCompleteEnergies != null)
		{
			result += "<lce>" + Ixtefen.Utils.ConvertToString(levelCompleteEnergies) + "</lce>";
		}
		
		if (scoreDifficultyModifier.HasValue)
		{
			result += "<s_dm>" + scoreDifficultyModifier + "</s_dm>";
		}
		
		if (threeStarScore.HasValue)
		{
			result += "<s_ts>" + threeStarScore + "</s_ts>";
		}
		
		if (minScoreStar.HasValue)
		{
			result += "<s_ms>" + minScoreStar + "</s_ms>";
		}
		
		if (cloudEnabled)
		{
			result += "<cld>1</cld>";
		}
		
		result += "</settings>";
		
		return result;
	}
	
	public float GetTargetPercent(LevelMode levelMode)
	{
		if (levelMode == LevelMode.Normal)
		{
			return targetPercents[0];
		}
		
		return targetPercents[1] > 0 ? targetPercents[1] : targetPercents[0];
	}

	public LevelSettings Clone()
	{
		return new LevelSettings()
		{
			gameMode = gameMode,
			targetPercents = (float[])targetPercents.Clone(),
			targetSlashCount = targetSlashCount,
			ironObstacleSpeed = ironObstacleSpeed,
			ironObstacleRotationSpeed = ironObstacleRotationSpeed,
			flatIronObstacleSpeed = flatIronObstacleSpeed,
			flatIronObstacleRotationSpeed = flatIronObstacleRotationSpeed,
			woodObstacleSpeed = woodObstacleSpeed,
			woodObstacleRotationSpeed = woodObstacleRotationSpeed,
			levelStartEnergy = levelStartEnergy,
			levelCompleteEnergies = levelCompleteEnergies != null ? (int[])levelCompleteEnergies.Clone() : null,
			scoreDifficultyModifier = scoreDifficultyModifier,
			threeStarScore = threeStarScore,
			minScoreStar = minScoreStar,
			cloudEnabled = cloudEnabled
		};
	}
}
