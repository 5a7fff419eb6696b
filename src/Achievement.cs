/// <summary>
/// Achievement ids, as AchievementManager.ReportAchievement takes them.
/// </summary>
public static class Achievement
{
	public const string ENERGIZER = "Energizer";
}
