using System;
using System.IO;
using System.Collections;
using UnityEngine;

// Singleton class which holds few utilities to download and save files.
// It asynchronously works like a charm!
public class DownloadManager : MonoBehaviour
{
    // Here is the standard singleton pattern...
    private static DownloadManager _instance;
	public static DownloadManager Instance {
		get {
			return _instance;
		}
	}
	
    /// <summary>
    /// Only the first instance registers; later copies stay alive but are never returned by
    /// Instance.
    /// </summary>
    void Awake()
    {
		if(_instance == null)
            _instance = this;
    }
    
    // Callback delegates..
	public delegate void DownloadFileAction(string filename);
	public delegate void DownloadAssetBundleSuccessAction(string url, int version, AssetBundle assetBundle);
	public delegate void DownloadAssetBundleFailAction(string url, int version);

	#region Text file operations...
    public void DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
    	// Start downloading file...
        StartCoroutine(_DownloadFile(url, downloadPath, OnSuccess, OnFail));
    }
    
    /// <summary>
    /// The success callback fires only if the download had no error and the bytes were written.
    /// Callbacks get only the file name, not the full path.
    /// </summary>
    IEnumerator _DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail) {
		string filename = Path.GetFileName(downloadPath);
		WWW www = new WWW(url);
	    yield return www;
	    // WriteAllBytes runs only after the error and null checks pass, so a failed download never
	    // touches the disk.
	    if(string.IsNullOrEmpty(www.error) && www.bytes != null
			&& WriteAllBytes(downloadPath, www.bytes))
	    {
	    	// Do something with the file..
	    	OnSuccess(filename);
	    }
	    else
	    {
	    	OnFail(filename);
		}
    }
	#endregion

	#region Image file operations...
    public void DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
    	// Start the download process for image files...
        StartCoroutine(_DownloadImage(url, downloadPath, OnSuccess, OnFail));
    }
    
    IEnumerator _DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail) {
		string filename = Path.GetFileName(downloadPath);
		WWW www = new WWW(url);
	    yield return www;
	    if(string.IsNullOrEmpty(www.error) && www.bytes != null)
	    {
	    	// Creating texture from image...
	    	Texture2D texture = new Texture2D(1, 1);
	    	// The decoded texture is not kept; only the raw bytes are saved to disk.
	    	www.LoadImageIntoTexture(texture);
	    	Destroy(texture);
	    	// A write failure reports failure and stops, so OnSuccess never follows an OnFail for
	    	// the same download.
	    	try
	    	{
				File.WriteAllBytes(downloadPath, www.bytes);
			}
			catch
			{
		    	OnFail(filename);
		    	yield break;
			}
	    	OnSuccess(filename);
	    }
	    else
	    {
	    	OnFail(filename);
		}
    }
	#endregion
	
	#region AssetBundle download operations...
    public void DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
    {
	    StartCoroutine(_DownloadAssetBundle(url, version, OnSuccess, OnFail));
    }

    /// <summary>
    /// Unity's cache must be ready before LoadFromCacheOrDownload, so the coroutine yields frame by
    /// frame until then.
    /// </summary>
    IEnumerator _DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
    {
    	// Wait for it...
        while (!Caching.ready)
            yield return null;

        // Download AssetBundle and Load from Cache if version exists...
        using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
        {
            yield return www;
            
            // The same url with a higher version number forces a fresh download; an equal version
            // is served from the cache.
            if(www.error == null)
            {
            	// Trigger success action...
		    	OnSuccess(url, version, www.assetBundle);
            }
            else
            {
		    	OnFail(url, version);
			}
        }
    }
	#endregion

    // Utilities
    bool WriteAllBytes(string path, byte[] bytes)
    {
    	// Check if we have directory created. If it is not, try create it...
        string directory = Path.GetDirectoryName(path);
        // A bare file name has no directory part, so no directory is created for it.
        if(!String.IsNullOrEmpty(directory))
        {
	        string fullPath = Ixtefen.FileUtils.GetFullPath(directory);
	        if (!Directory.Exists(fullPath))
	        {
	            Directory.CreateDirectory(fullPath);
	        }
		}

		// Save the file...
		try
		{
        	// Any exception from this write is caught and reported as a failed write.
        	File.WriteAllBytes(Ixtefen.FileUtils.GetFullPath(path), bytes);
        }
        catch(Exception)
        {
			return false;
		}
		return true;
    }
}
