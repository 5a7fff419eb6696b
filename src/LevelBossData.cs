using System;
using System.Xml;

/// <summary>
/// The boss of a boss level: "t" its type, "hp" its hit points (0 to 100) and "hp_n" those for
/// the ninja mode, when they differ.
/// </summary>
[Serializable]
public class LevelBossData
{
	public BossType type;
	public float[] hitPoints = new float[] { 100, 0 };

	public LevelBossData()
	{
	}

	public LevelBossData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "t":
					type = (BossType)int.Parse(xmlNode.InnerText);
					break;
				case "hp":
					hitPoints[0] = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "hp_n":
					hitPoints[1] = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public float GetBossHp(LevelMode levelMode)
	{
		if (levelMode == LevelMode.Casual)
		{
			return hitPoints[0];
		}

		return hitPoints[1] > 0 ? hitPoints[1] : hitPoints[0];
	}

	public string GetXMLString()
	{
		string result = "<boss>";
		result += "<t>" + (int)type + "</t>";
		result += "<hp>" + hitPoints[0] + "</hp>";
		if (hitPoints[1] > 0)
		{
			result += "<hp_n>" + hitPoints[1] + "</hp_n>";
		}
		result += "</boss>";
		return result;
	}

	public LevelBossData Clone()
	{
		LevelBossData result = new LevelBossData();
		result.type = type;
		result.hitPoints = (float[])hitPoints.Clone();
		return result;
	}
}
