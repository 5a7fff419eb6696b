/*
 * A single persistent MonoBehaviour that compares the local UserData with a cloud copy, decides
 * which to keep, and saves local progress to one cloud key on demand or on a timer. Instance
 * creates the GameObject on first use and runs Init. Init sets Enabled to false and returns before
 * its step that copies local data under the cloud id; while Enabled stays false, CanSaveData and
 * Inject do nothing. OnGetCloudData parses a fetched payload, classifies it with CheckCloudData,
 * applies cloud data at once for UseCloud, flags Conflicted, and then calls the handler stored by
 * LoadData. In the editor, the cloud is stood in for by an XML file under persistentDataPath.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Ixtefen;

public class CloudDataManager: MonoBehaviour 
{
	/// <summary>
	/// UseLocal keeps the device data, UseCloud replaces it with the cloud copy, and Conflicted
	/// leaves the choice to the caller through HasConfilicted.
	/// </summary>
	public enum CloudLoadResult {
		UseLocal,
		UseCloud,
		Conflicted,
	}

	public const string CLOUD_SAVE_KEY = "mirato_cloud_save";
	public const string CLOUD_CACHE_ID = "cloudDataCache";
	public const string ICLOUD_USER_ID = "iCloudUser";
	public const string GOOGLE_USER_ID = "googleUser";
	public const string EDITOR_USER_ID = "editorUser";

	public string cloudPlayerId;
	public CloudLoadResult loadResult;

	private DataManager dataManager;
	private UserData localUserData;
	private UserData cloudUserData;
	/// <summary>
	/// Seconds between automatic saves, passed to the OnAutoSave coroutine.
	/// </summary>
	private int saveInterval = 120;
	private long lastSaveTime;

	private bool hasConflicted;
	private string newPlayerId = string.Empty;

	public static bool isAutoSaving;
	private static bool bootOver = false;

	public static bool Enabled = false;

	private Action<string> cloudLoadedHandler;

	private static CloudDataManager instance = null;
	/// <summary>
	/// Any static member that touches Instance creates the GameObject and runs Init on first use.
	/// </summary>
	public static CloudDataManager Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("CloudDataManager");
				instance = go.AddComponent<CloudDataManager>();
				instance.Init();
			}
			return instance;
		}
	}

	public static bool HasConfilicted {
		get {
			if (Instance != null) {
				return Instance.hasConflicted;
			}
			return false;
		}
	}

	public static string NewPlayerID {
		get {
			if (Instance != null) {
				return Instance.newPlayerId;
			}
			return string.Empty;
		}
	}

	public static bool BootOver {
		get { return bootOver; }
		set { bootOver = value; }
	}

	public void Init() {
		DontDestroyOnLoad(gameObject);
		dataManager = DataManager.Instance;
		localUserData = dataManager.userData;
		hasConflicted = false;
		newPlayerId = string.Empty;
		cloudPlayerId = ICLOUD_USER_ID;
		Enabled = false;
		if (!Enabled) return;
		// Local data is re-keyed to the cloud id so local and cloud copies share one player id;
		// GetCloneFromLocalData returns the live object when the ids already match.
		if (localUserData.playerId != cloudPlayerId) {
			// clone local user data to cloud
			UserData cloneData = GetCloneFromLocalData(cloudPlayerId, "CloudUser");
			if (cloneData != null) {
				// switch to cloud player id
				dataManager.ResetUserData(cloneData, false);
				localUserData = cloneData;
			} else {
				Debug.LogError(">>> Clone Local UserData Failed!!!");
			}
		}
	}


	#region Load Cloud Data	

	public static void Load(Action<string> callback) {
		if (Instance != null) {
			Instance.LoadData(callback);
		}
	}

	/// <summary>
	/// Only stores the callback; it runs when OnGetCloudData or OnLoadFail fires.
	/// </summary>
	public void LoadData(Action<string> callback) {
		cloudLoadedHandler = callback;
	}

	private void OnGetCloudData(int code, string key, string val) {
		// Code 1 with a non-empty value is the only case that parses data. Otherwise the handler
		// is still called, with cloudPlayerId.
		if (code == 1 && !string.IsNullOrEmpty(val)) {
			cloudUserData = UserData.CreateCloudData(CLOUD_CACHE_ID, val);
			loadResult = CheckCloudData(cloudUserData);
			Debug.Log("[Unity] >>>>>  OnGetCloudData :: Load Result: " + loadResult);
			hasConflicted = false;
			switch (loadResult) {
				case CloudLoadResult.Conflicted:
					hasConflicted = true;
					break;
				case CloudLoadResult.UseCloud:
					SyncCloudData();
					// The cloud copy has now become local data, so callers see UseLocal.
					loadResult = CloudLoadResult.UseLocal;
					break;
			}
		}
		if (cloudLoadedHandler != null) {
			cloudLoadedHandler(cloudPlayerId);
		}
	}

	private void LoadData_iOS() {
		Debug.Log("[Unity] >>>>> LoadData from iCloud!");
		Yodo1U3dSDK.setiCloundGetValueDelegate(OnGetCloudData);
		Yodo1U3dGCManagerForIOS.LoadToCloud(CLOUD_SAVE_KEY);
	}

	private void LoadData_Editor() {
		string strData = EditorLoadFromCloud();
		// An empty editor file maps to code 0, so OnGetCloudData skips parsing but still runs the
		// handler.
		int code = 0;
		if (!string.IsNullOrEmpty(strData)) {
			code = 1;
		}
		OnGetCloudData(code, CLOUD_SAVE_KEY, strData);
	}

	private void OnLoadFail() {
		loadResult = CloudLoadResult.UseLocal;
		hasConflicted = false;
		if (cloudLoadedHandler != null) {
			// On failure the handler receives the local player id rather than cloudPlayerId.
			cloudLoadedHandler(localUserData.playerId);
		}
	}

	#endregion

	#region Save

	public static void Save(bool forceSave = false) {
		// forceSave bypasses CanSaveData, including when Enabled is false.
		if (CanSaveData || forceSave) {
			Instance.SyncLocalData();
		}
		else
		{
			Debug.Log("Can't save cloud data");
		}
	}

	public static bool CanSaveData {
		get {
			if (Instance == null) {
				return false;
			}
			if (!Enabled) return false;
			return true;
		}
	}
	
	public void SyncLocalData() {
		UserData cloudData = GetCloneFromLocalData(cloudPlayerId, "CloudUser");
		if (cloudData != null) {
			SaveDataToCloud(cloudData);
		}
	}

	public void SaveDataToCloud(UserData ud) {
		// Serializes the whole UserData to an XML string.
		string strData = ud.ToXMLString();
		Debug.Log("[Unity] >>>>> SaveData to iCloud!");
	}

	private void SaveData_iOS(string key, string data) {
		Yodo1U3dGCManagerForIOS.SaveToCloud(CLOUD_SAVE_KEY, data);
	}

	private UserData GetCloneFromLocalData(string playerId, string displayName = "CloudUser") {
		// When the ids match, the live local object is returned, not a copy.
		if (playerId == dataManager.userData.playerId) {
			return dataManager.userData;
		}
		return dataManager.userData.CloneData(playerId, displayName);
	}

	#endregion


	#region Helpers


	/// <summary>
	/// Levels finished decide first. Local 10 and cloud 12 gives UseCloud. Local 12 and cloud 10
	/// with a newer cloud timestamp gives Conflicted. Equal levels give UseLocal whatever the
	/// timestamps.
	/// </summary>
	public CloudLoadResult CheckCloudData(UserData cloudData) {
		
		if(cloudData == null) {
			return CloudLoadResult.UseLocal;
		}
		
		string levelSet = Level.mainLevelSetName;
		
		int localLastFinished = localUserData.LastFinishedLevel(levelSet, LevelMode.Casual);
		long localTimeStamp = localUserData.UpdateTimeStamp;
		
		int cloudLastFinished = cloudData.LastFinishedLevel(levelSet, LevelMode.Casual);
		long cloudTimeStamp = cloudData.UpdateTimeStamp;
		
		if (localLastFinished < cloudLastFinished) {
			return CloudLoadResult.UseCloud;
		}
		
		if (localTimeStamp < cloudTimeStamp && localLastFinished > cloudLastFinished) {
			return CloudLoadResult.Conflicted;
		}
		return CloudLoadResult.UseLocal;
	}


	public static void Inject(bool reloadScene = false) {
		if (!Enabled) return;
		if (Instance != null) {
			Instance.SyncCloudData(reloadScene);
		}
	}

	private void SyncCloudData(bool reloadScene = false) {
		if (cloudUserData != null) {
			// The cloud data is cloned under cloudPlayerId before DataManager takes it, so
			// cloudUserData stays separate.
			UserData cloneData = cloudUserData.CloneData(cloudPlayerId, "CloudUser");
			if (cloneData != null) {
				dataManager.ResetUserData(cloneData, reloadScene);
			}
		}
	}

	public static void StartAutoSave() {
		if (BootOver && Instance != null) {
			Instance.SetAutoSave();
		}
	}

	public void SetAutoSave(bool flag = true) {
		if (flag) {
			isAutoSaving = true;
			// The coroutine is started by name so StopCoroutine("OnAutoSave") can stop it.
			StartCoroutine("OnAutoSave", saveInterval);
		} else {
			isAutoSaving = false;
			StopCoroutine("OnAutoSave");
		}
	}

	/// <summary>
	/// Saves once immediately, then every saveInterval seconds until isAutoSaving turns false.
	/// </summary>
	private IEnumerator OnAutoSave(float saveInterval) {
		while (isAutoSaving) {
			Save(false);
			yield return new WaitForSeconds(saveInterval);
		}
	}

	#endregion


	#region Editor Data Methods

	private XmlDocument EditorCloudDoc {
		get {
			if (editorCloudDoc == null) {
				editorCloudDoc = new XmlDocument();
				// A null resolver stops Load from fetching external resources. A missing file
				// leaves an empty document.
				editorCloudDoc.XmlResolver = null;
				editorCloudPath = Application.persistentDataPath + "/EditorCloudData.xml";
				if (System.IO.File.Exists(editorCloudPath)) {
					editorCloudDoc.Load(editorCloudPath);
				}
			}
			return editorCloudDoc;
		}
	}

	private XmlDocument editorCloudDoc;
	private string editorCloudPath;

	private string EditorLoadFromCloud() {
		if (EditorCloudDoc != null) {
			// The key is used as an XPath, so it matches a root element named mirato_cloud_save.
			XmlNode node = EditorCloudDoc.SelectSingleNode(CLOUD_SAVE_KEY);
			if (node != null) {
				return node.InnerXml;
			}
		}
		return string.Empty;
	}
	
	private void EditorSaveToCloud(string key, string value) {
		if (EditorCloudDoc != null) {
			XmlNode node = EditorCloudDoc.SelectSingleNode(key);
			if (node == null) {
				node = CreateDataNode();
			}
			node.InnerXml = value;
			// Overwrites the whole file with the current document as UTF-8.
			System.IO.StreamWriter sw = new System.IO.StreamWriter(editorCloudPath, false, System.Text.Encoding.UTF8);
			sw.Write(EditorCloudDoc.OuterXml);
			sw.Close();
		}
	}

	private XmlNode CreateDataNode() {
		return XmlDataHelper.AppendNodeForParent(EditorCloudDoc, EditorCloudDoc, CLOUD_SAVE_KEY, string.Empty);
	}

	#endregion
}
