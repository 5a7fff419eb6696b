namespace miraTo
{
	/// <summary>
	/// Framework settings. iSlash.Config derives from this class, so both names reach these values.
	/// </summary>
	public class Config
	{
		public const float pixelToPointRatio = 0.01f;
		public const float uiContentMargin = 0.2f;
		public const string profilePictureCachePath = "ProfilePictures/";
	}
}
