namespace iSlash
{
	/// <summary>
	/// Game settings, next to the framework ones it inherits from miraTo.Config.
	/// </summary>
	public class Config : miraTo.Config
	{
		public const int TotalLevel = 300;
		public const string levelDataFilename = "LevelData";
		public const string gameSettingsFilename = "GameSettings";

		public const bool ALL_LEVELS_IS_UNLOCKED = false;
		public const bool LOAD_DATA_FROM_DOCUMENTS = false;
		public const bool FORCE_TO_USE_LOCAL_GAME_DATA = false;

		public const string layerName3D = "3D";
		public const float dashlineThickness = 4f;
		public const int tweenIdGame = 1;
	}
}
