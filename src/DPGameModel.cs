/// <summary>
/// Parsed from the LevelMode names, plus SpecialEvent for the event level sets.
/// </summary>
public enum DPGameModel
{
	Casual,
	Ninja,
	SpecialEvent
}
