using System;

/// <summary>
/// Achievements on the platform's game service. No game service is reachable in this build, so the
/// player is never signed in and reports go nowhere; OnGameServiceLoggedIn is never raised.
/// </summary>
public static class AchievementManager
{
	public static event Action OnGameServiceLoggedIn;

	public static void Init()
	{
	}

	public static void GooglePlayLogin()
	{
	}

	public static void ShowAchievementsViewController()
	{
	}

	public static void ReportAchievement(string achievementId)
	{
	}

	public static void LevelCompleted(int level, GameController gameController)
	{
	}

	public static void LevelFailed(int level, GameController gameController)
	{
	}

	public static void StartDestroyedByBonus(StarType starType, LevelStats levelStats)
	{
	}
}
