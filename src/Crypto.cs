using System;
using System.IO;
using System.Text;

/// <summary>
/// The cipher of the game's hidden data (level data, settings, event bundles, save files). It has
/// no cipher and no key: without a codec, Encrypt and Decrypt give null and the file calls write
/// nothing, so the callers' own failure paths run. Nothing in the game sets codec; only a test's
/// own call may, e.g. to a pass-through (b => b), which then serves both directions.
/// </summary>
public static class Crypto
{
	public static Func<byte[], byte[]> codec;

	public static byte[] Encrypt(string text, string key)
	{
		if (codec == null || text == null)
		{
			return null;
		}
		return codec(Encoding.UTF8.GetBytes(text));
	}

	public static string Decrypt(byte[] data, string key)
	{
		if (codec == null || data == null)
		{
			return null;
		}
		// A byte order mark is encoding, not text, so it is dropped.
		return Encoding.UTF8.GetString(codec(data)).TrimStart('\uFEFF');
	}

	public static void EncryptFile(string path, string encryptedPath, string key)
	{
		if (codec == null)
		{
			return;
		}
		File.WriteAllBytes(encryptedPath, codec(File.ReadAllBytes(path)));
	}

	public static void DecryptFile(string path, string decryptedPath, string key)
	{
		if (codec == null)
		{
			return;
		}
		File.WriteAllBytes(decryptedPath, codec(File.ReadAllBytes(path)));
	}
}
