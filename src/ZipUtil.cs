using System.IO.Compression;

public static class ZipUtil
{
	/// <summary>
	/// Extracts every entry of the zip file into the folder, replacing files already there.
	/// </summary>
	public static void Unzip(string zipFilePath, string outputFolder)
	{
		ZipFile.ExtractToDirectory(zipFilePath, outputFolder, true);
	}
}
