using UnityEngine;

/// <summary>
/// Save checksums, kept in PlayerPrefs under the name given, e.g. "UserData_42_CheckSum".
/// </summary>
public static class Keychain
{
	/// <summary>
	/// MD5 of the UTF-8 bytes, as 32 lower-case hex digits.
	/// </summary>
	public static string CreateChecksumForString(string data)
	{
		return Ixtefen.Utils.CreateMd5(data);
	}

	public static void SaveChecksum(string checksum, string name)
	{
		PlayerPrefs.SetString(name, checksum);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// An empty string when no checksum is stored under the name.
	/// </summary>
	public static string LoadChecksum(string name)
	{
		return PlayerPrefs.GetString(name);
	}

	/// <summary>
	/// Moves the checksum of the old name to the new one. When the old name has none, the new name
	/// is cleared, as the file renamed over it had none.
	/// </summary>
	public static void RenameChecksumKey(string name, string newName)
	{
		if (PlayerPrefs.HasKey(name))
		{
			PlayerPrefs.SetString(newName, PlayerPrefs.GetString(name));
			PlayerPrefs.DeleteKey(name);
		}
		else
		{
			PlayerPrefs.DeleteKey(newName);
		}
		PlayerPrefs.Save();
	}
}
