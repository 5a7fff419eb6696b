/// <summary>
/// The names of the in-level tutorials, as kept in the tutorial data and in the player's completed tutorials.
/// </summary>
public static class Tutorial
{
	public const string TUTORIAL_FIRST_LEVEL = "FirstLevel";
	public const string TUTORIAL_NINJA_MODE = "NinjaMode";
	public const string TUTORIAL_BONUS_TOUCH = "BonusTouch";
	public const string TUTORIAL_CLOUD = "Cloud";
	public const string TUTORIAL_SMOKE_BOMB = "SmokeBomb";
	public const string TUTORIAL_DRAGON_BREATH_BOOSTER = "DragonBreathBooster";

	private const string boosterTutorialSuffix = "Booster";

	/// <summary>
	/// The tutorial shown when the booster is unlocked, e.g. "ShieldBooster"; null for no booster.
	/// </summary>
	public static string GetBoosterTutorialName(BoosterType boosterType)
	{
		return boosterType == BoosterType.None ? null : boosterType.ToString() + boosterTutorialSuffix;
	}

	public static bool IsBoosterTutorial(string tutorialName)
	{
		return !string.IsNullOrEmpty(tutorialName) && tutorialName.EndsWith(boosterTutorialSuffix);
	}
}
