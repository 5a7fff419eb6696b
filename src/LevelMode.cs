/// <summary>
/// The values run 0,1 without gaps: DataManager keeps one roadblock item per value and reads it
/// back by (int)mode, and the names are level-set keys (Level.GetLevelSetId). The other names the
/// callers use for the same two modes are in LevelModeAliases, not here, so that
/// Enum.GetValues and ToString see only these two.
/// </summary>
public enum LevelMode
{
	Casual,
	Ninja
}
