using System.Xml;

/// <summary>
/// A map gift: the reward of level "level" that shows once "triggerLevel" is finished and lasts
/// "duration" seconds.
/// </summary>
public class TimedRewardData: RewardData
{
	public int level;
	public LevelMode levelMode;
	public int triggerLevel;
	public long duration;

	public TimedRewardData(string anId, int aLevel, LevelMode aLevelMode, int aTriggerLevel, long aDuration, XmlNodeList xmlNodes): base(anId, xmlNodes)
	{
		level = aLevel;
		levelMode = aLevelMode;
		triggerLevel = aTriggerLevel;
		duration = aDuration;
	}
}
