/// <summary>
/// Other names used for the two level modes: Normal, Classic and Adventure are the casual (panda)
/// mode, Arcade is the ninja (master) mode.
/// </summary>
public static class LevelModeAliases
{
	extension(LevelMode)
	{
		public static LevelMode Normal => LevelMode.Casual;
		public static LevelMode Classic => LevelMode.Casual;
		public static LevelMode Adventure => LevelMode.Casual;
		public static LevelMode Arcade => LevelMode.Ninja;
	}
}
