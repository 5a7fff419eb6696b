// Stand-in for the publisher SDK's Yodo1U3dGCManagerForIOS (iOS cloud save): there is no cloud store,
// so a load answers (on the next frame) code 0 with no value, and a save keeps nothing.

public static class Yodo1U3dGCManagerForIOS
{
	public static void LoadToCloud(string key)
	{
		Yodo1SDK.Later(() => {
			if (Yodo1U3dSDK.iCloudGetValueDelegate != null)
				Yodo1U3dSDK.iCloudGetValueDelegate(0, key, string.Empty);
		});
	}

	public static void SaveToCloud(string key, string value)
	{
	}
}
