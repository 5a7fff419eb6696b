/// <summary>
/// Written to the level data as an int (settings "m": 0 Standard, 1 Boss). Normal, Bamboo and
/// Target are other names of the Standard (bamboo target) mode.
/// </summary>
public enum GameMode
{
	Standard = 0,
	Boss = 1,
	Normal = Standard,
	Bamboo = Standard,
	Target = Standard
}
