/*
 * Cloud layer tuning, copied into each Clouds; speeds are local units per second, and each min/max
 * pair bounds a Random.Range draw. Scales multiply cloudsBaseScale.
 */
namespace Cloud
{
	/// <summary>
	/// The "cloud" settings, filled by DataManager.
	/// </summary>
	public struct CloudSettings
	{
		public float speed;
		public float slowDownSpeed;
		public float cloudsBaseScale;
		public float maxCloudScale;
		public float minCloudScale;
		public float motherCloudAlpha;
		public float minChildCloudAlpha;
		public float maxChildCloudAlpha;
		public float minAppearTime;
		public float maxAppearTime;
		public float minReappearTime;
		public float maxReappearTime;
		public float minAfterWindAppearTime;
		public float maxAfterWindAppearTime;
		public bool removeAtEndOfLevel;
	}
}
