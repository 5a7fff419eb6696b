using UnityEngine;

/// <summary>
/// The app's build facts. version is a "major.minor[.build]" string (parsed with System.Version).
/// The built-in data versions are those of the data shipped in Resources; a downloaded file is
/// used only when its version is higher.
/// </summary>
public static class BundleInfo
{
	public const int builtInLevelDataVersion = 0;
	public const int builtInGameSettingsVersion = 0;

	public static string version
	{
		get { return Application.version; }
	}

	public static string buildNumber
	{
		get { return GamePackageInfo.BuildNumber; }
	}

	public static string productName
	{
		get { return Application.productName; }
	}
}
