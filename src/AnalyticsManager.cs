/// <summary>
/// The game's own analytics facade. Its service is not part of this build, so every call is
/// accepted and nothing is sent; the publisher's events go through Yodo1SDK.CustomEvent at the
/// call sites.
/// </summary>
public static class AnalyticsManager
{
	public enum ResourceCurrency
	{
		HardCoin,
		SoftCoin,
		Energy,
		SaveMe,
		Hard = HardCoin,
		Soft = SoftCoin
	}

	public enum ResourceItemType
	{
		Gift,
		Reward,
		RoadblockUnlock,
		BossBooster,
		SoftCoin
	}

	public static void Init()
	{
	}

	public static void LogEvent(string eventName)
	{
	}

	public static void LogEvent(string eventName, float value)
	{
	}

	public static void LogError(string errorName)
	{
	}

	public static void StartLevel(string levelSetName, LevelMode levelMode, int level)
	{
	}

	public static void LevelCompleted(string levelSetName, LevelMode levelMode, int level, int score)
	{
	}

	public static void LevelFailed(string levelSetName, LevelMode levelMode, int level)
	{
	}

	public static void LevelFailCountBeforeComplete(string levelSetName, LevelMode levelMode, int level, int failCount)
	{
	}

	public static void GainResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
	{
	}

	public static void LoseResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
	{
	}
}
