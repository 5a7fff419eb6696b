/// <summary>
/// Parsed by name from the gift pack settings.
/// </summary>
public enum PackName
{
	StartPack,
	LimitPack1,
	LimitPack2,
	LimitPack3,
	SaveMePack,
	SuperValuePack,
	LuxuryPack
}
