/// <summary>
/// Read from the settings as an int and cast to and from PreBoosterType, which uses the same
/// numbers. The names are the in-game item keys.
/// </summary>
public enum BoosterType
{
	None = 0,
	Shield = 1,
	Bomb = 2,
	Thunderbolt = 3,
	PowerSlash = 4,
	DragonBreath = 5,
	ExtraSlash = 6,
	ExtraBamboo = 7
}
