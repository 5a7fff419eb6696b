/*
 * Counts what happens during one play of a level and logs it as analytics events. Update adds
 * elapsed time, and the event methods add to the counters and to the per-name tallies.
 * SendStatistics then logs five scalar counters, plus one event for each collided object name,
 * each sliced object name and each used booster, all under a prefix built from the level set, mode
 * and level number.
 */
using System.Collections.Generic;

/// <summary>
/// Statistics of one play of a level, sent to the analytics at its end.
/// </summary>
public class LevelStats
{
	public int slashCount;
	public int maxCombo;
	public int remaingSlashCount;
	public int gameOverCount;
	public int levelFailByCollideCount;
	public int saveMeAppearCountBeforeLevelFailOrComplete;
	public int totalLevelCoinRewards;
	public float levelTime;
	public float shapePercentage;
	public BonusType activeBonusWhenLevelComplete;
	public BoosterType activeBoosterWhenLevelComplete;

	private string _levelSetName;
	private LevelMode _levelMode;
	private int _level;
	private Dictionary<string, int> _collisions = new Dictionary<string, int>();
	private Dictionary<string, int> _slicedObjects = new Dictionary<string, int>();
	private Dictionary<BoosterType, int> _usedBoosters = new Dictionary<BoosterType, int>();

	public LevelStats(string levelSetName, LevelMode levelMode, int level)
	{
		_levelSetName = levelSetName;
		_levelMode = levelMode;
		_level = level;
	}

	/// <summary>
	/// Gives the same value as levelTime; no separate time is stored at completion.
	/// </summary>
	public float levelCompleteTime
	{
		get { return levelTime; }
	}

	/// <summary>
	/// Sums whatever deltas the caller passes, so the caller decides whether scaled or unscaled
	/// time is counted.
	/// </summary>
	public void Update(float deltaTime)
	{
		levelTime += deltaTime;
	}

	public void CollidedWithObject(string objectName)
	{
		Add(_collisions, objectName, 1);
	}

	public void ObjectSliced(string objectName, int count = 1)
	{
		Add(_slicedObjects, objectName, count);
	}

	/// <summary>
	/// Each call counts one slash and adds slicedPercentage to the running shapePercentage total.
	/// </summary>
	public void ShapeSliced(int slices, float slicedPercentage, float shapePercent)
	{
		slashCount++;
		shapePercentage += slicedPercentage;
	}

	public void BoosterUsed(BoosterType type)
	{
		int count;
		// TryGetValue leaves count at 0 for a new type, so the first use stores 1.
		_usedBoosters.TryGetValue(type, out count);
		_usedBoosters[type] = count + 1;
	}

	public void SaveMePopupOpened()
	{
		saveMeAppearCountBeforeLevelFailOrComplete++;
	}

	public void SendStatistics()
	{
		// For example, set "A", mode Ninja and level 7 give "Gameplay:Stats:A:Ninja:Level0007:",
		// since d4 pads the level to four digits.
		string prefix = string.Format("Gameplay:Stats:{0}:{1}:Level{2:d4}:", _levelSetName, _levelMode, _level);
		AnalyticsManager.LogEvent(prefix + "Time", levelTime);
		AnalyticsManager.LogEvent(prefix + "Slashes", slashCount);
		AnalyticsManager.LogEvent(prefix + "MaxCombo", maxCombo);
		AnalyticsManager.LogEvent(prefix + "GameOvers", gameOverCount);
		AnalyticsManager.LogEvent(prefix + "SaveMeOpened", saveMeAppearCountBeforeLevelFailOrComplete);
		foreach (KeyValuePair<string, int> pair in _collisions)
		{
			AnalyticsManager.LogEvent(prefix + "Collided:" + pair.Key, pair.Value);
		}
		foreach (KeyValuePair<string, int> pair in _slicedObjects)
		{
			AnalyticsManager.LogEvent(prefix + "Sliced:" + pair.Key, pair.Value);
		}
		foreach (KeyValuePair<BoosterType, int> pair in _usedBoosters)
		{
			AnalyticsManager.LogEvent(prefix + "BoosterUsed:" + pair.Key, pair.Value);
		}
	}

	/// <summary>
	/// Counting starts from 0 for a new key, so the first call stores count itself.
	/// </summary>
	private static void Add(Dictionary<string, int> counts, string key, int count)
	{
		int current;
		counts.TryGetValue(key, out current);
		counts[key] = current + count;
	}
}
