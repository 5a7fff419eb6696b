/*
 * Reads and writes encrypted save files with a main-plus-backup scheme. SaveFile encrypts the text
 * and, on iPhone and Android, stores a checksum of the written bytes in Keychain under the file
 * name plus "_CheckSum". LoadFile checks that checksum, decrypts, and on success refreshes the
 * backup through a throttle. A main file that is missing or fails to check or decrypt is renamed
 * aside with the reason, and the backup is read instead. XmlData wraps one XML node and reads
 * typed child values through XmlDataHelper.
 */
using System.Xml;
using System.IO;
using System.Security;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using Ixtefen;

public static class UserDataIO
{
    /// <summary>
    /// Names are built from these: a save is UserData_&lt;id&gt;, its backup adds _Backup and the
    /// backup's temp copy adds _Tmp.
    /// </summary>
    public const string backupSubFix = "_Backup";
    public const string backupTempFix = "_Tmp";
    public const string savePrefix = "UserData_";

    private static string checksumSubFix = "_CheckSum";

    /// <summary>
    /// Backup throttle: recorded time in GMT seconds, 0 meaning none yet, and the minimum gap.
    /// </summary>
    private static long backupTimeStamp = 0;
    private static long backupInterval = 60;    // 节流出来的备份时间间隔(second)

    public static string LoadFile(string filename)
    {
        return LoadFile(filename, filename + checksumSubFix);
    }

    public static bool SaveFile(string data, string filename, bool isSourceEncrypted = false)
    {
        return SaveFile(data, filename, filename + checksumSubFix, isSourceEncrypted);
    }

    /// <summary>
    /// Moves the checksum entry only when the file move succeeds, so the checksum keeps matching
    /// the file under its new name.
    /// </summary>
    public static bool RenameFile(string filename, string newFilename, bool force = true)
    {
        var result = FileUtils.RenameFile(filename, newFilename, force);
        if(result)
        {
            Keychain.RenameChecksumKey(filename + checksumSubFix, newFilename + checksumSubFix);
        }
        return result;
    }

	/// <summary>
	/// The backup is tried only when the main read gives null, and it is checked against its own
	/// checksum name.
	/// </summary>
	private static string LoadFile(string filename, string checksumName)
	{
        string backupFileName = filename + backupSubFix;
        string result = null;

        // 载入正式文件
        if (FileUtils.IsFileExists(filename))
        {
            result = ReadFileRawString(filename, checksumName);
        }
        else
        {
            Debug.LogError(">>>>> Main Save is not Exist");
        }
        
        // 如果正式文件失败，尝试载入备份文件
        if (result == null && FileUtils.IsFileExists(backupFileName))
        {
            Debug.LogError("Main Save is Failed: " + filename + "   --> Using backup: " + backupFileName);
            result = ReadFileRawString(backupFileName, backupFileName + checksumSubFix, true);
        }

        return result;

    }

    /// <summary>
    /// Only a missing file gives null; other IO errors propagate.
    /// </summary>
    private static byte[] ReadFileBytes(string filename)
    {
        byte[] data = null;
        try
        {
            data = File.ReadAllBytes(FileUtils.GetFullPath(filename));
        }
        catch (FileNotFoundException)
        {
            return null;
        }
        return data;
    }

    // isBackup    --  是否是备份文件
    private static string ReadFileRawString(string filename, string checksumName, bool isBackup=false)
    {
		byte[] data = ReadFileBytes(filename);
        
        // Checksum is taken over the raw encrypted bytes read as ASCII, the form SaveFile uses; a
        // missing stored checksum also counts as a mismatch.
        if (data != null)
        {
			// 添加存档校验功能
			// 在iPhone和Android下进行存档校验
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				if (IsChecksumCorrect(Encoding.ASCII.GetString(data), checksumName) == false)
				{
					Debug.LogError("CheckSum_Error: " + filename);
					BackupData(filename, "CheckSum_Error");
					return null;
				}
			}

            try
            {
                
                // A CryptographicException moves the file aside as <name>_Cyrpto_Error.
                string text = Crypto.Decrypt(data, UserDData.GP12());
                if (isBackup == false)
                {
                    // 只有正式文件载入成功的情况下才进行一次备份
                    SaveBackupFile(text, filename, false);
                }
                return text;
            }
            catch (CryptographicException)
            {
                Debug.LogError("Cyrpto_Error: " + filename);
                BackupData(filename, "Cyrpto_Error");
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    // backupReason    --  backup的原因
    private static void BackupData(string filename, string backupReason)
    {
        // "UserData_7" with reason "CheckSum_Error" goes to "UserData_7_CheckSum_Error"; if that
        // exists, to the same name plus "_Last", keeping the first bad copy.
        var backupFileName = filename + "_" + backupReason;

        // 不覆盖掉上一个Bad Data
        if(FileUtils.IsFileExists(backupFileName) && !string.Equals(backupReason, backupSubFix))
        {
            backupFileName += "_Last";
        }

        RenameFile(filename, backupFileName);
    }

    private static bool SaveFile(string data, string filename, string checksumName, bool isSourceEncrypted = false)
    {
        byte[] encryptedData = null;
        // Text flagged as already encrypted is written as its UTF-16 code units, two bytes per
        // char, without conversion.
        if (isSourceEncrypted == false)
        {
            encryptedData = Crypto.Encrypt(data, UserDData.GP11());

        }else{
            encryptedData = new byte[data.Length * 2];
            Buffer.BlockCopy(data.ToCharArray(), 0, encryptedData, 0, encryptedData.Length);
        }

        try
        {
            // A write failure returns false before any checksum is stored, so the old checksum
            // stays.
            File.WriteAllBytes(FileUtils.GetFullPath(filename), encryptedData);
        }
        catch (SystemException)
        {
            return false;
        }

        // 添加存档校验功能
        // 在iPhone和Android下进行存档校验
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
			var checksumSourceString = Encoding.ASCII.GetString(encryptedData);
			var checkSum = Keychain.CreateChecksumForString(checksumSourceString);
			Keychain.SaveChecksum(checkSum, checksumName);
        }

        return true;
    }

    /// <summary>
    /// False when no checksum is stored or it differs from one computed now over the data.
    /// </summary>
    private static bool IsChecksumCorrect(string data, string name)
    {
        var key = Keychain.LoadChecksum(name);
        if(string.IsNullOrEmpty(key))
        {
            return false;
        }
        var checkSum = Keychain.CreateChecksumForString(data);
        if(key != checkSum)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Skipped when the throttle refuses unless force is set; FileUtils.RenameFile is used
    /// directly, so the backup's checksum key stays under the backup name.
    /// </summary>
    public static void SaveBackupFile(string data, string filename, bool force = false)
    {
        if(force || CanSaveBackupFile)
        {
            string backupFileName = filename + backupSubFix;
            string tempFileName = backupFileName + backupTempFix;

            // The current backup is moved to a temp name first, so it can be restored if the
            // text does not parse or writing the new one fails.
            FileUtils.RenameFile(backupFileName, tempFileName);

            try
            {
                var testDoc = new XmlDocument();
                testDoc.XmlResolver = null;
                testDoc.LoadXml(data);
            }
            catch (Exception e)
            {
                Debug.LogError(">>>BackupFile XML parse Error: " + e.Message);
                FileUtils.RenameFile(tempFileName, backupFileName);
                return;
            }


            // Written through SaveFile, so on mobile the backup gets its own checksum, which
            // LoadFile checks; after a rollback the temp file is gone and the delete below finds
            // nothing.
            if (SaveFile(data, backupFileName, false) == false)
            {
                Debug.LogError(">>>Backup Failed!! Rollback: " + backupFileName);
                FileUtils.RenameFile(tempFileName, backupFileName);
            }

            DeleteFile(tempFileName);

        }

    }

    public static bool DeleteFile(string filename)
    {
        if (FileUtils.IsFileExists(filename))
        {
            FileUtils.DeleteFile(filename);
            return true;
        }else{
            return false;
        }
    }

    // 备份节流，不然写满玩家磁盘
    public static bool CanSaveBackupFile
    {
        get
        {
			// Refuses only when a recorded time is not in the future and fewer than backupInterval
			// seconds have passed, and a refusal moves the recorded time to now: recorded 1000,
			// now 1030 gives false and records 1030. A recorded time later than now allows the
			// backup.
			var now = Utils.GetGMTInSeconds();
            if(backupTimeStamp > 0)
            {
                // 容错  防止玩家修改时间
                if(backupTimeStamp > now)
                {
                    return true;
                }
                
                // 通过备份间隔距离判断
				var delta = now - backupTimeStamp;
				if(backupInterval > delta)
				{
                    backupTimeStamp = now;
					return false;
				}
            }

            return true;
        }
    }

    /// <summary>
    /// Same names SaveFile uses: id "7" checks "UserData_7", and the next method
    /// "UserData_7_Backup".
    /// </summary>
    public static bool IsSaveExist(string playerId)
    {
        return FileUtils.IsFileExists(savePrefix + playerId);
    }

    public static bool IsSaveBackupExist(string playerId)
    {
        return FileUtils.IsFileExists(savePrefix + playerId + backupSubFix);
    }

    

}

/// <summary>
/// Base for typed views over one XML node; missing children read as empty string, 0 or false.
/// </summary>
public class XmlData
{ 
	// Xml中当前节点
	public System.Xml.XmlNode node;

    public XmlData(System.Xml.XmlNode node){
        this.node = node;
    }

	// 获取指定子节点中的内容
	protected virtual string GetString(string key)
	{
		return XmlDataHelper.GetStringFromChild(node, key);
	}
	protected virtual int GetInt(string key)
	{
		return XmlDataHelper.GetIntFromChild(node, key);
	}
	protected virtual bool GetBool(string key)
	{
		return XmlDataHelper.GetBoolFromChild(node, key);
	}

    /// <summary>
    /// "3_10_25" gives {3, 10, 25}; missing or empty text gives null, and a non-numeric part makes
    /// int.Parse throw.
    /// </summary>
    protected virtual int[] GetIntArray(string key, char spliter='_')
    {
        int[] array = null;
        string originStr = GetString(key);
        if (!string.IsNullOrEmpty(originStr))
        {
            string[] strings = originStr.Split(spliter);
            var index = 0;
            var length = strings.Length;
            array = new int[length];
            for (; index < length; ++index)
				array[index] = int.Parse(strings[index]);
        }

        return array;
    }
}
