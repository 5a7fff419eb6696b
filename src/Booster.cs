using I2.Loc;

/// <summary>
/// Names of the in-game boosters. The terms are "POWERUP/" and the booster's item key in capitals,
/// e.g. "POWERUP/POWERSLASH", with "_PLURAL" and "_INFO" for the plural name and the description.
/// </summary>
public class Booster
{
	/// <summary>
	/// The booster named by a settings node or item key; BoosterType.None for any other name.
	/// </summary>
	public static BoosterType GetType(string name)
	{
		return InGameItemKeys.GetBoosterType(name);
	}

	public static string GetLocalizedName(BoosterType type, bool capitalized = true)
	{
		string name = GetTerm(type, string.Empty);
		return name == null || capitalized ? name : name.ToLower();
	}

	public static string GetLocalizedPluralName(BoosterType type)
	{
		return GetTerm(type, "_PLURAL");
	}

	public static string GetLocalizedInfo(BoosterType type)
	{
		return GetTerm(type, "_INFO");
	}

	private static string GetTerm(BoosterType type, string suffix)
	{
		string key = InGameItemKeys.GetBoosterKey(type);
		if (key == null)
		{
			return null;
		}
		return LocalizationManager.GetTermTranslation("POWERUP/" + key.ToUpper() + suffix);
	}
}
