using System.IO;
using UnityEngine;

namespace Ixtefen
{
	/// <summary>
	/// Paths are relative to Application.persistentDataPath, e.g. "UserData_42" or "Data/LevelData".
	/// </summary>
	public static class FileUtils
	{
		public static string GetFullPath(string path)
		{
			return Path.Combine(Application.persistentDataPath, path);
		}

		public static bool IsFileExists(string path)
		{
			return File.Exists(GetFullPath(path));
		}

		public static bool DeleteFile(string path)
		{
			string fullPath = GetFullPath(path);
			if (!File.Exists(fullPath))
			{
				return false;
			}
			File.Delete(fullPath);
			return true;
		}

		/// <summary>
		/// A missing source gives false. An existing target is replaced only when force is set.
		/// </summary>
		public static bool RenameFile(string path, string newPath, bool force = true)
		{
			string fullPath = GetFullPath(path);
			string newFullPath = GetFullPath(newPath);
			if (!File.Exists(fullPath))
			{
				return false;
			}
			if (File.Exists(newFullPath))
			{
				if (!force)
				{
					return false;
				}
				File.Delete(newFullPath);
			}
			File.Move(fullPath, newFullPath);
			return true;
		}

		/// <summary>
		/// Reads a TextAsset from Resources and decrypts it; null when the asset is missing or
		/// cannot be decrypted.
		/// </summary>
		public static string LoadEncryptedResources(string path, string key)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(path);
			if (textAsset == null)
			{
				return null;
			}
			return Crypto.Decrypt(textAsset.bytes, key);
		}

		/// <summary>
		/// Reads a file under persistentDataPath and decrypts it; null when the file is missing or
		/// cannot be decrypted.
		/// </summary>
		public static string LoadEncryptedFile(string path, string key)
		{
			string fullPath = GetFullPath(path);
			if (!File.Exists(fullPath))
			{
				return null;
			}
			return Crypto.Decrypt(File.ReadAllBytes(fullPath), key);
		}
	}
}
