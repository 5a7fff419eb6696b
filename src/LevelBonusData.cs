using System;

/// <summary>
/// One bonus of a level; written into the level's "bonus" list as "type,rate".
/// </summary>
[Serializable]
public class LevelBonusData
{
	public BonusType type;
	public float rate;
	public bool enabled;

	public LevelBonusData(BonusType aType, float aRate, bool anEnabled)
	{
		type = aType;
		rate = aRate;
		enabled = anEnabled;
	}

	public string GetXMLString()
	{
		return (int)type + "," + rate;
	}

	public LevelBonusData Clone()
	{
		return new LevelBonusData(type, rate, enabled);
	}
}
