/// <summary>
/// A tutorial step that asks the player to touch a booster button.
/// </summary>
public class TutorialBoosterAction : TutorialPointAction
{
	public BoosterType boosterType;

	public TutorialBoosterAction(string aName, BoosterType aBoosterType) : base(TutorialActionType.Booster, aName)
	{
		boosterType = aBoosterType;
	}
}
