/// <summary>
/// Stored as an int in the level data; 0 is a level without a boss. The names are used in sprite
/// names.
/// </summary>
public enum BossType
{
	None,
	Iron,
	Smoke,
	General,
	Time
}
