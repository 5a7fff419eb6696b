/// <summary>
/// Same numbers as BoosterType, since the two are cast into each other. NONE is another name of
/// None.
/// </summary>
public enum PreBoosterType
{
	None = 0,
	NONE = None,
	Shield = 1,
	Bomb = 2,
	Thunderbolt = 3,
	PowerSlash = 4,
	ExtraSlash = 6,
	ExtraBamboo = 7
}
