/// <summary>
/// Kinds of slash; SlashTrail draws BossMid and BossHi with one shared trail.
/// </summary>
public enum SlashType
{
	Normal,
	PowerSlash,
	BossMid,
	BossHi
}
