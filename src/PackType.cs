/// <summary>
/// Read from the gift pack settings as an int ("packType").
/// </summary>
public enum PackType
{
	Start,
	LimitPack,
	SuperValuePack,
	LuxuryPack
}
