/// <summary>
/// One step of an in-level tutorial: what the player is asked to do (slash, touch a booster, catch a bonus, look at a point).
/// </summary>
public class TutorialAction
{
	public enum TutorialActionType
	{
		Slash,
		Booster,
		Bonus,
		Point
	}

	public TutorialActionType type;

	public string name;

	public TutorialAction(TutorialActionType aType, string aName)
	{
		type = aType;
		name = aName;
	}
}
