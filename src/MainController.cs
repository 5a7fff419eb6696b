/*
 * Starts the game and stays loaded across scenes. The first instance marks itself
 * DontDestroyOnLoad and runs Init, and any later duplicate destroys itself. Init sets frame rate
 * and input, then initializes device, quality, data, achievements, analytics, localization,
 * GameAPI, HOTween, notifications and the profile picture cache folder, in that order. While
 * enabled it listens to EventManager and GSEventManager events: it shows a wait indicator during
 * screen locks, holds a save-failure popup until the Menu or Game scene, and tracks when energy
 * runs out. Back-key presses are throttled and forwarded as an event.
 */
using UnityEngine;
using System.IO;
using Ixtefen;
using miraTo;

public class MainController : MonoBehaviour {
	public enum LanguageKey {
		ChineseSimplified,
		ChineseTraditional,
		EN
	}
	public LanguageKey setLang;

    static private MainController _instance;
    static public MainController Instance {
        get { return _instance; }
    }
    private DataManager dataManager;
	private NotificationManager notificationManager;
	private GameAPI gameAPI;

	private WaitIndicator waitIndicator;
	private bool showUserDataFailedPopup;
	private bool isUserDataFailedPopupOpen;
	private bool _userHasNoEnergy;
	private float lastBackButtonTime;

	[Header("Prefabs")]
	public GameObject waitIndicatorPrefab;
	private CNIOSNotificationManager iOSNotification;
    private string[] lanCode = { "zh-CN", "zh-TW", "en" };

    void Awake() {
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(transform.gameObject);
            Init();
        }
        else Destroy(gameObject);
    }

    /// <summary>
    /// Start runs after Awake, so dataManager is set when this instance survived the duplicate
    /// check.
    /// </summary>
    void Start() {
        dataManager.InitFirstFrameSettings();
    }

    void Init() {
        Application.targetFrameRate = 60;
        SetScreenResolution();
        Input.multiTouchEnabled = false;
        Device.InitDeviceData();
        QualityManager.Init();
        dataManager = DataManager.Instance;
        AchievementManager.Init();
        AnalyticsManager.Init();
		
        I2.Loc.LocalizationManager.UpdateSources();
        SetLanguageNew();
        gameAPI = GameAPI.Instance;
        // Parenting GameAPI under this persistent object keeps it alive across scene loads as
        // well.
        gameAPI.transform.parent = this.transform;
        gameAPI.Init(dataManager.userData);
		Holoville.HOTween.HOTween.Init(false, false, true);
		Holoville.HOTween.HOTween.EnableOverwriteManager(false);
		Holoville.HOTween.HOTween.defUpdateType = Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate;
		// A missing key counts as no energy; otherwise only the stored "1" does.
		_userHasNoEnergy = !PlayerPrefs.HasKey("UserHasNoEnergy") || PlayerPrefs.GetString("UserHasNoEnergy") == "1";
		notificationManager = NotificationManager.Instance;
		DPEventSettingStart();
		// On the first launch it only sets the flag; on later launches it clears pending local
		// notifications before registering again.
		if (!dataManager.remoteNotificationRegisteredOnce) {
			dataManager.remoteNotificationRegisteredOnce = true;	
		} else {
			notificationManager.ClearLocalNotifications();
		}
		notificationManager.RegisterRemoteNotification();

		SetDefaultDirectories();     
    }
	
	/// <summary>
	/// Maps Chinese or ChineseSimplified to zh-CN, ChineseTraditional to zh-TW, and anything else
	/// to en.
	/// </summary>
	void SetLanguageOld() {
		string sysLanguage = Application.systemLanguage.ToString();
		Debug.LogWarning("1q84 >>>>>Sys Language: " + sysLanguage);
		if (sysLanguage == "ChineseSimplified" || sysLanguage == "Chinese") {
			ChangeLanguage(lanCode[0]);
		} else if (sysLanguage == "ChineseTraditional") {
			ChangeLanguage(lanCode[1]);
		} else {
			ChangeLanguage(lanCode[2]);
		}
	}

    /// <summary>
    /// Only ChineseTraditional maps to zh-TW; every other system language, English included, gets
    /// zh-CN.
    /// </summary>
    void SetLanguageNew() {
        string sysLanguage = Application.systemLanguage.ToString();
        Debug.LogWarning("1q84 >>>>>Sys Language: " + sysLanguage);

        if (sysLanguage == "ChineseTraditional") {
            ChangeLanguage(lanCode[1]);
        }
        else {
            ChangeLanguage(lanCode[0]);
        }
    }

    void ChangeLanguage(string languageCode) {
        I2.Loc.LocalizationManager.CurrentLanguageCode = languageCode;
        EventManager.LanguageChanged();
    }

    void OnApplicationPause(bool pauseStatus) {
	}

	void OnApplicationQuit() {
		if (dataManager != null) {
			// A count of 0 is raised to 1 on quit, and any other value is kept.
			dataManager.refillEnergyFirstBuyCount = dataManager.refillEnergyFirstBuyCount == 0 ? 1 : dataManager.refillEnergyFirstBuyCount;
		}
		if (notificationManager != null) {
			notificationManager.AddLocalNofifications();
		}
	}
	void Update() {
		if (Input.GetKey(KeyCode.Escape)) {
			// GetKey is true on every frame the key is held, so this 0.75 s unscaled window fires
			// at most one event per 0.75 s.
			if (Time.unscaledTime - lastBackButtonTime > 0.75f) {
				lastBackButtonTime = Time.unscaledTime;
				EventManager.PhysicalBackButtonPressed();
			}
        }
    }

	void SetUserHasNoEnergy(bool status) {
		// PlayerPrefs is written and flushed only when the flag actually changes.
		if (_userHasNoEnergy == status) return;
		_userHasNoEnergy = status;
		PlayerPrefs.SetString("UserHasNoEnergy", status? "1" : "0");
		PlayerPrefs.Save();
	}

	void SetDefaultDirectories() {
        string profilePictureCacheFullPath = FileUtils.GetFullPath(Config.profilePictureCachePath);
        if (!Directory.Exists(profilePictureCacheFullPath)) {
            Directory.CreateDirectory(profilePictureCacheFullPath);
        }
	}

	void SetScreenResolution() {
	}

	void OnIAPReceiptReceived(DLPurchase purchase) {
	}

	void OnInGameItemChanged(InGameItem item) {
		if (item.settings.key == InGameItemKeys.GetEnergyKey()) {
			// A count of 0 marks no energy. Energy is restored only above one energy unit: with
			// energyUnit 5, a count of 6 clears the flag and a count of 3 does not.
			if (item.count == 0) {
				gameAPI.UserHasNoEnergy();
				SetUserHasNoEnergy(true);
			}
			else if (item.count > dataManager.basicSettings.energyUnit && _userHasNoEnergy) {
				gameAPI.UserNowHasEnergy();
				SetUserHasNoEnergy(false);
			}
		}
	}

	void ShowUserDataSaveFailPopup() {
		Popup failPopup = PopupManager.CreateUserDataSaveFailed();
		// The close callback is named as a string, so it must match OnUserDataSaveFaildPopupClose
		// exactly.
		failPopup.SetCloseCallBack(gameObject, "OnUserDataSaveFaildPopupClose");
        failPopup.Show();
		showUserDataFailedPopup = false;
		isUserDataFailedPopupOpen = true;
		AnalyticsManager.LogError("UserData:NotEnoughSpace");
	}

	void OnUserDataSaveFailed() {
		// In other scenes the popup is deferred, and OnSceneChanged shows it once Menu or Game
		// loads.
		if (isUserDataFailedPopupOpen) return;
		if (CurrentSceneConvenientForPopup()) {
			ShowUserDataSaveFailPopup();
		} else {
			showUserDataFailedPopup = true;
		}
	}

	void OnUserDataSaveFaildPopupClose() {
		isUserDataFailedPopupOpen = false;
	}

	void OnSceneChanged(string sceneName) {
		if (showUserDataFailedPopup && !isUserDataFailedPopupOpen && CurrentSceneConvenientForPopup()) {
			ShowUserDataSaveFailPopup();
		}
	}

	bool CurrentSceneConvenientForPopup() {
		return (SceneController.currentSceneName == "Menu" || SceneController.currentSceneName == "Game");
	}

	void OnScreenLock() {
		// The indicator is created lazily, and OnWaitIndicatorInvisible clears the reference so
		// the next lock builds a new one.
		if (waitIndicator == null) {
			waitIndicator = Instantiate(waitIndicatorPrefab).GetComponent<WaitIndicator>();
			waitIndicator.transform.localPosition = new Vector3(0, 0, -9.5f);
			waitIndicator.Init(gameObject);
		}
		waitIndicator.Show();
	}

	void OnScreenUnlock() {
		if (waitIndicator == null) return;
		waitIndicator.Hide();
	}

	void OnWaitIndicatorInvisible() {
		waitIndicator = null;
	}

	void OnEnable() {
		EventManager.OnSceneChanged += OnSceneChanged;
		EventManager.OnUserDataSaveFailed += OnUserDataSaveFailed;
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
		GSEventManager.OnScreenLock += OnScreenLock;
		GSEventManager.OnScreenUnlock += OnScreenUnlock;
	}

	void OnDisable() {
		// Both OnDisable and OnDestroy unsubscribe; removing a handler that is not subscribed has
		// no effect in C#.
		UnsubscribeEvent();
	}

	void OnDestroy() {
		UnsubscribeEvent();
	}

	void UnsubscribeEvent() {
		EventManager.OnSceneChanged -= OnSceneChanged;
		EventManager.OnUserDataSaveFailed -= OnUserDataSaveFailed;
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
		GSEventManager.OnScreenLock -= OnScreenLock;
		GSEventManager.OnScreenUnlock -= OnScreenUnlock;
	}

	public static void OnExitGame() {
		Yodo1SDK.Instance.OnExit();
	}

	void DPEventSettingStart() {
		if (DPlusEventManager.isUserHasAppData) {
			DPlusEventManager.ReloadLastDataSaveTarckAndSubmit();
		}
	}

	void DPEventSettingQuit() {
		if (DPlusData.isItPlayGameDPlusing) {
			// The finish count is incremented before both counters are saved to the playGame
			// track.
			DPlusData.Instance.playGameVO.finish_count++;
			DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.finish_count, DPlusData.Instance.playGameVO.finish_count);
			DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.time_play, DPlusData.Instance.playGameVO.time_play);
		}
	}
}
