using UnityEngine;

public class DPlusHelper
{
	/// <summary>
	/// 手機ID
	/// </summary>
	/// <value>The device I.</value>
	public static string deviceID {
		get {
			// Unity's per-device identifier, used as the suffix of the tracking IDs.
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	public DPlusHelper ()
	{
	}
}
