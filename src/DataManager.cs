/*
 * Keeps one shared store for the current player's saved progress and for the game configuration
 * read from encrypted XML files. The constructor does all of the loading. It first reads launch
 * statistics and data-version markers from PlayerPrefs. It then builds the UserData, RewardManager
 * and StoreOfferManager objects, and loads level data, game settings, audio preferences and local
 * special events in that order. Most public members forward to UserData, then raise EventManager
 * notifications or report to GameAPI and analytics. A downloaded data file is installed in stages:
 * a success callback records its version as waiting, CheckAndUpdateGameData later decrypts, unzips
 * and re-encrypts it, and LoadData then reads it in place of the bundled copy. Item counts,
 * roadblock items, coin-reward and unlimited-energy timers are shared state, and they must be
 * rebuilt whenever the player's UserData is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Ixtefen;
using Cloud;
using I2.Loc;
using iSlash;

public class DataManager
{
    #region Key Values
    
    /// <summary>
    /// PlayerPrefs key for the active player id. The static CurrentPlayerID property reads and
    /// writes the same key, so both paths see one stored value.
    /// </summary>
    private const string currentPlayerIdStoreKey = "CurrentPlayerId";
    /// <summary>
    /// The install time is stored as a decimal string of GMT seconds, because PlayerPrefs has no
    /// long type. The constructor parses it back with long.Parse.
    /// </summary>
    private const string gameInstallTimeKey = "GameInstallTime";
    /// <summary>
    /// Holds the launch counter as a string for the same reason. The constructor increments it once
    /// per DataManager construction, not once per scene.
    /// </summary>
    private const string gameLaunchCountKey = "GameLaunchCount";
    /// <summary>
    /// Comma-separated list of every player id seen on this device. SwitchPlayerId extends it and
    /// GetAllPlayerIds returns the raw string.
    /// </summary>
    private const string playerIdsUsedOnDeviceKey = "PlayerIdsUsedOnDevice";

    private const string lastRecommendedAppVersion = "LastRecommendedAppVersion";
    
    /// <summary>
    /// Version of a downloaded level data file that has finished downloading but is not yet
    /// installed. -1 means nothing is waiting, and the value survives restarts through PlayerPrefs.
    /// </summary>
    private const string waitingToPrepairLevelDataVerKey = "WaitingToPrepairLevelDataVersion";
    /// <summary>
    /// Same waiting marker for the game settings file. It is cleared to -1 by SetNewGameSettings
    /// whether installation succeeded or not.
    /// </summary>
    private const string waitingToPrepairGameSettingsVerKey = "WaitingToPrepairGameSettingsVersion";
    
    /// <summary>
    /// Version of the level data that was last installed from a download. LoadData reads the
    /// downloaded file only while this is greater than the built-in level data version.
    /// </summary>
    private const string lastDownloadedLevelDataVerKey = "LastDownladedLevelDataVersion";
    /// <summary>
    /// Installed-download version for game settings, compared by LoadData with the built-in
    /// settings version.
    /// </summary>
    private const string lastDownloadedGameSettingsVerKey = "LastDownloadedGameSettingsVersion";
    
    private const string remoteNotificationRegisteredOnceKey = "RemoteNotificationRegisteredOnce";
    private const string welcomeSocialPopupLastShowTimeKey = "WelcomeSocialPopupLastShowTime";
    private const string welcomeSocialPopupLastShowedTypeKey = "welcomeSocialPopupLastShowedType";

    /// <summary>
    /// PlayerPrefs flag read and set by isWeiXinNoticeNeedShow; a value above 0 means the notice
    /// was already reported once.
    /// </summary>
    private const string KEY_WEIXIN_NOTICE_DID_SHOW = "key_weixin_notice_did_show";
    /// <summary>
    /// Flag shared by isPlayerFirstPassLevel1, which sets it on first read, and
    /// isKeyPlayerFirstPassLevel1Check, which only reads it.
    /// </summary>
    private const string KEY_IS_PLAYER_FIRST_PASS_LEVEL_1 = "key_is_player_first_pass_level_1";

    /// <summary>
    /// Holds the day number from Utils.GetTimeWithDay at the last launch. InitLastQuitDay compares
    /// it with today's number to detect a new day.
    /// </summary>
    public const string LastQuitDay = "LastQuitDay";
    public const string videoADEngery = "VideoADEngery";
    public const string KeyPlayerIdStoreKey = "CurrentPlayerId";

    /// <summary>
    /// Per-week cap on hard coin rewards, exposed to callers. The matching weekly counter lives in
    /// UserData under weekHardCoinRewardTimes and is reset by UpdataDataEveryWeek.
    /// </summary>
    public const int EachWeekMaxHardCoinRewardTimes = 10;
    /// <summary>
    /// Per-day cap; the daily counter in UserData under todayHardCoinRewardTimes is reset by
    /// UpdataDataEveryDay when InitLastQuitDay sees a new day.
    /// </summary>
    public const int EachDayMaxHardCoinRewardTimes = 10;
    #endregion

    #region Singleton
    
    /// <summary>
    /// Makes InitFirstFrameSettings a one-shot, so repeated calls do not run the version check
    /// again.
    /// </summary>
    private bool _firstFrameSettingsInited = false;
    /// <summary>
    /// Assigned only after the private constructor returns. Code run from inside the constructor
    /// must use the reference it is given (as UserData and the managers receive this), not
    /// Instance.
    /// </summary>
    private static DataManager _instance = null;
    
    // this is used to lock the instance for multithread environment
    private static readonly object padlock = new object();

    /// <summary>
    /// Lazily creates the single manager on first access. That first access does all file loading
    /// and parsing, so it is the expensive one.
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            // Every read takes the lock, so two threads touching Instance for the first time
            // cannot both construct a manager. Later reads pay only the lock cost.
            lock (padlock)
            {
                if (_instance == null)
                {
                    _instance = new DataManager();
                }
                
                return _instance;
            }
        }
    }

    /// <summary>
    /// In-memory copy of the player id stored under currentPlayerIdStoreKey. ChangeCurrentPlayerId
    /// keeps the two in step.
    /// </summary>
    private string _currentPlayerId;
    /// <summary>
    /// The active player's data object. ResetUserData replaces it when switching players, and every
    /// item, level and coin accessor reads through it.
    /// </summary>
    private UserData _userData;
    
    /// <summary>
    /// GMT seconds of the last user data sync. CheckAndUpdateUserData compares it with
    /// basicSettings.userDataMinSyncTime.
    /// </summary>
    private float _lastUserDataSyncTime;

    
    /// <summary>
    /// Points to the same dictionary as _userData.inGameItems, so count changes made through
    /// UserData are visible here without copying. It is reassigned whenever UserData is replaced.
    /// </summary>
    private Dictionary<string, InGameItem> _inGameItems;
    private Dictionary<string, InGameItemSettings> _inGameItemSettings;
    /// <summary>
    /// Cached energy entry from _inGameItems, looked up by the energy key. It is refreshed together
    /// with _inGameItems.
    /// </summary>
    private InGameItem _energyItem;
    /// <summary>
    /// One roadblock item per LevelMode value, built by InitRoadblocks and indexed by
    /// (int)LevelMode.
    /// </summary>
    private InGameItem[] _roadblockItems;

    /// <summary>
    /// Mirrors _userData.currentLevelSetName. The currentLevelSetName setter writes both at once.
    /// </summary>
    private string _currentLevelSetName = Level.mainLevelSetName;
    
    private LevelMode _currentLevelMode;

    /// <summary>
    /// Counts level failures in this run only. It is never persisted and starts at 0 on every
    /// launch.
    /// </summary>
    private int _levelFailCountInThisSession;
    
    private RewardManager _rewardManager;
    private StoreOfferManager _storeOfferManager;
    
    /// <summary>
    /// Parsed levels keyed by level set name. The main set is loaded from the level data file;
    /// special event sets are added by InitSpecialEventData and InitLocalSpecialEventData.
    /// </summary>
    private Dictionary<string, LevelData[]> _levels;
    /// <summary>
    /// Per-set defaults indexed by LevelData.setId. UpdateLevelDataWithSettings merges them into
    /// each level's shape.
    /// </summary>
    private SetSettingsData[] _setSettings;
    private TutorialData[] _tutorialsData;
    
    /// <summary>
    /// Roadblocks per level set. They are first filled from the level data XML, and the main set's
    /// entry is then replaced by SetRoadblockSettings from the extended settings.
    /// </summary>
    private Dictionary<string, RoadblockData[]> _roadblockData;

    private ShapeSettingsData[] _shapePresets;
    
    private DecalData[] _shapeDecals;
    private DecalData[] _shapeBorders;

    private StoreCoinPack[] _coinPacks;
    private HardCoinPurchaseSettings[] _hardCoinSettings;
    private SoftCoinPurchaseSettings[] _softCoinSettings;
    private BossData[] _bosses;
    private BossBoosterSettings _bossBoosterSettings;
    private BossBoosterData[] _bossBoosters;
    private BasicGameSettings _basicSettings;
    private SaveMeSettings _saveMeSettings;

    /// <summary>
    /// Versions parsed from the settings file's versions section by SetSettingsVersions; they are
    /// read-only for callers.
    /// </summary>
    private int _settingsVersion;
    private int _priceDataVersion;
    private int _levelDataVersion;

    /// <summary>
    /// Number of energy slots, computed as the energy item's maxAmount divided by
    /// basicSettings.energyUnit in SetInGameItemSettings.
    /// </summary>
    private int _defaultEnergySlotCount;

    /// <summary>
    /// Booster unlock level per type, parsed from the boosters section. GetBoosterUnlockLevel
    /// returns -1 for types not listed.
    /// </summary>
    private Dictionary<BoosterType, int> _boosterUnlockLevels;
    /// <summary>
    /// Pre-booster unlock levels. UnlockPreboosters walks this table after every completed level.
    /// </summary>
    private Dictionary<BoosterType, int> _preBoosterUnlockLevels;
    private Dictionary<BonusType, int> _bonusUnlockLevels;
    
    private Cloud.CloudSettings _cloudSettings;

    //Special Events
    private List<SpecialEventData> _specialEvents = new List<SpecialEventData>();

    /// <summary>
    /// Version currently being downloaded, or -1 when idle. The download callbacks read it for
    /// their analytics labels, then reset it.
    /// </summary>
    private int downloadingLevelDataVersion = -1;
    private int downloadingGameSettingsVersion = -1;
    
    /// <summary>
    /// Loaded from PlayerPrefs in the constructor, so a file downloaded in an earlier session still
    /// gets installed on the next CheckAndUpdateGameData.
    /// </summary>
    private int _waitingToPrepairLevelDataVersion = -1;
    private int _waitingToPrepairGameSettingsVersion = -1;
    
    /// <summary>
    /// Also restored from PlayerPrefs; LoadData uses it to choose between the downloaded and the
    /// bundled level file.
    /// </summary>
    private int _lastDownloadedLevelDataVersion = -1;
    private int _lastDownloadedGameSettingsVersion = -1;
    
    private bool _appUpdateRecommended = false;
    private bool _appUpdateRequired = false;

    /// <summary>
    /// Set when the user segment changes or the player is switched. CheckAndUpdateGameData then
    /// reloads the settings, and UpdateGameSettings clears the flag.
    /// </summary>
    private bool gameSettingsMustUpdate = false;

    /// <summary>
    /// Names of special events whose asset bundle was not cached or failed to download.
    /// </summary>
    private List<string> failedSpecialEvents = new List<string>();
    
    /// <summary>
    /// GMT seconds of first launch on this device, fixed once written.
    /// </summary>
    private long _gameInstallTime;
    private long _gameLaunchCount;

    /// <summary>
    /// Restored from PlayerPrefs as 0/1; the property setter writes it back.
    /// </summary>
    private bool _remoteNotificationRegisteredOnce;
    /// <summary>
    /// GMT seconds stored as a string, parsed in the constructor; 0 when never shown.
    /// </summary>
    private long _welcomeSocialPopupLastShowTime;

    public int userRetryLevel = -1;
    public int userNextLevel = -1;
    public int testLevel= -1;

    public bool isFirstTimeInMenu;
    public bool isFirstTimeInMap;
    public bool isTutroialNinjaMode;
    #endregion

    #region Constructor

    /// <summary>
    /// Order is significant here. Statistics and version markers come first, then UserData and the
    /// managers (needed by LoadAllData), then loading, then item lookups (which need settings),
    /// then roadblocks (which need items), then event subscriptions and the day and week resets.
    /// </summary>
    private DataManager()
    {
        
        #region Statistics

        // long.Parse throws if the stored string is not a number. The key is only ever written by
        // the line below, with a number.
        if(PlayerPrefs.HasKey(gameLaunchCountKey))
        {
            _gameLaunchCount = long.Parse(PlayerPrefs.GetString(gameLaunchCountKey));
        }
        // The pre-increment means the first launch stores 1. Example: a stored 4 becomes 5, and 5
        // is written back.
        PlayerPrefs.SetString(gameLaunchCountKey, (++_gameLaunchCount).ToString());
        
        if(PlayerPrefs.HasKey(gameInstallTimeKey))
        {
            _gameInstallTime = long.Parse(PlayerPrefs.GetString(gameInstallTimeKey));
        }
        // This covers both a missing key and a stored zero or negative value. The current GMT time
        // is then taken as the install time and persisted.
        if(_gameInstallTime <= 0)
        {
            _gameInstallTime = Utils.GetGMTInSeconds();
            PlayerPrefs.SetString(gameInstallTimeKey, _gameInstallTime.ToString());
        }
        
        #endregion

        // Falls back to the guest player name when no player id was ever stored.
        _currentPlayerId = PlayerPrefs.HasKey(currentPlayerIdStoreKey)? PlayerPrefs.GetString(currentPlayerIdStoreKey): UserData.guestPlayerName;
        
        // Waiting versions survive restarts, so an installation interrupted by quitting is retried
        // at the next CheckAndUpdateGameData.
        _waitingToPrepairLevelDataVersion = PlayerPrefs.HasKey(waitingToPrepairLevelDataVerKey)? PlayerPrefs.GetInt(waitingToPrepairLevelDataVerKey): -1;
        _waitingToPrepairGameSettingsVersion = PlayerPrefs.HasKey(waitingToPrepairGameSettingsVerKey)? PlayerPrefs.GetInt(waitingToPrepairGameSettingsVerKey): -1;
        
        _lastDownloadedLevelDataVersion = PlayerPrefs.HasKey(lastDownloadedLevelDataVerKey)? PlayerPrefs.GetInt(lastDownloadedLevelDataVerKey): -1;
        _lastDownloadedGameSettingsVersion = PlayerPrefs.HasKey(lastDownloadedGameSettingsVerKey)? PlayerPrefs.GetInt(lastDownloadedGameSettingsVerKey): -1;

        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads false.
        _remoteNotificationRegisteredOnce = PlayerPrefs.GetInt(remoteNotificationRegisteredOnceKey) == 1;
        // long.Parse here expects the string written by the welcomeSocialPopupLastShowTime setter.
        _welcomeSocialPopupLastShowTime = PlayerPrefs.HasKey(welcomeSocialPopupLastShowTimeKey)? long.Parse(PlayerPrefs.GetString(welcomeSocialPopupLastShowTimeKey)): 0;

        // UserData must exist before LoadAllData. LoadGameSettings passes _userData.segments to
        // LoadData, and SetLocalSpecialEventSettings writes event data into it.
        _userData = new UserData(_currentPlayerId, this);
        
        // RewardManager must exist before LoadMainLevels, which hands it the level reward and
        // timed level reward nodes.
        _rewardManager = new RewardManager(this);
        _storeOfferManager = new StoreOfferManager(this);

        
        
        // Fills _levels, all settings arrays, the audio flags and the local special events.
        LoadAllData();

        // Items can only be created once _inGameItemSettings has been parsed by LoadGameSettings
        // inside LoadAllData.
        _userData.InitInGameItems(_inGameItemSettings);

        _inGameItems = _userData.inGameItems;
        // The dictionary indexer throws KeyNotFoundException if the settings define no item under
        // the energy key.
        _energyItem = GetInGameItem(InGameItemKeys.GetEnergyKey());
        
        // Restores the last played set and mode from the player's saved data.
        _currentLevelSetName = userData.currentLevelSetName;
        _currentLevelMode = _userData.currentLevelMode;

        _lastUserDataSyncTime = Utils.GetGMTInSeconds();

        // UserData's own id can differ from the one read from PlayerPrefs; this makes PlayerPrefs
        // follow UserData.
        ChangeCurrentPlayerId(_userData.playerId);
        
        // Needs _inGameItems, assigned above, because each roadblock is an in-game item.
        InitRoadblocks();
        
        // Subscriptions to static events last as long as the singleton. ResetUserData keeps them,
        // because the handlers always read the current fields.
        EventManager.OnUserDataChanged += OnUserDataChanged;
        EventManager.OnUserSegmentChanged += OnSegmentDataChanged;
        EventManager.OnTimerIsUp += OnTimerIsUp;
        
        // The day check runs before the week check; both reset the AdManager video counters when
        // they trigger.
        InitLastQuitDay();
        InitLastQuitWeek();
    }
    /// <summary>
    /// Reading this property has a side effect. The first read on a device returns true and records
    /// the flag, and every later read returns false, so callers should read it once per decision.
    /// </summary>
    public bool isWeiXinNoticeNeedShow
    {
        get
        {
            int didShow = PlayerPrefs.GetInt(KEY_WEIXIN_NOTICE_DID_SHOW, 0);
            if (didShow > 0)
            {
                return false;
            }
            else
            {
                PlayerPrefs.SetInt(KEY_WEIXIN_NOTICE_DID_SHOW, 1);
                return true;
            }
        }
    }

    /// <summary>
    /// Same read-once pattern. Only the first read ever returns true, and that read sets the flag
    /// that isKeyPlayerFirstPassLevel1Check reports.
    /// </summary>
    public bool isPlayerFirstPassLevel1
    {
        get
        {
            int didPass = PlayerPrefs.GetInt(KEY_IS_PLAYER_FIRST_PASS_LEVEL_1, 0);
            if (didPass  > 0)
            {
                return false;
            }
            else
            {
                PlayerPrefs.SetInt(KEY_IS_PLAYER_FIRST_PASS_LEVEL_1, 1);
                return true;
            }
        }
    }
    /// <summary>
    /// Read-only view of the same flag. It turns true once isPlayerFirstPassLevel1 has been read,
    /// and it never writes anything.
    /// </summary>
    public bool isKeyPlayerFirstPassLevel1Check
    {
        get
        {
            int didPass = PlayerPrefs.GetInt(KEY_IS_PLAYER_FIRST_PASS_LEVEL_1, 0);
            if (didPass  > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// True until AddUserLaunchTime has run for this player's data.
    /// </summary>
    public bool isUserFirstLaunch
    {
        get
        {
            return _userData.launchGameTimes == 0;
        }
    }

    /// <summary>
    /// Raises launchGameTimes only from 0 to 1, so through this method the counter works as a
    /// first-launch flag.
    /// </summary>
    public void AddUserLaunchTime()
    {
        if (_userData.launchGameTimes == 0)
        {
            _userData.launchGameTimes++;
        }
    }

    /// <summary>
    /// Meant for the first frame; the guard flag makes later calls return at once.
    /// </summary>
    public void InitFirstFrameSettings()
    {
        if (_firstFrameSettingsInited)
        {
            return;
        }
        _firstFrameSettingsInited = true;
        
        #region Version Check for changes
        
        CheckVersionChanges();
        
        #endregion
    }

    /// <summary>
    /// System.Version throws on strings it cannot parse. A missing or older stored version is
    /// replaced by the bundle version, while a stored version newer than the bundle (a downgrade)
    /// is left unchanged.
    /// </summary>
    private void CheckVersionChanges()
    {
        string lastPlayedVersion = _userData.lastPlayedGameVersion;
        if(lastPlayedVersion == null || new Version(lastPlayedVersion) < new Version(BundleInfo.version))
        {
            _userData.SetLastPlayedVersion(BundleInfo.version);
        }
    }
    
    /// <summary>
    /// Levels load before settings because SetRoadblockSettings, run during settings loading, only
    /// replaces the main set's roadblock entry that LoadMainLevels created. Local special events
    /// then read specialEventSettings, and the final merge needs _setSettings.
    /// </summary>
    private void LoadAllData()
    {
        Debug.Log("==============LoadAllData=============");
        LoadMainLevels();
        LoadGameSettings();
        LoadUserSettings();
        LoadLocalSpecialEvents();
        
        UpdateAllLevelDataWithSettings();
    }
    #endregion

    #region UserData

    public UserData userData
    {
        get
        {
            return _userData;
        }
    }
    
    /// <summary>
    /// Writes the player's data through UserData.Save, which the many save=false calls in this
    /// class rely on to persist their batched changes.
    /// </summary>
    public void SaveUserData()
    {
        _userData.Save();
    }
    #endregion
    
    #region CurrentPlayerId

    public string currentPlayerId
    {
        get
        {
            return _currentPlayerId;
        }
    }
    
    /// <summary>
    /// Skips identical ids. It writes PlayerPrefs without calling PlayerPrefs.Save, so the id
    /// reaches disk at the next flush.
    /// </summary>
    private void ChangeCurrentPlayerId(string playerId)
    {
        if(_currentPlayerId == playerId)
        {
            return;
        }
        _currentPlayerId = playerId;
        PlayerPrefs.SetString(currentPlayerIdStoreKey, playerId);
    }
    
    /// <summary>
    /// Returns false for a null or empty id without changing anything. Otherwise it adopts the id,
    /// records it in the device list and flushes PlayerPrefs.
    /// </summary>
    private bool SwitchPlayerId(string playerId)
    {
        if(string.IsNullOrEmpty(playerId))
        {
            return false;
        }
        
        ChangeCurrentPlayerId(playerId);
        
        string playerIds = PlayerPrefs.GetString(playerIdsUsedOnDeviceKey);
        // The device list is only extended when a non-empty list is already stored.
        if(!string.IsNullOrEmpty(playerIds))
        {
            var separators = new char[] {','};
            // RemoveEmptyEntries drops empty items. Example: a stored ",a,,b" yields a and b, and
            // switching to c stores ",a,,b,c".
            string[] idsArr = playerIds.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var playerExists = false;
            // Exact, case-sensitive comparison, so "Abc" and "abc" count as two different players.
            for(var i = 0; i < idsArr.Length; i++)
            {
                if(idsArr[i] == playerId)
                {
                    playerExists = true;
                    break;
                }
            }
            if(!playerExists)
            {
                playerIds = playerIds + "," + playerId;
                PlayerPrefs.SetString(playerIdsUsedOnDeviceKey, playerIds);
            }
            Debug.Log("User Already Exists:" + playerExists);
        }
        
        // save all to disk
        PlayerPrefs.Save();
        return true;
    }
    
    public string GetAllPlayerIds()
    {
        return PlayerPrefs.GetString(playerIdsUsedOnDeviceKey);
    }
    #endregion
    
    #region UserData Backup & Sync

    /// <summary>
    /// Compares the stored id with the manager's own _userData. When they differ, it takes the id
    /// from the UserData carried by the event.
    /// </summary>
    private void OnUserDataChanged(UserData userData)
    {
        if(_currentPlayerId != _userData.playerId)
        {
            ChangeCurrentPlayerId(userData.playerId);
        }
    }
    /// <summary>
    /// Segment changes can alter which settings apply, so the reload is deferred to the next
    /// CheckAndUpdateGameData.
    /// </summary>
    private void OnSegmentDataChanged()
    {
        gameSettingsMustUpdate = true;
    }

    /// <summary>
    /// Syncs only once the configured minimum interval has passed. Example: interval 300, last sync
    /// at 1000, now 1301 gives 301 &gt; 300, so UpdateUserData runs; at 1300 it does not.
    /// </summary>
    public void CheckAndUpdateUserData()
    {
        if (_basicSettings.userDataMinSyncTime < Utils.GetGMTInSeconds() - _lastUserDataSyncTime)
        {
            UpdateUserData();
        }
    }

    private bool UpdateUserData()
    {
        bool success = true;
        if (success)
        {
            _lastUserDataSyncTime = Utils.GetGMTInSeconds();
        }

        return success;
    }
    #endregion

    #region Coins
    
    public int hardCoin
    {
        get
        {
            return _userData.hardCoin;
        }
        set
        {
            SetHardCoin(value);
        }
    }
    
    /// <summary>
    /// Negative values are clamped to 0, so SetHardCoin(-5) stores 0. The change event fires only
    /// when the stored value actually changes; save=false lets a caller batch several changes
    /// before one save.
    /// </summary>
    public void SetHardCoin(int count, bool save=true)
    {
        count = Mathf.Max(count, 0);
        if(_userData.hardCoin != count)
        {
            _userData.SetHardCoin(count, save);
            EventManager.HardCoinCountChanged();
        }
    }
    
    /// <summary>
    /// Reading goes straight to UserData. Writing goes through SetSoftCoin, so the += and -= used
    /// across this class clamp at 0 and save immediately.
    /// </summary>
    public int softCoin
    {
        get
        {
            return _userData.softCoin;
        }
        set
        {
            SetSoftCoin(value);
        }
    }
    
    /// <summary>
    /// Same clamp-and-notify rule as SetHardCoin, raising SoftCoinCountChanged instead.
    /// </summary>
    public void SetSoftCoin(int count, bool save=true)
    {
        count = Mathf.Max(count, 0);
        if(_userData.softCoin != count)
        {
            _userData.SetSoftCoin(count, save);
            EventManager.SoftCoinCountChanged();
        }
    }
    #endregion
    
    #region Energy

    public InGameItem energyItem
    {
        get
        {
            return _energyItem;
        }
    }
    
    public int defaultEnergySlotCount
    {
        get
        {
            return _defaultEnergySlotCount;
        }
    }
    
    /// <summary>
    /// Energy gifts received from friends that have not yet been moved into the energy item.
    /// </summary>
    public int collectedEnergyCount
    {
        get
        {
            return _userData.collectedEnergyCount;
        }
    }
    
    /// <summary>
    /// The count -1 means all gifts. The amount moved is limited by free slots, each slot holding
    /// energyUnit energy. Example: 5 gifts, max 25, current 15, unit 5 gives (25-15)/5 = 2 slots,
    /// so energy becomes 25, 3 gifts remain, and 2 is returned.
    /// </summary>
    public int UseCollectedEnergy(int count=-1)
    {
        count = count == -1? _userData.collectedEnergyCount: Mathf.Min(_userData.collectedEnergyCount, count);
        // Integer division rounds down, so a partly free slot does not count. If energy is already
        // above max, the result is negative and nothing is used.
        int availableSpace = (_energyItem.settings.maxAmount - _energyItem.count) / _basicSettings.energyUnit;
        int c = Mathf.Min(count, availableSpace);
        if(c > 0)
        {
            // The gift counter is reduced by whole gifts used. filledCount is the energy actually
            // added, as reported by ChangeInGameItemCount.
            int filledCount = ChangeInGameItemCount(_energyItem, energyItem.count + (c * _basicSettings.energyUnit));
            _userData.collectedEnergyCount -= c;
            
            AnalyticsManager.LogEvent("Social:Energy:GiftUsed", (float)c);
            if(filledCount > 0)
            {
                AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.Energy, filledCount, AnalyticsManager.ResourceItemType.Gift, "Friend");
            }
        }
        return c;
    }
    
    /// <summary>
    /// Adds to the stored gift count with no upper limit. The energy item itself only changes when
    /// UseCollectedEnergy is called.
    /// </summary>
    public void EnergyReceivedFromFriend(int count)
    {
        _userData.collectedEnergyCount += count;
        EventManager.EnergyReceivedFromFriend(count);
    }

    #endregion

    #region In Game Items

    public Dictionary<string, InGameItemSettings> inGameItemSettings
    {
        get
        {
            return _inGameItemSettings;
        }
    }
    
    /// <summary>
    /// Rebuilds the settings table from the inGameItems section. Dictionary.Add throws if two items
    /// share a key. An empty list logs an error and keeps the previous table.
    /// </summary>
    private void SetInGameItemSettings(XmlNodeList itemList)
    {
        if(itemList.Count == 0)
        {
            Debug.LogError("InGameItem Settings XML is empty!");
            return;
        }
        
        _inGameItemSettings = new Dictionary<string, InGameItemSettings>(itemList.Count);
        for (int i = 0; i < itemList.Count; i++)
        {
            InGameItemSettings itemData = new InGameItemSettings(itemList[i]);
            _inGameItemSettings.Add(itemData.key, itemData);
        }
        
        string energyKey = InGameItemKeys.GetEnergyKey();
        if(_inGameItemSettings.ContainsKey(energyKey))
        {
            // Uses _basicSettings, which LoadGameSettings parses before this section. Example:
            // maxAmount 25 with energyUnit 5 gives 5 slots.
            _defaultEnergySlotCount = _inGameItemSettings[energyKey].maxAmount / _basicSettings.energyUnit;
        }
    }
    
    /// <summary>
    /// The indexer throws for unknown names; GetUserinGameItem is the variant that returns null.
    /// </summary>
    public InGameItem GetInGameItem(string name)
    {
        return _inGameItems[name];
    }
    
    /// <summary>
    /// Clamps the request to 0..maxAmount, where a maxAmount of 0 or less means no cap. It keeps
    /// the refill clock consistent with the new count, saves by default, and returns the change
    /// (new minus old), or 0 when nothing changed.
    /// </summary>
    public int ChangeInGameItemCount(InGameItem item, int count, bool save=true)
    {
        InGameItemSettings itemSettings = item.settings;
        int maxValue = itemSettings.maxAmount;
        if(count < 0)
        {
            count = 0;
        }
        Debug.Log("item [ " + item.settings.name + " ] Count: " + item.count + " / " + maxValue);
        // For the Energy item, capping is skipped while it already holds more than its max, so
        // energy above the cap is not cut back. Example: max 25, count 30, request 35 stays 35; a
        // request of 28 from count 20 becomes 25.
        if (item.count <= maxValue || item.settings.key != "Energy")
        {
            if(maxValue > 0 && count > maxValue)
            {
                count = maxValue;
            }
        }
        
        int previousCount = item.count;
        // An unchanged count returns before anything is written, so no save happens in that case.
        if(previousCount == count)
        {
            return 0;
        }
        
        InGameItemTimeCost timeCost = itemSettings.timeCost;

        long fillStartTime = item.fillStartTime;
        
        // The refill clock starts when the count drops below the auto-fill limit with no clock
        // running, and it stops (0) once the count reaches that limit.
        int autoFillMax = timeCost.maxAutoFillCount;
        if(timeCost.autoFillEnabled && fillStartTime == 0 && count < autoFillMax)
        {
            fillStartTime = Utils.GetGMTInSeconds();
        }else if(fillStartTime > 0 && count >= autoFillMax)
        {
            fillStartTime = 0;
        }
        
        _userData.SetInGameItem(item, count, fillStartTime, false, save);

        return count - previousCount;
    }
    
    public void FillAllInGameItems()
    {
        foreach(InGameItem item in _inGameItems.Values)
        {
            FillInGameItem(item, false);
        }
        _userData.Save();
    }
    
    public int FillInGameItem(InGameItem item)
    {
        return FillInGameItem(item, true);
    }
    
    /// <summary>
    /// Converts the time passed since fillStartTime into whole refill steps. Each step takes
    /// timeCost.amount seconds and adds itemCount items, and the item stops at maxAutoFillCount.
    /// </summary>
    private int FillInGameItem(InGameItem item, bool save)
    {
        InGameItemTimeCost timeCost = item.settings.timeCost;
        int count = item.count;
        int maxAutoFillCount = timeCost.maxAutoFillCount;
        int amount = timeCost.amount;
        // There is nothing to refill when refilling is disabled, the item is already at its
        // auto-fill limit, or the step length is 0 (which would also divide by zero below).
        if(!timeCost.autoFillEnabled || count >= maxAutoFillCount || amount == 0)
        {
            return 0;
        }
        
        long fillStartTime = item.fillStartTime;
        long current = Utils.GetGMTInSeconds();
        long timeDiff = current - fillStartTime;
        if(timeDiff < amount)
        {
            return 0;
        }
        
        int fillingCount = timeCost.itemCount;
        // Example: step length 300 s, 1 item per step, started at 1000, now 1950 gives 950 / 300 =
        // 3 steps, so 3 items are added.
        int fillCount = ((int)(timeDiff / amount)) * fillingCount;
        int newItemCount = count + fillCount;
        long newFillStartTime = 0;
        if(newItemCount >= maxAutoFillCount)
        {
            newItemCount = maxAutoFillCount;
        }else{
            // The clock moves forward by whole steps only, so leftover time carries over.
            // Continuing the example from count 1: the new count is 4, the new start is 1000 +
            // 300*3 = 1900, and the next item comes at 2200.
            newFillStartTime = fillStartTime + (amount * (fillCount / fillingCount));
        }

        _userData.SetInGameItem(item, newItemCount, newFillStartTime, false, save);
        
        return newItemCount - count;
    }
    
    /// <summary>
    /// Pays with the coin type of the chosen cost and adds cost.itemCount items. It returns false,
    /// changing nothing, when the cost is 0 or less or the balance is too small.
    /// </summary>
    public bool PurchaseInGameItem(InGameItem item, bool specialCost)
    {
        InGameItemCost cost = specialCost? item.settings.specialCost: item.settings.cost;
        int coinCost = cost.cost;
        
        if(coinCost > 0)
        {
            if(cost.coinType == CoinType.Hard)
            {
                if(coinCost <= _userData.hardCoin)
                {
                    // The coin change is written with save=false. The following
                    // ChangeInGameItemCount, which saves by default, persists it together with the
                    // item count.
                    SetHardCoin(_userData.hardCoin - coinCost, false);
                }else{
                    return false;
                }
            }else{
                if(coinCost <= _userData.softCoin)
                {
                    SetSoftCoin(_userData.softCoin - coinCost, false);
                }else{
                    return false;
                }
            }
            
            ChangeInGameItemCount(item, item.count + cost.itemCount);
            return true;
        }
        return false;
    }
    #endregion
    
    #region Roadblocks
    /// <summary>
    /// Creates one roadblock item per LevelMode value, looked up by the key InGameItemKeys builds
    /// for that mode. A missing key throws KeyNotFoundException.
    /// </summary>
    private void InitRoadblocks()
    {
        Array roadblockArr = Enum.GetValues(typeof(LevelMode));
        
        _roadblockItems = new InGameItem[roadblockArr.Length];
        
        for(int i = 0; i < roadblockArr.Length; i++)
        {
            _roadblockItems[i] = _inGameItems[InGameItemKeys.GetRoadblockKey((LevelMode)roadblockArr.GetValue(i))];
        }
    }
    
    public InGameItem GetRoadblockItem(LevelMode levelMode)
    {
        // Indexes by the enum's numeric value, which matches the array only if LevelMode values
        // run 0, 1, 2… in declaration order, the same order InitRoadblocks used.
        return _roadblockItems[(int)levelMode];
    }
    
    /// <summary>
    /// GameAPI is told only when UserData reports a new unlock, and it receives the prefixed
    /// roadblock id. The extra Save here runs whenever save is true.
    /// </summary>
    public bool RoadblockUnlocked(LevelMode levelMode, string roadblockId, string unlockReason, bool save=true)
    {
        Debug.LogWarning("RoadblockUnlocked");
        bool unlocked = _userData.RoadblockUnlocked(levelMode, roadblockId, save);
        if(unlocked)
        {
            GameAPI.Instance.RoadBlockUnlocked(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId), unlockReason);
        }
        
        if(save)
        {
            userData.Save();
        }

        return unlocked;
    }
    
    public bool IsRoadblockUnlocked(string roadblockId, LevelMode levelMode)
    {
        return _userData.IsRoadblockUnlocked(levelMode, roadblockId);
    }
    
    public List<string> GetRoadblockFriendPasses(string roadblockId, LevelMode levelMode)
    {
        return _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
    }
    
    /// <summary>
    /// A roadblock counts as full at exactly three friend passes; a null list counts as not full.
    /// </summary>
    public bool IsRoadblockPassFull(string roadblockId, LevelMode levelMode)
    {
        List<string> friends = _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
        return friends != null && friends.Count == 3;
    }
    
    // called from cloud when a player passes the roadblock
    private void RoadblockPassReceivedFromFriend(string roadblockIdWithPrefix, string friendFacebookId)
    {
    }
    
    /// <summary>
    /// Only the main level set is handled. Other sets, or a main set with no roadblock table,
    /// return immediately.
    /// </summary>
    public void UpdateRoadblocks(string levelSetName, LevelMode levelMode, bool save = true)
    {
        if(levelSetName != Level.mainLevelSetName)
        {
            return;
        }
        if(_roadblockData == null || !_roadblockData.ContainsKey(levelSetName))
        {
            return;
        }
        
        int stars = GetLevelStarCount(levelSetName, levelMode);
        bool starsChanged = false;
    }
    
    /// <summary>
    /// Linear search by id. It returns null when the set has no roadblock table or the id is not in
    /// it.
    /// </summary>
    public RoadblockData GetRoadblockData(string levelSetName, string roadblockId)
    {
        if(_roadblockData == null || !_roadblockData.ContainsKey(levelSetName))
        {
            return null;
        }
        
        foreach(RoadblockData roadblock in _roadblockData[levelSetName])
        {
            if(roadblock.id == roadblockId)
            {
                return roadblock;
            }
        }
        return null;
    }
    
    #endregion

    #region Levels
    
    /// <summary>
    /// Level progress queries all go through UserData, keyed by set name, mode and level number.
    /// </summary>
    public LevelProgressData GetUserLevelProgress(string levelSetName, LevelMode levelMode, int levelNumber)
    {
        return _userData.LevelProgress(levelSetName, levelMode, levelNumber);
    }
    
    public List<LevelProgressData> GetUserLevelsProgress(string levelSetName, LevelMode levelMode)
    {
        return _userData.LevelProgress(levelSetName, levelMode);
    }
    
    public int GetLastFinishedLevel(string levelSetName, LevelMode levelMode)
    {
        return _userData.LastFinishedLevel(levelSetName, levelMode);
    }
    
    /// <summary>
    /// The current level is one past the last finished level, capped at the set size. Example: last
    /// finished 12 of 50 gives 13, last finished 50 gives 50, and an unknown set gives 0.
    /// </summary>
    public int GetCurrentLevel(string levelSetName, LevelMode levelMode)
    {
        return Mathf.Min(userData.LastFinishedLevel(levelSetName, levelMode) + 1, GetTotalLevelCount(levelSetName));
    }
    
    public bool IsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode)
    {
        return _userData.IsCurrentLevelJustUnlocked(levelSetName, levelMode);
    }
    
    public void ClearCurrentLevelJustUnlockFlag(string levelSetName, LevelMode levelMode)
    {
        _userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, false, true);
    }
    
    public bool IsLastUnlockedChest(string levelSetName, LevelMode levelMode, int level)
    {
        return _userData.IsLastUnlockedChest(levelSetName, levelMode, level);
    }
    
    public void SetLastUnlockedChest(string levelSetName, LevelMode levelMode, int level, bool save=true)
    {
        _userData.SetLastUnlockedChest(levelSetName, levelMode, level, save);
    }
    
    /// <summary>
    /// 0 for a set that was never loaded.
    /// </summary>
    public int GetTotalLevelCount(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName)? _levels[levelSetName].Length: 0;
    }
    
    /// <summary>
    /// Sums stars over every progress record of the set and mode; no records gives 0.
    /// </summary>
    public int GetLevelStarCount(string levelSetName, LevelMode levelMode)
    {
        List<LevelProgressData> levelProgresses = _userData.LevelProgress(levelSetName, levelMode);
        int starCount = 0;
        if(levelProgresses != null)
        {
            foreach(LevelProgressData levelProgress in levelProgresses)
            {
                starCount += levelProgress.stars;
            }
        }
        return starCount;
    }
    
    /// <summary>
    /// Compares only the Casual and Ninja modes.
    /// </summary>
    public int highestLastFinishedLevelInAllModes(string levelSetName)
    {
        return Mathf.Max(GetLastFinishedLevel(levelSetName, LevelMode.Casual), GetLastFinishedLevel(levelSetName, LevelMode.Ninja));
    }
    
    public int HighestCurrentLevelInAllModes(string levelSetName)
    {
        return Mathf.Max(GetCurrentLevel(levelSetName, LevelMode.Casual), GetCurrentLevel(levelSetName, LevelMode.Ninja));
    }
    
    /// <summary>
    /// A level counts as finished when it is at or below the last finished level, which assumes
    /// levels are finished in order.
    /// </summary>
    public bool IsLevelFinished(string levelSetName, LevelMode levelMode, int level)
    {
        return _userData.LastFinishedLevel(levelSetName, levelMode) >= level;
    }
    
    /// <summary>
    /// In the main set, Casual is always open and Ninja needs Casual progress of at least
    /// ninjaModeMinLevel (example: minimum 20, Casual at 19 gives false). Other sets need a known
    /// special event whose minLevel is at or below the best main-set progress.
    /// </summary>
    public bool IsLevelModeAvailable(string levelSetName, LevelMode levelMode)
    {
        if(levelSetName == Level.mainLevelSetName)
        {
            if(levelMode == LevelMode.Ninja)
            {
                return _userData.LastFinishedLevel(levelSetName, LevelMode.Casual) >= _basicSettings.ninjaModeMinLevel;
            }
            return true;
        }else
        {
            SpecialEventData specialEvent = GetSpecialEvent(levelSetName);
            if(specialEvent != null)
            {
                return (specialEvent.minLevel <= highestLastFinishedLevelInAllModes(Level.mainLevelSetName));
            }
        }
        return false;
    }
    
    /// <summary>
    /// The per-level fail count only grows while the level is unfinished and is written with
    /// save=false, so it reaches storage at the next UserData save. The session counter counts
    /// every failure, including replays.
    /// </summary>
    public void LevelFail(string levelSetName, LevelMode levelMode, int level)
    {
        if(!IsLevelFinished(levelSetName, levelMode, level))
        {
            int failCount = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level) + 1;
            _userData.SetFailCountBeforeFinishLevel(levelSetName, levelMode, level, failCount, false);
            GameAPI.Instance.LevelFailed(levelSetName, levelMode, level, failCount);
        }
        _levelFailCountInThisSession++;
    }

    /// <summary>
    /// Every step writes with save=false, and one _userData.Save follows them all, so progress,
    /// coins, pre-booster unlocks and roadblocks are persisted together.
    /// </summary>
    public void LevelComplete(string levelSetName, LevelMode levelMode, int level, int score, int stars, int softRewards)
    {
        bool isNewLevel = SetLastFinishedLevel(levelSetName, levelMode, level, false);

        _userData.SetLevelsProgress(levelSetName, levelMode, level, score, stars, false);
        
        SetSoftCoin(softCoin + softRewards, false);
        
        UnlockPreboosters(level, false);
        
        UpdateRoadblocks(levelSetName, levelMode, false);
        _userData.Save();
        
        if(isNewLevel)
        {
            // Only a first-time completion reports how many failures came before it.
            AnalyticsManager.LevelFailCountBeforeComplete(levelSetName, levelMode, level, _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level));
        }
        
        // -1 tells GameAPI that this completion was a replay of an already finished level.
        long failCountBeforeComplete = -1;
        if(isNewLevel){
            failCountBeforeComplete = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level);
        }
        
        GameAPI.Instance.LevelComplete(levelSetName, levelMode, level, stars, score, softRewards, failCountBeforeComplete);
    }

    /// <summary>
    /// Ignores empty set names, levels of 0 or less, and levels not beyond the stored last finished
    /// level, returning false. Otherwise it records the level and returns true.
    /// </summary>
    private bool SetLastFinishedLevel(string levelSetName, LevelMode levelMode, int level, bool save=true)
    {
        if(string.IsNullOrEmpty(levelSetName) || level <= 0 || _userData.LastFinishedLevel(levelSetName, levelMode) >= level)
        {
            return false;
        }
        
        _userData.SetLastFinishedLevel(levelSetName, levelMode, level, false);
        
        int currentLevel = GetCurrentLevel(levelSetName, levelMode);
        // The just-unlocked flag is set only when a next level exists. Example: in a 50-level set,
        // finishing 49 makes 50 current and sets the flag; finishing 50 leaves the current level
        // at 50 and does not.
        if(currentLevel > level)
        {
            _userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, true, false);
        }
        
        if(save)
        {
            _userData.Save();
        }
        
        return true;
    }
    
    public int levelFailCountInThisSession
    {
        get
        {
            return _levelFailCountInThisSession;
        }
    }
    
    /// <summary>
    /// The setter ignores equal values and otherwise writes the field and UserData in one chained
    /// assignment.
    /// </summary>
    public string currentLevelSetName
    {
        get
        {
            return _currentLevelSetName;
        }
        set
        {
            if(_currentLevelSetName == value)
            {
                return;
            }
            _userData.currentLevelSetName = _currentLevelSetName = value;
        }
    }
    
    /// <summary>
    /// Same pattern for the mode, saved on UserData by assignment.
    /// </summary>
    public LevelMode currentLevelMode
    {
        get
        {
            return _currentLevelMode;
        }
        set
        {
            if(_currentLevelMode == value)
            {
                return;
            }
            _userData.currentLevelMode = _currentLevelMode = value;
        }
    }
    
    public bool isNinjaLevelsTutorialShowed
    {
        get
        {
            return _userData.isNinjaLevelsTutorialShowed;
        }
        set
        {
            _userData.isNinjaLevelsTutorialShowed = value;
        }
    }
    
   
    public bool userDidSpendMoney
    {
        get
        {
            return _userData.didSpendMoney;
        }
        set
        {
            _userData.didSpendMoney = value;
        }
    }

    #endregion

    #region Bonus Touch Reminder
    
    public int bonusMissCountForReminder
    {
        get
        {
            return _userData.bonusMissCountForReminder;
        }
    }
    
    /// <summary>
    /// Bonus reminder counters live on UserData; save controls whether they are written at once.
    /// </summary>
    public void SetBonusMissCountForReminder(int count, bool save)
    {
        userData.SetBonusMissCountForReminder(count, save);
    }
    
    public int bonusTouchReminderStartCountForNewBonuses
    {
        get
        {
            return _userData.bonusTouchReminderStartCountForNewBonuses;
        }
    }
    
    
    public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save)
    {
        userData.SetBonusTouchReminderStartCountForNewBonuses(count, save);
    }
    
    #endregion

    #region Boosters
    
    /// <summary>
    /// Always reports to GameAPI, passing the booster item's firstStartAmount. It throws if no
    /// in-game item exists for the booster's key.
    /// </summary>
    public void BoosterUnlocked(BoosterType type, bool save=true)
    {
        _userData.BoosterUnlocked(type, save);
        GameAPI.Instance.BoosterUnlocked(type.ToString(), GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount);
    }

    public bool IsBoosterUnlocked(BoosterType type)
    {
        return _userData.IsBoosterUnlocked(type);
    }

    public List<BoosterType> unlockedBoosters
    {
        get
        {
            return _userData.unlockedBoosters;
        }
    }

    #endregion

    #region Pre Boosters

    public void PreBoosterUnlocked(BoosterType type, bool save=true)
    {
        _userData.PreBoosterUnlocked(type, save);
        // The UserData prefix keeps pre-booster reports apart from booster reports, which share
        // the same GameAPI call.
        GameAPI.Instance.BoosterUnlocked(UserData.preBossterPrefix + type.ToString(), GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount);
    }

    public bool IsPreBoosterUnlocked(BoosterType type)
    {
        return _userData.IsPreBoosterUnlocked(type);
    }

    public List<BoosterType> unlockedPreBoosters
    {
        get
        {
            return _userData.unlockedPreBoosters;
        }
    }

    #endregion
    
    #region Bonuses
    
    /// <summary>
    /// When a bonus is newly unlocked and the unlocked count is still within
    /// bonusTutorialMaxRestartCountForNewUnlockedBonus, the bonus touch tutorial is reset. Example:
    /// limit 3, unlocking the 3rd resets it, the 4th does not, and a limit of 0 never resets.
    /// </summary>
    public void BonusUnlocked(BonusType type, bool save=true)
    {
        // The unlock is written with save=false so that it and the tutorial reset are persisted by
        // the single Save below.
        var newlyUnlocked = _userData.BonusUnlocked(type, false);
        
        if(newlyUnlocked)
        {
            int bonusTutorialMaxRestartCountForNewUnlockedBonus = _basicSettings.bonusTutorialMaxRestartCountForNewUnlockedBonus;
            if(bonusTutorialMaxRestartCountForNewUnlockedBonus > 0 && _userData.unlockedBonuses.Count <= bonusTutorialMaxRestartCountForNewUnlockedBonus)
            {
                // reset tutorial if bonus is still new
                ResetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH, false);
            }
        }
        
        if(save)
        {
            _userData.Save();
        }
        
        // GameAPI is told on every call, even when the bonus was already unlocked.
        GameAPI.Instance.BonusesUnlocked(type.ToString());
    }

    public bool IsBonusUnlocked(BonusType type)
    {
        return _userData.IsBonusUnlocked(type);
    }

    public List<BonusType> unlockedBonuses
    {
        get
        {
            return _userData.unlockedBonuses;
        }
    }
    
    #endregion
    
    #region Tutorials
    
    /// <summary>
    /// Returns UserData's result for the completion; that result and the save behaviour are
    /// UserData's.
    /// </summary>
    public bool TutorialCompleted(string tutorialName, bool save = true)
    {
        return _userData.TutorialCompleted(tutorialName, save);
    }
    
    public bool IsTutorialCompleted(string tutorialName)
    {
          return _userData.IsTutorialCompleted(tutorialName);
    }
    
    public void ResetTutorial(string tutorialName, bool save=true)
    {
        _userData.ResetTutorial(tutorialName, save);
    }

    #endregion
    
    #region Settings

    public string playerGender
    {
        get
        {
            return _userData.playerGender;
        }
    }
    
    public void SetPlayerGender(string gender, bool save=true)
    {
        _userData.SetPlayerGender(gender, save);
    }

    #endregion

    #region User Statistics
    
    /// <summary>
    /// Usage counters are kept on UserData; SetStatisticsData writes them.
    /// </summary>
    public int BonusUseCount(BonusType bonusType)
    {
        return _userData.BonusUseCount(bonusType);
    }
    
    public void BonusUsed(BonusType bonusType)
    {
        _userData.BonusUsed(bonusType);
    }
    
    public int BoosterUseCount(BoosterType boosterType)
    {
        return _userData.BoosterUseCount(boosterType);
    }
    
    public void BoosterUsed(BoosterType boosterType)
    {
        _userData.BoosterUsed(boosterType);
    }
    
    public void SetStatisticsData(bool save=true)
    {
        _userData.SetStatisticsData(save);
    }
    
    #endregion
    
    #region Music & Sound

    private bool _isSoundEnabled = true;
    
    /// <summary>
    /// The setter writes PlayerPrefs as 1/0 without flushing and raises SoundStatusChanged only on
    /// an actual change.
    /// </summary>
    public bool isSoundEnabled
    {
        get
        {
            return _isSoundEnabled;
        }
        set
        {
            if(_isSoundEnabled == value)
            {
                return;
            }
            _isSoundEnabled = value;
            PlayerPrefs.SetInt("SoundEnabled", value? 1: 0);
            EventManager.SoundStatusChanged(value);
        }
    }
    
    private bool _isMusicEnabled = true;
    
    /// <summary>
    /// Same pattern as sound, persisted under MusicEnabled.
    /// </summary>
    public bool isMusicEnabled
    {
        get
        {
            return _isMusicEnabled;
        }
        set
        {
            if(_isMusicEnabled == value)
            {
                return;
            }
            _isMusicEnabled = value;
            PlayerPrefs.SetInt("MusicEnabled", value? 1: 0);
            EventManager.MusicStatusChanged(value);
        }
    }
    #endregion
    
    #region Notifications
    private bool _isReminderNotificationsEnabled = true;
    
    /// <summary>
    /// Persisted under ReminderNotificationsEnabled; no event is raised for this one.
    /// </summary>
    public bool isReminderNotificationsEnabled
    {
        get
        {
            return _isReminderNotificationsEnabled;
        }
        set
        {
            if(_isReminderNotificationsEnabled == value)
            {
                return;
            }
            _isReminderNotificationsEnabled = value;
            PlayerPrefs.SetInt("ReminderNotificationsEnabled", value? 1: 0);
        }
    }
    #endregion

    /// <summary>
    /// A missing key means enabled, and any stored value other than 1 means disabled. The fields
    /// are set directly, so no change events fire at load.
    /// </summary>
    private void LoadUserSettings()
    {
        _isSoundEnabled = (PlayerPrefs.HasKey("SoundEnabled")? PlayerPrefs.GetInt("SoundEnabled") == 1? 1: 0: 1) == 1;
        _isMusicEnabled = (PlayerPrefs.HasKey("MusicEnabled")? PlayerPrefs.GetInt("MusicEnabled") == 1? 1: 0: 1) == 1;
        _isReminderNotificationsEnabled = (PlayerPrefs.HasKey("ReminderNotificationsEnabled")? PlayerPrefs.GetInt("ReminderNotificationsEnabled") == 1? 1: 0: 1) == 1;
    }

    #region Loading
    
    public TutorialData[] tutorialsData
    {
        get
        {
            return _tutorialsData;
        }
    }
    
    public RewardManager rewardManager
    {
        get
        {
            return _rewardManager;
        }
    }
    
    public StoreOfferManager storeOfferManager
    {
        get
        {
            return _storeOfferManager;
        }
    }

    /// <summary>
    /// Tries the downloaded copy under Data/ when local-only mode is off and the installed download
    /// is newer than the built-in version. It falls back to the encrypted bundled resource, returns
    /// null if both fail to load or parse, and applies segments last.
    /// </summary>
    private XmlDocument LoadData(string filename, Dictionary<string, string> segments=null)
    {
        XmlDocument doc = null;

        // Any file name that does not contain the level data name is treated as game settings when
        // choosing which version pair to compare.
        bool isLevelDataFile = filename.Contains(Config.levelDataFilename);
        
        if(!Config.FORCE_TO_USE_LOCAL_GAME_DATA && doc == null)
        {
            //Load local file that is downloaded
            if((isLevelDataFile && _lastDownloadedLevelDataVersion > BundleInfo.builtInLevelDataVersion) ||
                (!isLevelDataFile && _lastDownloadedGameSettingsVersion > BundleInfo.builtInGameSettingsVersion))
            {
                // Example: built-in level version 3 and installed download 5 reads the downloaded
                // file; if it is missing or does not parse, the bundled copy below is used
                // instead.
                string fileContent = FileUtils.LoadEncryptedFile("Data/" + filename, UserDData.GP22());
                if(fileContent != null)
                {
                    doc = CreateXMLDocument(fileContent);
                }
            }
        }

        if(doc == null)
        {
            //Local file loading
            string fileContent = FileUtils.LoadEncryptedResources("Data/" + filename, UserDData.GP22());
            if(fileContent != null)
            {
                doc = CreateXMLDocument(fileContent);
            }
        }
        
        if(doc == null)
        {
            //XML file not exist
            Debug.LogError("File Corrupted: " + filename);
            return null;
        }
        
        // Segmentation runs on the parsed document before any section is read, so every setter
        // sees the segmented values.
        if(segments != null)
        {
            Segmentation.SegmentDocument(doc, segments);
        }
        return doc;
    }
    
    /// <summary>
    /// Levels are reloaded before settings so that the roadblock replacement inside the settings
    /// load finds the fresh main set entry.
    /// </summary>
    public void UpdateGameData()
    {
        UpdateLevels();
        UpdateGameSettings();
    }

    /// <summary>
    /// Replaces only the main level set. Its tutorials, roadblocks and level rewards come from the
    /// same document. A missing file or an empty level list returns false and keeps the previous
    /// data.
    /// </summary>
    private bool LoadMainLevels()
    {
        XmlDocument doc = LoadData(Config.levelDataFilename);
        if(doc == null)
        {
            return false;
        }
        
        XmlNodeList levelNodes = doc.GetElementsByTagName("level");
        if(levelNodes.Count == 0)
        {
            Debug.LogError("Main Level Data XML is empty!");
            return false;
        }
        
        var versionList = doc.GetElementsByTagName("version");
        if(versionList != null && versionList.Count > 0)
        {
            // The version tag is optional, but when present its text must be an integer or
            // int.Parse throws.
            _levelDataVersion = int.Parse(versionList[0].InnerText);
        }

        // Levels beyond Config.TotalLevel in the file are ignored. Example: 120 nodes with a limit
        // of 100 keeps the first 100.
        int levelCount = Mathf.Min(levelNodes.Count, Config.TotalLevel);
        if(_levels == null)
        {
            _levels = new Dictionary<string, LevelData[]>();
        }
        
        LevelData[] levelDataArry = new LevelData[levelCount];
        for(int i = 0; i < levelCount; i++)
        {
            levelDataArry[i] = new LevelData(levelNodes[i].ChildNodes);
        }
        
        _levels[Level.mainLevelSetName] = levelDataArry;
        
        Debug.Log("Level Count [" + Level.mainLevelSetName + "]:" + levelCount);
        
        XmlNodeList tutorialNodes = doc.GetElementsByTagName("tutorialData");
        XmlNodeList roadblockNodes = doc.GetElementsByTagName("roadblock");
        XmlNodeList levelRewardNodes = doc.GetElementsByTagName("levelReward");
        XmlNodeList timedLevelRewardNodes = doc.GetElementsByTagName("timedLevelReward");

        SetTutorials(tutorialNodes);
        SetRoadblocks(Level.mainLevelSetName, roadblockNodes);
        _rewardManager.SetLevelRewards(Level.mainLevelSetName, levelRewardNodes);
        _rewardManager.SetTimedLevelRewards(Level.mainLevelSetName, timedLevelRewardNodes);
        return true;
    }
    
    /// <summary>
    /// Keeps only entries that parsed a name. An empty list logs a warning and keeps the previous
    /// tutorials.
    /// </summary>
    private void SetTutorials(XmlNodeList tutorials)
    {
        int tutorialCount = tutorials.Count;
        if(tutorialCount == 0)
        {
            Debug.LogWarning("Tutorial XML is empty!");
            return;
        }
        
        List<TutorialData> tutorialsList = new List<TutorialData>();
        for(int i = 0; i < tutorialCount; i++)
        {
            TutorialData tutorialData = new TutorialData(tutorials[i]);
            if(tutorialData != null && tutorialData.name != null)
            {
                tutorialsList.Add(tutorialData);
            }
        }
        
        _tutorialsData = tutorialsList.ToArray();
    }
    
    /// <summary>
    /// Entries without an id are dropped, and the set's roadblock array is replaced as a whole.
    /// </summary>
    private void SetRoadblocks(string levelSetName, XmlNodeList roadblocks)
    {
        int roadblockCount = roadblocks.Count;
        if(roadblockCount == 0)
        {
            Debug.LogWarning("Roadblocks XML is empty!");
            return;
        }
        
        List<RoadblockData> roadblockList = new List<RoadblockData>();
        for(int i = 0; i < roadblockCount; i++)
        {
            RoadblockData data = new RoadblockData(roadblocks[i]);
            if(data != null && data.id != null)
            {
                roadblockList.Add(data);
            }
        }
        
        if(_roadblockData == null)
        {
            _roadblockData = new Dictionary<string, RoadblockData[]>();
        }
        
        _roadblockData[levelSetName] = roadblockList.ToArray();
    }
    
    /// <summary>
    /// Setting XmlResolver to null stops XmlDocument from fetching external DTDs or entities. A
    /// parse error returns null so LoadData can try its next source.
    /// </summary>
    private XmlDocument CreateXMLDocument(string xmlText)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.LoadXml(xmlText);
        }catch(Exception e)
        {
            Debug.LogWarning("XML Parse Error: " + e);
            return null;
        }

        return doc;
    }
    
    /// <summary>
    /// Re-merges set settings into every loaded level set, special events included. It must run
    /// after both _levels and _setSettings are filled.
    /// </summary>
    private void UpdateAllLevelDataWithSettings()
    {
        if(_levels == null)
        {
            return;
        }
        
        foreach(string levelSetName in _levels.Keys)
        {
            UpdateLevelDataWithSettings(levelSetName);
        } 
    }
    
    /// <summary>
    /// A presetIdRaw of -1 means the level inherits the set's preset. A null meshSettingsRaw takes
    /// a fresh copy of the set's mesh settings; otherwise the level's own values are merged with
    /// the set's.
    /// </summary>
    private void UpdateLevelDataWithSettings(string levelSetName)
    {
        if(_levels == null || !_levels.ContainsKey(levelSetName))
        {
            return;
        }
        
        foreach(LevelData levelData in _levels[levelSetName])
        {
            LevelShapeData shapeData = levelData.shape;
            // setId indexes _setSettings directly, so every level's setId must fall inside the
            // parsed setSettings list or this throws.
            SetSettingsData setData = _setSettings[levelData.setId];
            
            shapeData.presetId = shapeData.presetIdRaw == -1? setData.shapePresetId: shapeData.presetIdRaw;
            shapeData.meshSettings = shapeData.meshSettingsRaw == null? new MeshCreatorSettings(setData.meshSettings): MeshCreatorSettings.Merge(shapeData.meshSettingsRaw, setData.meshSettings);
        }
    }
    
    public LevelData[] GetLevels(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName)? _levels[levelSetName]: null;
    }
    
    /// <summary>
    /// Level numbers are 1-based. Example: with 50 levels, 50 reads index 49 and 51 returns null; 0
    /// or a negative number gives a negative index and throws.
    /// </summary>
    public LevelData GetLevelData(string levelSetName, int levelNumber)
    {
        if(!_levels.ContainsKey(levelSetName))
        {
            return null;
        }
        LevelData[] levelsArr = _levels[levelSetName];
        if(levelsArr.Length < levelNumber)
        {
            return null;
        }
        return levelsArr[levelNumber - 1];
    }
    
    public bool HasLevelSet(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName);
    }

    /// <summary>
    /// Only the main set is rebuilt; special event sets keep their data. LevelDataChanged fires
    /// afterwards.
    /// </summary>
    private void UpdateLevels()
    {
        LoadMainLevels();
        UpdateLevelDataWithSettings(Level.mainLevelSetName);
        
        EventManager.LevelDataChanged();
    }
    
    /// <summary>
    /// Every section tag is required. For a missing tag the node list indexer gives null, and the
    /// following ChildNodes access throws.
    /// </summary>
    private bool LoadGameSettings()
    {
        XmlDocument doc = LoadData(Config.gameSettingsFilename, _userData.segments);
        if(doc == null)
        {
            return false;
        }

        // Runs before the sections below are read. It indexes the inGameItems nodes for quick
        // items, applies the extended settings, passes the document by reference to OnlineParams,
        // and starts the reward and energy timers.
        UpdateGameSettings(ref doc);
        
        XmlNodeList versionNodes = doc.GetElementsByTagName("versions")[0].ChildNodes;
        SetSettingsVersions(versionNodes);

        XmlNodeList basicSettingsNodes = doc.GetElementsByTagName("basicSettings")[0].ChildNodes;
        // Basic settings must be parsed before the item settings, because the energy slot count
        // divides by basicSettings.energyUnit.
        SetBasicSettings(basicSettingsNodes);
        
        XmlNodeList saveMeSettingsNodes = doc.GetElementsByTagName("saveMe")[0].ChildNodes;
        SetSaveMeSettings(saveMeSettingsNodes);

        XmlNodeList itemSettingList = doc.GetElementsByTagName("inGameItems")[0].ChildNodes;
        SetInGameItemSettings(itemSettingList);
        
        XmlNodeList bossNodes = doc.GetElementsByTagName("bosses")[0].ChildNodes;
        SetBossSettings(bossNodes);
        
        XmlNode bossBoosterNode = doc.GetElementsByTagName("bossBoosters")[0];
        SetBossBooster(bossBoosterNode);
        
        XmlNodeList coinNodes = doc.GetElementsByTagName("coins")[0].ChildNodes;
        SetCoinPacks(coinNodes);
        
        XmlNodeList boosterNodes = doc.GetElementsByTagName("boosters")[0].ChildNodes;
        SetBoosterSettings(boosterNodes);
        
        XmlNodeList preBoosterNodes = doc.GetElementsByTagName("preBoosters")[0].ChildNodes;
        SetPreBoosterSettings(preBoosterNodes);
        
        XmlNodeList bonusNodes = doc.GetElementsByTagName("bonuses")[0].ChildNodes;
        SetBonusSettings(bonusNodes);
        
        XmlNodeList cloudNodes = doc.GetElementsByTagName("cloud")[0].ChildNodes;
        SetCloudSettings(cloudNodes);
        
        XmlNodeList setNodes = doc.GetElementsByTagName("setSettings")[0].ChildNodes;
        SetLevelSetSettings(setNodes);
        
        XmlNodeList shapeNodes = doc.GetElementsByTagName("shapeSettings")[0].ChildNodes;
        SetShapeSettings(shapeNodes);

        XmlNodeList rewardNodes = doc.GetElementsByTagName("rewards")[0].ChildNodes;
        _rewardManager.SetRewards(rewardNodes);

        return true;
    }
    
    /// <summary>
    /// Reloads and re-merges the settings, clears the pending-reload flag and notifies listeners.
    /// </summary>
    private void UpdateGameSettings()
    {
        LoadGameSettings();
        UpdateAllLevelDataWithSettings();
        gameSettingsMustUpdate = false;

        EventManager.GameSettingsChanged();
    }

    /// <summary>
    /// Only events whose bundle is already cached are downloaded. The rest are recorded in
    /// failedSpecialEvents, and every event is still added to the list.
    /// </summary>
    private void LoadSpecialEvents()
    {
        List<SpecialEventUserData> userData = _userData.specialEvents;
        if(userData == null || userData.Count == 0)
        {
            return;
        }
        foreach(SpecialEventUserData eventUserData in userData)
        {
            SpecialEventData specialEvent = new SpecialEventData(eventUserData.eventName, null, 0, eventUserData.minLevel, eventUserData.startTime, eventUserData.endTime);
            string url = eventUserData.url;
            int version = eventUserData.version;
            if(!string.IsNullOrEmpty(url) && AssetBundleManager.IsAssetBundleCached(url, version))
            {
                specialEvent.downloadingUrl = url;
                specialEvent.downloadingVersion = version;
                AssetBundleManager.DownloadAssetBundle(url, version, OnEventAssetLoaded, OnEventAssetLoadFail);
            }else{
                failedSpecialEvents.Add(specialEvent.eventName);
            }
            _specialEvents.Add(specialEvent);
        }
    }
    
    /// <summary>
    /// Finds the event by the URL and version it was downloading, turns them into its loaded URL
    /// and version, then builds its level set.
    /// </summary>
    private void OnEventAssetLoaded(string url, int version)
    {
        SpecialEventData specialEvent = GetSpecialEvent(url, version);
        if(specialEvent != null)
        {
            specialEvent.downloadingUrl = null;
            specialEvent.downloadingVersion = 0;
            specialEvent.url = url;
            specialEvent.version = version;
            InitSpecialEventData(specialEvent);
        }
    }
    
    /// <summary>
    /// A failed download clears both the downloading and the loaded URL and version, and records
    /// the event name as failed.
    /// </summary>
    private void OnEventAssetLoadFail(string url, int version)
    {
        SpecialEventData specialEvent = GetSpecialEvent(url, version);
        if(specialEvent != null)
        {
            specialEvent.downloadingUrl = null;
            specialEvent.downloadingVersion = 0;
            specialEvent.url = null;
            specialEvent.version = 0;
            failedSpecialEvents.Add(specialEvent.eventName);
        }
    }
    
    /// <summary>
    /// Disables all events when UserData lists none and disables events no longer listed. New
    /// events are added and queued for download, and existing ones get time updates and a download
    /// when their version differs.
    /// </summary>
    private void UpdateSpecialEvents()
    {
        List<SpecialEventUserData> userData = _userData.specialEvents;
        if(userData == null || userData.Count == 0)
        {
            foreach(SpecialEventData specialEvent in _specialEvents)
            {
                specialEvent.SetEnabled(false);
            }
            return;
        }
        bool eventChanged = false;
        
        if(_specialEvents != null)
        {
            foreach(SpecialEventData specialEvent in _specialEvents)
            {
                if(_userData.GetSpecialEvent(specialEvent.eventName) == null)
                {
                    specialEvent.SetEnabled(false);
                }
            }
        }
        
        Dictionary<string, int> downloadEventList = new Dictionary<string, int>();
        
        foreach(SpecialEventUserData eventUserData in userData)
        {
            string eventName = eventUserData.eventName;
            SpecialEventData specialEvent = GetSpecialEvent(eventUserData.eventName);
            if(specialEvent == null)
            {
                specialEvent = new SpecialEventData(eventName, null, 0, eventUserData.minLevel, eventUserData.startTime, eventUserData.endTime);
                _specialEvents.Add(specialEvent);
                // Dictionary.Add throws if the same event name appears twice, so event names in
                // UserData must be unique.
                downloadEventList.Add(eventName, 0);
                eventChanged = true;
            }else
            {
                if(specialEvent.startTime != eventUserData.startTime || specialEvent.endTime != eventUserData.endTime)
                {
                    specialEvent.UpdateTime(eventUserData.startTime, eventUserData.endTime);
                    eventChanged = true;
                }
                
                // A download is queued only when the new version is neither being downloaded nor
                // already loaded. Example: loaded 2, downloading 0, new 3 queues it; new 2 does
                // not.
                if(specialEvent.downloadingVersion != eventUserData.version && specialEvent.version != eventUserData.version)
                {
                    downloadEventList.Add(eventName, specialEvent.version);
                    eventChanged = true;
                }
                specialEvent.SetEnabled(true);
            }
        }
        
        // The change event fires only when at least one event was queued for download; a pure time
        // change raises nothing.
        if(downloadEventList.Count > 0 && eventChanged)
        {
            EventManager.SpecialEventsChanged();
        }
    }

    /// <summary>
    /// Builds a level set named after the event from its downloaded assets, capped at
    /// Config.TotalLevel, merges set settings, and registers its rewards. Corrupt assets log an
    /// error and add nothing.
    /// </summary>
    private void InitSpecialEventData(SpecialEventData specialEvent)
    {
        if(specialEvent == null)
        {
            return;
        }
        string setName = specialEvent.eventName;
        XmlNodeList levelDataList;
        XmlNodeList levelRewardList;
        XmlNodeList timedLevelRewardList;
        bool success = specialEvent.InitAssets(out levelDataList, out levelRewardList, out timedLevelRewardList);
        if(!success)
        {
            Debug.LogError(setName + " Assets are corrupted!");
            return;
        }
        
        if(_levels == null)
        {
            _levels = new Dictionary<string, LevelData[]>();
        }
        
        int levelCount = Mathf.Min(levelDataList.Count, Config.TotalLevel);
        LevelData[] levelDataArry = new LevelData[levelCount];
        for(int i = 0; i < levelCount; i++)
        {
            levelDataArry[i] = new LevelData(levelDataList[i].ChildNodes);
        }
        
        _levels[setName]= levelDataArry;
        UpdateLevelDataWithSettings(setName);
        
        _rewardManager.SetLevelRewards(setName, levelRewardList);
        _rewardManager.SetTimedLevelRewards(setName, timedLevelRewardList);
    }
    
    public List<SpecialEventData> specialEvents
    {
        get
        {
            return _specialEvents;
        }
    }
    
    /// <summary>
    /// Linear search by event name; null when not found.
    /// </summary>
    public SpecialEventData GetSpecialEvent(string eventName)
    {
        if(_specialEvents == null)
        {
            return null;
        }
        foreach(SpecialEventData eventData in _specialEvents)
        {
            if(eventData.eventName == eventName)
            {
                return eventData;
            }
        }
        return null;
    }

    /// <summary>
    /// Both the URL and the version must match, so a callback for an older version of the same URL
    /// finds no event.
    /// </summary>
    private SpecialEventData GetSpecialEvent(string downloadUrl, int downloadVersion)
    {
        if(string.IsNullOrEmpty(downloadUrl))
        {
            return null;
        }
        foreach(SpecialEventData eventData in _specialEvents)
        {
            if(eventData.downloadingUrl == downloadUrl && eventData.downloadingVersion == downloadVersion)
            {
                return eventData;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Only settings and price children are read, and each must hold an integer.
    /// </summary>
    private void SetSettingsVersions(XmlNodeList nodeList)
    {
        if(nodeList.Count == 0)
        {
            Debug.LogError("Version XML is empty!");
            return;
        }
        
        foreach(XmlNode node in nodeList)
        {
            string nodeName = node.Name;
            if(nodeName == "settings")
            {
                _settingsVersion = int.Parse(node.InnerText);
            }else if(nodeName == "price")
            {
                _priceDataVersion = int.Parse(node.InnerText);
            }
        }
    }
    
    public int settingsVersion
    {
        get
        {
            return _settingsVersion;
        }
    }
    
    public int priceDataVersion
    {
        get
        {
            return _priceDataVersion;
        }
    }

    public int levelDataVersion
    {
        get
        {
            return _levelDataVersion;
        }
    }
    
    /// <summary>
    /// An empty section logs an error and keeps the previous BasicGameSettings, which may still be
    /// null on first load.
    /// </summary>
    private void SetBasicSettings(XmlNodeList nodeList)
    {
        if(nodeList.Count == 0)
        {
            Debug.LogError("Basic Settings XML is empty!");
            return;
        }
        _basicSettings = new BasicGameSettings(nodeList);
    }
    
    public BasicGameSettings basicSettings
    {
        get
        {
            return _basicSettings;
        }
    }

    private void SetSaveMeSettings(XmlNodeList nodeList)
    {
        if(nodeList.Count == 0)
        {
            Debug.LogError("SaveMe Settings XML is empty!");
            return;
        }
        _saveMeSettings = new SaveMeSettings(nodeList);
    }

    public SaveMeSettings saveMeSettings
    {
        get
        {
            return _saveMeSettings;
        }
    }

    /// <summary>
    /// Each entry's position in the XML becomes its set id, the index that levels' setId values
    /// refer to.
    /// </summary>
    private void SetLevelSetSettings(XmlNodeList levelSetList)
    {
        if(levelSetList.Count == 0)
        {
            Debug.LogError("Set Settings XML is empty!");
            return;
        }

        _setSettings = new SetSettingsData[levelSetList.Count];

        for(var i = 0; i < levelSetList.Count; i++)
        {
            _setSettings[i] = new SetSettingsData(levelSetList[i].ChildNodes);
        }
    }
    
    public SetSettingsData[] setSettings
    {
        get
        {
            return _setSettings;
        }
    }

    public SetSettingsData GetSetSettings(int setId)
    {
        return _setSettings[setId];
    }
    
    /// <summary>
    /// Reads presets, decals and borders in document order. An empty one of these logs an error and
    /// ends the method, leaving any list that comes after it unparsed.
    /// </summary>
    private void SetShapeSettings(XmlNodeList shapeList)
    {
        if(shapeList.Count == 0)
        {
            Debug.LogError("Shape Settings List XML is Empty!");
            return;
        }
        
        foreach(XmlNode node in shapeList)
        {
            string listName = node.Name;
            if(listName == "presets")
            {
                XmlNodeList presetList = node.ChildNodes;
                if(presetList.Count == 0)
                {
                    Debug.LogError("Shape Preset XML is Empty!");
                    return;
                }
                _shapePresets = new ShapeSettingsData[presetList.Count];
                for(var i = 0; i < presetList.Count; i++)
                {
                    _shapePresets[i] = new ShapeSettingsData(presetList[i].ChildNodes);
                }
            }
            else if(listName == "decals")
            {
                XmlNodeList decalList = node.ChildNodes;
                if(decalList.Count == 0)
                {
                    Debug.LogError("Shape Decal XML is Empty!");
                    return;
                }
                _shapeDecals = new DecalData[decalList.Count];
                for(var i = 0; i < decalList.Count; i++)
                {
                    _shapeDecals[i] = new DecalData(decalList[i].ChildNodes);
                }
            }
            else if(listName == "borders")
            {
                XmlNodeList borderList = node.ChildNodes;
                if(borderList.Count == 0)
                {
                    Debug.LogError("Shape Border XML is Empty!");
                    return;
                }
                _shapeBorders = new DecalData[borderList.Count];
                for(var i = 0; i < borderList.Count; i++)
                {
                    _shapeBorders[i] = new DecalData(borderList[i].ChildNodes);
                }
            }
        }
    }
    
    public ShapeSettingsData[] shapePresets
    {
        get
        {
            return _shapePresets;
        }
    }
    
    /// <summary>
    /// A negative id returns null; an id beyond the array throws.
    /// </summary>
    public ShapeSettingsData GetShapeSettings(int presetId)
    {
        if(presetId < 0)
        {
            return null;
        }
        return _shapePresets[presetId];
    }

    public DecalData[] shapeDecals
    {
        get
        {
            return _shapeDecals;
        }
    }
    
    public DecalData GetShapeDecalData(int id)
    {
        if(id < 0)
        {
            return null;
        }
        return _shapeDecals[id];
    }
    
    public DecalData[] shapeBorders
    {
        get
        {
            return _shapeBorders;
        }
    }
    
    public DecalData GetShapeBorderData(int id)
    {
        if(id < 0)
        {
            return null;
        }
        return _shapeBorders[id];
    }
    
    /// <summary>
    /// Entries whose type parsed as None are dropped, so _bosses can be shorter than the XML list.
    /// </summary>
    private void SetBossSettings(XmlNodeList bossList)
    {
        int bossCount = bossList.Count;
        if(bossCount == 0)
        {
            Debug.LogError("Boss Settings XML is empty!");
            return;
        }
        List<BossData> bossesList = new List<BossData>(bossCount);
        for(int i = 0; i < bossCount; i++)
        {
            BossData boss = new BossData(bossList[i]);
            if(boss.type != BossType.None)
            {
                bossesList.Add(boss);
            }
        }
        _bosses = bossesList.ToArray();
    }
    
    /// <summary>
    /// The individual boosters come from the children and the shared settings from the parent node
    /// itself.
    /// </summary>
    private void SetBossBooster(XmlNode boosterNode)
    {
        XmlNodeList boosterList = boosterNode.ChildNodes;
        
        if(boosterList.Count == 0)
        {
            Debug.LogError("Boss Booster Settings XML is empty!");
            return;
        }
        _bossBoosters = new BossBoosterData[boosterList.Count];
        
        for(int i = 0; i < boosterList.Count; i++)
        {
            _bossBoosters[i] = new BossBoosterData(boosterList[i]);
        }

        _bossBoosterSettings = new BossBoosterSettings(boosterNode);
    }
    
    /// <summary>
    /// Linear search by boss type; null if no entry has that type.
    /// </summary>
    public BossData GetBoss(BossType type)
    {
        foreach(BossData boss in _bosses)
        {
            if(boss.type == type)
            {
                return boss;
            }
        }
        return null;
    }
    
    public BossData[] bosses
    {
        get
        {
            return _bosses;
        }
    }
    
    public BossBoosterData[] bossBoosters
    {
        get
        {
            return _bossBoosters;
        }
    }
    
    public BossBoosterSettings bossBoosterSettings
    {
        get
        {
            return _bossBoosterSettings;
        }
    }
    
    /// <summary>
    /// Hard packs and soft packs go into one array in XML order. An empty hard or soft list logs an
    /// error and returns before the array is assigned, keeping the previous packs.
    /// </summary>
    private void SetCoinPacks(XmlNodeList coinList)
    {
        if(coinList.Count == 0)
        {
            Debug.LogError("Coin Settings XML is Empty");
            return;
        }
        
        List<StoreCoinPack> coinPackList = new List<StoreCoinPack>();
        foreach(XmlNode list in coinList)
        {
            string packs = list.Name;
            if(packs == "hardCoinPacks")
            {
                XmlNodeList hardCoins = list.ChildNodes;
                
                if(hardCoins.Count == 0)
                {
                    Debug.LogError("Hard Coin XML is Empty");
                    return;
                }
                for(var i = 0; i < hardCoins.Count; i++)
                {
                    coinPackList.Add(new StoreCoinPack(CoinType.Hard, hardCoins[i]));
                }
            }else if(packs == "softCoinPacks")
            {
                XmlNodeList softCoins = list.ChildNodes;
                
                if(softCoins.Count == 0)
                {
                    Debug.LogError("Soft Coin XML is Empty");
                    return;
                }
                
                for(var i = 0; i < softCoins.Count; i++)
                {
                    coinPackList.Add(new StoreCoinPack(CoinType.Soft, softCoins[i]));
                }
            }
        }
        _coinPacks = coinPackList.ToArray();
    }
    
    public StoreCoinPack[] coinPacks
    {
        get
        {
            return _coinPacks;
        }
    }
    
    /// <summary>
    /// A null or empty id returns null without searching.
    /// </summary>
    public StoreCoinPack GetCoinPack(string packId)
    {
        if(!string.IsNullOrEmpty(packId))
        {
            foreach(StoreCoinPack storeCoinPack in coinPacks)
            {
                if(storeCoinPack.id == packId)
                {
                    return storeCoinPack;
                }
            }
        }
        return null;
    }
    
    public HardCoinPurchaseSettings[] hardCoinSettings
    {
        get
        {
            return _hardCoinSettings;
        }
    }

    public SoftCoinPurchaseSettings[] softCoinSettings
    {
        get
        {
            return _softCoinSettings;
        }
    }
    
    /// <summary>
    /// Each child's name is mapped to a BoosterType and its first child's text is parsed as the
    /// unlock level. Unknown names are ignored, and a repeated type keeps the last value.
    /// </summary>
    private void SetBoosterSettings(XmlNodeList boosterList)
    {
        if(boosterList.Count == 0)
        {
            Debug.LogError("Booster List XML is Empty!");
            return;
        }
        
        _boosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
        foreach(XmlNode list in boosterList)
        {
            BoosterType type = Booster.GetType(list.Name);
            if(type != BoosterType.None)
            {
                _boosterUnlockLevels[type] = int.Parse(list.FirstChild.InnerText);
            }
        }
    }
    
    /// <summary>
    /// Returns -1 when the table is missing or the type is not listed.
    /// </summary>
    public int GetBoosterUnlockLevel(BoosterType type)
    {
        return _boosterUnlockLevels == null || !_boosterUnlockLevels.ContainsKey(type)? -1: _boosterUnlockLevels[type];
    }
    
    private void SetPreBoosterSettings(XmlNodeList boosterList)
    {
        if(boosterList.Count == 0)
        {
            Debug.LogError("PreBooster List XML is Empty!");
            return;
        }
        
        _preBoosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
        foreach(XmlNode list in boosterList)
        {
            BoosterType type = Booster.GetType(list.Name);
            if(type != BoosterType.None)
            {
                _preBoosterUnlockLevels[type] = int.Parse(list.FirstChild.InnerText);
            }
        }
    }
    
    /// <summary>
    /// Unlike the booster lookup, a type missing from a loaded table throws KeyNotFoundException.
    /// </summary>
    public int GetPreBoosterUnlockLevel(BoosterType type)
    {
        return _preBoosterUnlockLevels == null? -1: _preBoosterUnlockLevels[type];
    }
    
    /// <summary>
    /// Unlocks every pre-booster whose level is at or below the level just completed. Example: with
    /// Bomb at 5 and Shield at 10, completing level 7 unlocks Bomb only, and replaying level 3
    /// unlocks nothing.
    /// </summary>
    private void UnlockPreboosters(int lastFinishedLevel, bool save=true)
    {
        foreach(KeyValuePair<BoosterType, int> pair in _preBoosterUnlockLevels)
        {
            if(pair.Value <= lastFinishedLevel && !IsPreBoosterUnlocked(pair.Key))
            {
                PreBoosterUnlocked(pair.Key, save);
            }
        }
    }
    
    private void SetBonusSettings(XmlNodeList bonusList)
    {
        if(bonusList.Count == 0)
        {
            Debug.LogError("Bonus List XML is Empty!");
            return;
        }
        
        _bonusUnlockLevels = new Dictionary<BonusType, int>(bonusList.Count);
        foreach(XmlNode list in bonusList)
        {
            BonusType type = Bonus.GetType(list.Name);
            if(type != BonusType.None)
            {
                _bonusUnlockLevels[type] = int.Parse(list.FirstChild.InnerText);
            }
        }
    }
    
    public int GetBonusUnlockLevel(BonusType type)
    {
        return _bonusUnlockLevels == null? -1: _bonusUnlockLevels[type];
    }
    
    public CloudSettings cloudSettings
    {
        get
        {
            return _cloudSettings;
        }
    }
    
    /// <summary>
    /// Float values are parsed with the invariant culture, so "1.5" reads the same on a device
    /// whose locale uses a comma.
    /// </summary>
    private void SetCloudSettings(XmlNodeList nodeList)
    {
        if (nodeList.Count == 0)
        {
            Debug.LogError("Clound Settings List XML is Empty!");
            return;
        }
        
        XmlNode removeNode = null;
        bool removeAtEndOfLesson = false;
        _cloudSettings = new CloudSettings();
        foreach(XmlNode node in nodeList)
        {
            string nodeName = node.Name;
            if(nodeName == "speed")
            {
                _cloudSettings.speed = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "slowDownSpeed")
            {
                _cloudSettings.slowDownSpeed = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "cloudsBaseScale")
            {
                _cloudSettings.cloudsBaseScale = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "maxCloudScale")
            {
                _cloudSettings.maxCloudScale = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "minCloudScale")
            {
                _cloudSettings.minCloudScale = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "motherCloudAlpha")
            {
                _cloudSettings.motherCloudAlpha = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "minChildCloudAlpha")
            {
                _cloudSettings.minChildCloudAlpha = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "maxChildCloudAlpha")
            {
                _cloudSettings.maxChildCloudAlpha = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "removeEndOfLevel")
            {
                removeNode = node;
                removeAtEndOfLesson = node.Attributes.GetNamedItem("enabled").Value == "1";
            }
        }
        
        // When removeEndOfLevel has enabled="1", the appear and reappear times come from that
        // node's children; otherwise they come from the top-level cloud list.
        if(removeAtEndOfLesson)
        {
            _cloudSettings.removeAtEndOfLevel = true;
            SetCloudTimeSettings(removeNode.ChildNodes, ref _cloudSettings);
        }else{
            _cloudSettings.removeAtEndOfLevel = false;
            SetCloudTimeSettings(nodeList, ref _cloudSettings);
        }
    }
    
    /// <summary>
    /// Reads only the six timing fields, leaving the fields set by the caller unchanged.
    /// </summary>
    private void SetCloudTimeSettings(XmlNodeList nodeList, ref CloudSettings settings)
    {
        foreach(XmlNode node in nodeList)
        {
            string nodeName = node.Name;
            if(nodeName == "minAppearTime")
            {
                settings.minAppearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "maxAppearTime")
            {
                settings.maxAppearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "minReappearTime")
            {
                settings.minReappearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "maxReappearTime")
            {
                settings.maxReappearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "minAfterWindAppearTime")
            {
                settings.minAfterWindAppearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }else if(nodeName == "maxAfterWindAppearTime")
            {
                settings.maxAfterWindAppearTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// A finished level data download is only marked as waiting, with its version persisted.
    /// Installation happens later in CheckAndUpdateGameData, and NewLevelDataReady lets listeners
    /// know.
    /// </summary>
    private void OnLevelDataDownloadSuccess(string filename)
    {
        SetWaitingToPrepairLevelDataVersion(downloadingLevelDataVersion);
        AnalyticsManager.LogEvent("GameData:LevelData:DownloadCompleted:Ver" + downloadingLevelDataVersion);
        downloadingLevelDataVersion = -1;
        EventManager.NewLevelDataReady();
    }
    
    /// <summary>
    /// A failed download leaves the waiting marker unchanged and only frees the downloading slot.
    /// </summary>
    private void OnLevelDataDownloadFail(string filename)
    {
        AnalyticsManager.LogError("GameData:LevelData:DownloadFailed:Ver" + downloadingLevelDataVersion);
        downloadingLevelDataVersion = -1;
    }
    
    /// <summary>
    /// Mirrors the level data handler for the settings file.
    /// </summary>
    private void OnSettingsDownloadSuccess(string filename)
    {
        SetWaitingToPrepairGameSettingsVersion(downloadingGameSettingsVersion);
        AnalyticsManager.LogEvent("GameData:GameSettings:DownloadComplete:Ver" + downloadingGameSettingsVersion);
        downloadingGameSettingsVersion = -1;
        EventManager.NewGameSettingsReady();
    }
    
    private void OnSettingsDownloadFail(string filename)
    {
        AnalyticsManager.LogError("GameData:GameSettings:DownloadFailed:Ver" + downloadingGameSettingsVersion);
        downloadingGameSettingsVersion = -1;
    }
    
    /// <summary>
    /// Skips unchanged values; -1 clears the marker in PlayerPrefs as well.
    /// </summary>
    private void SetWaitingToPrepairLevelDataVersion(int version)
    {
        if(version == _waitingToPrepairLevelDataVersion)
        {
            return;
        }
        
        _waitingToPrepairLevelDataVersion = version;
        PlayerPrefs.SetInt(waitingToPrepairLevelDataVerKey, version);
    }
    
    /// <summary>
    /// True while a downloaded level file is waiting to be installed.
    /// </summary>
    public bool hasNewLevelData
    {
        get
        {
            return _waitingToPrepairLevelDataVersion != -1;
        }
    }
    
    private void SetWaitingToPrepairGameSettingsVersion(int version)
    {
        if(version == _waitingToPrepairGameSettingsVersion)
        {
            return;
        }
        
        _waitingToPrepairGameSettingsVersion = version;
        PlayerPrefs.SetInt(waitingToPrepairGameSettingsVerKey, version);
    }
    
    public bool hasNewGameSettings
    {
        get
        {
            return _waitingToPrepairGameSettingsVersion != -1;
        }
    }
    
    /// <summary>
    /// Persisted so LoadData keeps choosing the installed download after a restart.
    /// </summary>
    private void SetLastDownloadedLevelDataVersion(int version)
    {
        if(version == _lastDownloadedLevelDataVersion)
        {
            return;
        }
        
        _lastDownloadedLevelDataVersion = version;
        PlayerPrefs.SetInt(lastDownloadedLevelDataVerKey, version);
    }
    
    private void SetLastDownloadedGameSettingsVersion(int version)
    {
        if(version == _lastDownloadedGameSettingsVersion)
        {
            return;
        }
        
        _lastDownloadedGameSettingsVersion = version;
        PlayerPrefs.SetInt(lastDownloadedGameSettingsVerKey, version);
    }

    /// <summary>
    /// Installs waiting level data and then waiting settings, then applies a pending segment
    /// reload. If SetNewGameSettings already reloaded, UpdateGameSettings has cleared the flag, so
    /// no second reload happens.
    /// </summary>
    public void CheckAndUpdateGameData()
    {
        SetNewLevelData();
        SetNewGameSettings();
        if (gameSettingsMustUpdate)
        {
            UpdateGameSettings();
        }
    }
    
    /// <summary>
    /// The waiting marker is cleared even when installation fails, so the same download is not
    /// processed again. The installed version only advances on success, so LoadData keeps reading
    /// the previous source.
    /// </summary>
    private void SetNewLevelData()
    {
        if(_waitingToPrepairLevelDataVersion == -1)
        {
            return;
        }
        
        Debug.Log("Replacing Level Data (version " + _waitingToPrepairLevelDataVersion + ")");
        
        if(PrepareDownloadedGameData("Data/LevelData_Downloaded", Config.levelDataFilename, _waitingToPrepairLevelDataVersion))
        {
            SetLastDownloadedLevelDataVersion(_waitingToPrepairLevelDataVersion);
            UpdateLevels();
        }
        SetWaitingToPrepairLevelDataVersion(-1);
    }
    
    private void SetNewGameSettings()
    {
        if(_waitingToPrepairGameSettingsVersion == -1)
        {
            return;
        }
        
        Debug.Log("Replacing Game Settings (version " + _waitingToPrepairGameSettingsVersion + ")");
        if(PrepareDownloadedGameData("Data/GameSettings_Downloaded", Config.gameSettingsFilename, _waitingToPrepairGameSettingsVersion))
        {
            SetLastDownloadedGameSettingsVersion(_waitingToPrepairGameSettingsVersion);
            UpdateGameSettings();
        }
        SetWaitingToPrepairGameSettingsVersion(-1);
    }
    
    /// <summary>
    /// Turns a downloaded file into the encrypted form LoadData reads. It decrypts to name.zip,
    /// unzips into Data/ expecting name.xml, then encrypts that into the bare name. Each stage runs
    /// only if the previous one succeeded, and all three work files are deleted afterwards.
    /// </summary>
    private bool PrepareDownloadedGameData(string path, string originalFilename, int dataVersion)
    {
        if(!FileUtils.IsFileExists(path))
        {
            return false;
        }
        
        bool success = true;
        // Example paths for an original name X: X.zip is the decrypted archive, X.xml is the
        // unzipped plain file, and X is the encrypted result.
        var downloadedFile = FileUtils.GetFullPath(path);
        var filepath = FileUtils.GetFullPath("Data/");
        var encryptedZip = filepath + originalFilename + ".zip";
        var unEncryptedXml = filepath + originalFilename + ".xml";
        var encryptedXml = filepath + originalFilename;
        
        // Label used only in the analytics event names below.
        string fileTypeString = originalFilename.Contains(Config.levelDataFilename)? "LevelData": "GameSettings";
        
        // Decrypt the DLC data
        if(File.Exists(downloadedFile))
        {
            try
            {
                Crypto.DecryptFile(downloadedFile, encryptedZip, UserDData.GP22());
            }catch(Exception e)
            {
                Debug.LogWarning("Decrypt Error: " + e.Message);
                AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:DecryptFailed:Ver" + dataVersion + ":" + e.Message);
                success = false;
            }
        }else{
            AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:DownloadedFileNotFound:Ver" + dataVersion);
            success = false;
        }
        
        // Unzip the decrypted data
        if(success)
        {
            if(File.Exists(encryptedZip))
            {
                try
                {
                    ZipUtil.Unzip(encryptedZip, filepath);
                }catch(Exception e)
                {
                    Debug.LogWarning("UnZip Error: " + e.Message);
                    AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:UnzipFailed:Ver " + dataVersion);
                    success = false;
                }
            }else{
                AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:ZipFileNotFound:Ver" + dataVersion);
                success = false;
            }
        }
        
        // Encrypt the downloaded data again.
        if(success)
        {
            if(File.Exists(unEncryptedXml))
            {
                try
                {
                    Crypto.EncryptFile(unEncryptedXml, encryptedXml, UserDData.GP21());
                }catch(Exception e)
                {
                    Debug.LogWarning("Encrypt Error: " + e.Message);
                    AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:EncryptFailed:Ver " + dataVersion + ":" + e.Message);
                    success = false;
                }
            }else{
                AnalyticsManager.LogError("GameData:" + fileTypeString + ":Prepare:PlainFileNotFound:Ver" + dataVersion);
                success = false;
            }
        }
        
        if(success)
        {
            AnalyticsManager.LogEvent("GameData:" + fileTypeString + ":PrepareFinished:Ver" + dataVersion);
        }
        
        // Cleanup runs whether the preparation succeeded or not. File.Delete does nothing for a
        // file that does not exist.
        File.Delete(downloadedFile);
        File.Delete(encryptedZip);
        File.Delete(unEncryptedXml);
        
        return success;
    }
    
    public bool appUpdateRecommended
    {
        get
        {
            return _appUpdateRecommended;
        }
    }
    
    public bool appUpdateRequried
    {
        get
        {
            return _appUpdateRequired;
        }
    }

    #endregion

    /// <summary>
    /// When an item refill timer fires, the refill is applied and saved at once.
    /// </summary>
    private void OnTimerIsUp(Timer timer)
    {
        if(timer is InGameItemTimer)
        {
            FillInGameItem(((InGameItemTimer)timer).item);
        }
    }

    #region Statistics

    public long gameLaunchCount
    {
        get
        {
            return _gameLaunchCount;
        }
    }
    
    public long gameInstallTime
    {
        get
        {
            return _gameInstallTime;
        }
    }
    
    #endregion

    #region Notifications
    
    /// <summary>
    /// Persisted as 1/0 in PlayerPrefs only when the value changes.
    /// </summary>
    public bool remoteNotificationRegisteredOnce
    {
        get
        {
            return _remoteNotificationRegisteredOnce;
        }
        set
        {
            if(_remoteNotificationRegisteredOnce == value)
            {
                return;
            }
            _remoteNotificationRegisteredOnce = value;
            PlayerPrefs.SetInt(remoteNotificationRegisteredOnceKey, _remoteNotificationRegisteredOnce? 1: 0);
        }
    }

    /// <summary>
    /// Persisted as a decimal string, matching the long.Parse in the constructor.
    /// </summary>
    public long welcomeSocialPopupLastShowTime
    {
        get
        {
            return _welcomeSocialPopupLastShowTime;
        }
        set
        {
            if(_welcomeSocialPopupLastShowTime == value)
            {
                return;
            }
            _welcomeSocialPopupLastShowTime = value;
            PlayerPrefs.SetString(welcomeSocialPopupLastShowTimeKey, _welcomeSocialPopupLastShowTime.ToString());
        }
    }

    /// <summary>
    /// Second half of a two-step handoff. UserJustKickAssTheBossThenBackMap moves the public
    /// isUserJustKickAssTheBoss flag into this one, and UserJustKickAssTheBossThenBackMapPassed
    /// clears it.
    /// </summary>
    private bool _isUserJustKickAssTheBossThenBackMap = false;
    
    public bool isUserJustKickAssTheBossThenBackMap
    {
        get
        {
            return _isUserJustKickAssTheBossThenBackMap;
        }
    }
    
    public void UserJustKickAssTheBossThenBackMapPassed()
    {
        _isUserJustKickAssTheBossThenBackMap = false;
    }

    public void UserJustKickAssTheBossThenBackMap()
    {
        // Acts only if the first flag was set, so a second call without a new win does nothing.
        if(isUserJustKickAssTheBoss)
        {
            isUserJustKickAssTheBoss = false;
            _isUserJustKickAssTheBossThenBackMap = true;
        }
    }
    #endregion

    private int _rewardRevieveCountIndex = 0;

    /// <summary>
    /// Decrements but never goes below 0; the setter below has no such limit.
    /// </summary>
    public void MinusRewardRevieveCountIndex()
    {
        if (_rewardRevieveCountIndex > 0)
        {
            _rewardRevieveCountIndex--;
        }
    }

    public int rewardRevieveMaxIndex
    {
        get
        {
            return _rewardRevieveCountIndex;
        }
        set
        {
            _rewardRevieveCountIndex = value;
        }
    }

    #region Purchase

    private HardCoinBuySettings[] _hardCoinBuySettings;
    private ShopPropSettings[] _shopPropSettings;
    private GiftPackSettings[] _giftPackSettings;
    private QuickItemSettings[] _quickItemSettings;
    private PreBoosterSettings[] _preBoostSettings;
    private RoadblockSettings[] _roadblockSettings;
    private CDKeyRewardSettings[] _cdKeyRewardSettings;
    private RewardSettings[] _rewardSettings;
    private LevelRewardSettings[] _levelRewardSettings;

    /// <summary>
    /// Lookup tables rebuilt alongside their arrays when the extended settings load.
    /// </summary>
    private Dictionary<string, LevelRewardSettings> _dicLevelRewardSettings;
    private Dictionary<string, QuickItem> _quickItemDic;
    private Dictionary<string, RoadblockSettings> _roadblockSettingsDic;

    public HardCoinBuySettings[] hardCoinBuySettings
    {
        get
        {
            return _hardCoinBuySettings;
        }
    }

    public ShopPropSettings[] shopPropSettings
    {
        get
        {
            return _shopPropSettings;
        }
    }

    public GiftPackSettings[] giftPackSettings
    {
        get
        {
            return _giftPackSettings;
        }
    }

    public QuickItemSettings[] quickItemSettings
    {
        get
        {
            return _quickItemSettings;
        }
    }

    public PreBoosterSettings[] preBoostSettings
    {
        get
        {
            return _preBoostSettings;
        }
    }

    public RoadblockSettings[] roadbloackSettings
    {
        get
        {
            return _roadblockSettings;
        }
    }

    #region boosterChange
    /// <summary>
    /// Filled by SetBasicSettingsExtends; EnterStageUseEnergy subtracts this much energy per level
    /// start.
    /// </summary>
    public int levelStartEnergyCost = 0;
    public int levelCompleteReward = 0;
    public int[] levelCompleteEnergyReward;
    public int energyUnlockedLevel = 0;
    /// <summary>
    /// Set by other code after a boss win and consumed by UserJustKickAssTheBossThenBackMap.
    /// </summary>
    public bool isUserJustKickAssTheBoss;
    #endregion

    public int levelRetryCount = 0;
    public int unitEnergyRefillCost;
    public int oneHourInfiniteEnergyCost;
    public string activeLimitPackName;
    public ADSettings adSettings;
    public ShopPropSettings energyPackSamllSettings;
    public ShopPropSettings energyPackMidSettings;
    public ShopPropSettings energyPackLargeSettings;
    public ShopPropSettings energyInfiniteBuffSettings;
    /// <summary>
    /// Kept so the raw purchase nodes stay reachable after parsing.
    /// </summary>
    public XmlNodeList hardCoinNodeList;
    public XmlNodeList quickItemNodeList;
    public XmlNodeList giftPackNodeList;
    public int[] boosterSlotUnlockLevel;
    public bool isShowKT;
    public bool isShowGMG;
    public bool isShowADMap;
    public bool isShowADPause;
    public bool isShowADInGame;

    //新服务器奖励配置
    public Dictionary<int, string> rewardTypeDic;

    public PurchaseCallBackVO failReslut;

    //UpdateGameSettings
    private void UpdateGameSettings(ref XmlDocument doc)
    {
        // If OnlineParams has no extended settings document, this logs an error and returns. The
        // OnlineParams update and both timer setups are then skipped for that load.
        SetInGameItemSettingsDic(doc.GetElementsByTagName("inGameItems")[0].ChildNodes);
        if (OnlineParams.GameSettingsExtends == null)
        {
            Debug.LogError(">>> Can't Find GameSettingsExtends !!");
            return;
        }
        SetGameSettingsExtends(OnlineParams.GameSettingsExtends);
        OnlineParams.UpdateGameSettings(ref doc);
        InitRewardTimers();
        InitEnergyInfiniteTimer();
    }

    private void SetGameSettingsExtends(XmlDocument doc)
    {
        #region KTGMG_TEST

        if (doc != null)
        {
            // The section order matters. Quick items need the item node table built just before,
            // roadblock settings replace the main set entry created by LoadMainLevels, and special
            // event settings feed LoadLocalSpecialEvents. Each tag is required, since a missing
            // one yields a null node.
            SetSwitchSettings(doc.GetElementsByTagName("switch")[0]);
            SetBasicSettingsExtends(doc.GetElementsByTagName("basicSettings")[0]);
            SetHardCoinBuySettings(doc.GetElementsByTagName("hardCoin")[0]);
            SetRoadblockSettings(doc.GetElementsByTagName("roadBlock")[0].ChildNodes);
            SetShopPropSettings(doc.GetElementsByTagName("shopProp")[0].ChildNodes);
            SetGiftPackSettings(doc.GetElementsByTagName("giftPack")[0]);
            SetQuickItemSettings(doc.GetElementsByTagName("quickItem")[0]);
            SetPreBoostSettings(doc.GetElementsByTagName("preBooster")[0].ChildNodes);
            SetIAPSettings(doc.GetElementsByTagName("iap")[0]);
            SetCDKeyRewardSettings(doc.GetElementsByTagName("CDKeyReward")[0].ChildNodes);
            SetMapRewardSettings(doc.GetElementsByTagName("MapReward")[0].ChildNodes);
            SetLocalSpecialEventSettings(doc.GetElementsByTagName("specialEvent")[0].ChildNodes);
        }

        #endregion
    }

    /// <summary>
    /// Compares the stored day number with today's. On a new day it resets both AdManager video
    /// counters, raises ANewDay, stores the day and clears the daily hard coin counter.
    /// </summary>
    private void InitLastQuitDay()
    {
        int lastDay = PlayerPrefs.GetInt(LastQuitDay);
        int day, hour, minute;
        Utils.GetTimeWithDay(Utils.GetGMTInSeconds(), out day, out hour, out minute);
        if (lastDay != day)
        {
            AdManager.Instance.energyVideoAdPlay = 0;
            AdManager.Instance.coinVideoAdPlay = 0;
            EventManager.ANewDay(day);
            PlayerPrefs.SetInt(LastQuitDay, day);
            UpdataDataEveryDay();
        }
    }

    /// <summary>
    /// Stores the date of the week's Sunday as yyyy-MM-dd. On first run there is no stored date, so
    /// the current week's Sunday is used; that lies 0 to 6 days back, so no reset happens then.
    /// </summary>
    void InitLastQuitWeek()
    {
        string day = DateTime.Now.DayOfWeek.ToString();
        string lastDay = PlayerPrefs.GetString("LastSunDay");
        if (string.IsNullOrEmpty(lastDay))
        {
            lastDay = GetLastSunday(DateTime.Now).ToString("yyyy-MM-dd");
        }
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        if (IfNewWeek(DateTime.Parse(lastDay)))
        {
            AdManager.Instance.energyVideoAdPlay = 0;
            AdManager.Instance.coinVideoAdPlay = 0;
            EventManager.ANewWeek();
            UpdataDataEveryWeek();
            // After a reset, the stored Sunday moves to the current week's.
            lastDay = GetLastSunday(DateTime.Now).ToString("yyyy-MM-dd");
        }
        PlayerPrefs.SetString("LastSunDay", lastDay);

    }

    /// <summary>
    /// A new week needs more than 7 whole days since the stored Sunday. Example: 8 days gives true
    /// and exactly 7 gives false. The stored date has no time part, so it parses to midnight and
    /// the day count is exact.
    /// </summary>
    bool IfNewWeek(DateTime lastday)
    {
        TimeSpan ts = DateTime.Today - lastday;
        Debug.LogWarning(ts.Days);
        if (ts.Days>7)
        {
            return true;
            
        }
        else
        {
            return false;
            
        }
        
    }



    /// <summary>
    /// Sunday is 0 in DayOfWeek, so subtracting its value lands on the Sunday starting the week.
    /// Example: Wednesday (3) goes back 3 days, and a Sunday returns itself.
    /// </summary>
    DateTime GetLastSunday(DateTime today)
    {
        int delta = (int)today.DayOfWeek;
        return today.AddDays(-delta);
        
    }

    //内存请求配置字段
    private Dictionary<string, XmlNode> itemSettingsXmlNodeDic;

    //SetInGameItemSettingsDic
    private void SetInGameItemSettingsDic(XmlNodeList nodeList)
    {
        // Each node needs a key attribute, or the Attributes access throws. Dictionary.Add throws
        // on a repeated key. An empty list logs an error and keeps the previous table.
        if (nodeList != null && nodeList.Count > 0)
        {
            itemSettingsXmlNodeDic = new Dictionary<string, XmlNode>();
            foreach (XmlNode node in nodeList)
            {
                string key = node.Attributes["key"].Value;
                itemSettingsXmlNodeDic.Add(key, node);
            }
        }
        else
        {
            Debug.LogError(">>>> Can't Find inGameItemList");
        }
    }

    //SetSwitchSettings
    public bool isUseScreenRecording;
    /// <summary>
    /// Show switches for store and ad placements, read as booleans from named children.
    /// </summary>
    private void SetSwitchSettings(XmlNode node)
    {
        isShowKT = XmlDataHelper.GetBoolFromChild(node, "KT");
        isShowGMG = XmlDataHelper.GetBoolFromChild(node, "GMG");
        isShowADMap = XmlDataHelper.GetBoolFromChild(node, "AD_MAP");
        isShowADPause = XmlDataHelper.GetBoolFromChild(node, "AD_PAUSE");
        isShowADInGame = XmlDataHelper.GetBoolFromChild(node, "AD_INGAME");
    }

    //SetBasicSettingsExtends
    private void SetBasicSettingsExtends(XmlNode node)
    {
        // The adSettings, boosterSlot and levelCompleteEnergyReward children are required, because
        // their nodes are dereferenced here.
        levelStartEnergyCost = XmlDataHelper.GetIntFromChild(node, "levelStartEnergyCost");
        energyUnlockedLevel = XmlDataHelper.GetIntFromChild(node, "energyUnlockedLevel");
        levelRetryCount = XmlDataHelper.GetIntFromChild(node, "levelRetryCount");
        unitEnergyRefillCost = XmlDataHelper.GetIntFromChild(node, "unitEnergyRefillCost");
        oneHourInfiniteEnergyCost = XmlDataHelper.GetIntFromChild(node, "oneHourInfiniteEnergyCost");
        activeLimitPackName = XmlDataHelper.GetStringFromChild(node, "activeLimitPackName");
        adSettings = new ADSettings(XmlDataHelper.GetChildNode(node, "adSettings"));
        boosterSlotUnlockLevel = XmlDataHelper.GetIntArrayFromChild(XmlDataHelper.GetChildNode(node, "boosterSlot").ChildNodes);
        levelCompleteEnergyReward = XmlDataHelper.GetIntArrayFromChild(XmlDataHelper.GetChildNode(node, "levelCompleteEnergyReward").ChildNodes);
    }

    //SetRoadblockSettings
    private void SetRoadblockSettings(XmlNodeList nodeList)
    {
        // Builds one RoadblockSettings and one RoadblockData (id, stars, ninja stars) per node;
        // Dictionary.Add throws on a repeated id.
        int count = nodeList.Count;
        _roadblockSettings = new RoadblockSettings[count];
        _roadblockSettingsDic = new Dictionary<string, RoadblockSettings>();
        List<RoadblockData> dataList = new List<RoadblockData>();

        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlNode node = nodeList[i];
            RoadblockSettings settingData = new RoadblockSettings(node);
            string rdId = settingData.id;
            int rdStars = settingData.stars;
            int rdNinjaStars = settingData.ninjaStars;
            _roadblockSettings[i] = settingData;
            _roadblockSettingsDic.Add(_roadblockSettings[i].id, _roadblockSettings[i]);
            RoadblockData testData = new RoadblockData(rdId, rdStars, rdNinjaStars);
            dataList.Add(testData);
        }

        string mainSetName = Level.mainLevelSetName;
        // The main set's roadblocks are replaced by these values only if LoadMainLevels created
        // that entry earlier, which is why levels load before settings.
        if (_roadblockData.ContainsKey(mainSetName))
        {
            _roadblockData[mainSetName] = dataList.ToArray();
        }
    }

    //GetRoadblockSettings
    public RoadblockSettings GetRoadblockSettings(string id)
    {
        // Logs the missing id and the table size, then returns null.
        if (_roadblockSettingsDic.ContainsKey(id))
        {
            return _roadblockSettingsDic[id];
        }
        else
        {
            Debug.LogError(">>>>>>>> can't find Roadblock: " + id);
            Debug.LogError(">>>>>>>> Roadblock count: " + _roadblockSettingsDic.Count);
            return null;
        }
    }

    //SetHardCoinBuySettings
    private void SetHardCoinBuySettings(XmlNode rootNode)
    {
        // Selects only the children named hardCoin_ followed by the numeric channel id, so other
        // channels' entries are ignored.
        int id = (int)RechargeChannel.APL;

        string p = "hardCoin_" + id;
        hardCoinNodeList = rootNode.SelectNodes(p);

        int length = hardCoinNodeList.Count;
        _hardCoinBuySettings = new HardCoinBuySettings[length];
        
        for (int i = 0; i < length; i++)
        {
            HardCoinBuySettings onePropSetting = new HardCoinBuySettings(hardCoinNodeList[i]);
            _hardCoinBuySettings[i] = onePropSetting;
            PurchaseManager.CheckPropSettings(onePropSetting);
        }
    }

    //SetShopPropSettings
    private void SetShopPropSettings(XmlNodeList nodeList)
    {
        // Every entry is registered with PurchaseManager. The four energy entries are also kept in
        // fields by id, which UseEngeryPack and the infinite energy timer read.
        _shopPropSettings = new ShopPropSettings[nodeList.Count];
        for (int i = 0; i < nodeList.Count; i++)
        {
            ShopPropSettings settingData = new ShopPropSettings(nodeList[i]);
            _shopPropSettings[i] = settingData;
            PurchaseManager.CheckPropSettings(settingData);
            if (settingData.id == "EnergyPackSmall")
            {
                energyPackSamllSettings = settingData;
            }
            else if (settingData.id == "EnergyPackMid")
            {
                energyPackMidSettings = settingData;
            }
            else if (settingData.id == "EnergyPackLarge")
            {
                energyPackLargeSettings = settingData;
            }
            else if (settingData.id == "EnergyInfiniteBuff")
            {
                energyInfiniteBuffSettings = settingData;
            }
        }
    }

    //SetGiftPackSettings
    private void SetGiftPackSettings(XmlNode rootNode)
    {
        // Only children named pack_android are selected.
        string platForm = "android";

        string p = "pack_" + platForm;
        giftPackNodeList = rootNode.SelectNodes(p);
        int length = giftPackNodeList.Count;
        _giftPackSettings = new GiftPackSettings[length];
        for (int i = 0; i < length; i++)
        {
            GiftPackSettings onePropSetting = new GiftPackSettings(giftPackNodeList[i]);
            _giftPackSettings[i] = onePropSetting;
            PurchaseManager.CheckPropSettings(onePropSetting);
        }
    }

    //SetQuickItemSettings
    private void SetQuickItemSettings(XmlNode rootNode)
    {
        // A quick item is built only when the inGameItems section has a node with the same id.
        // Otherwise its slot in _quickItemSettings stays null and a warning is logged.
        int id = (int)RechargeChannel.APL;

        string p = "quickItem_" + id;
        quickItemNodeList = rootNode.SelectNodes(p);

        int length = quickItemNodeList.Count;
        _quickItemSettings = new QuickItemSettings[length];
        _quickItemDic = new Dictionary<string, QuickItem>();

        for (int i = 0; i < length; i++)
        {
            string id_1 = quickItemNodeList[i].Attributes["id"].Value;
            XmlNode node = itemSettingsXmlNodeDic != null && itemSettingsXmlNodeDic.ContainsKey(id_1) ? itemSettingsXmlNodeDic[id_1] : null;
            if (node != null)
            {
                QuickItemSettings onePropSetting = new QuickItemSettings(quickItemNodeList[i], node);
                _quickItemSettings[i] = onePropSetting;
                QuickItem aItem = new QuickItem(onePropSetting);
                // Dictionary.Add throws if two quick items share an id.
                _quickItemDic.Add(onePropSetting.id, aItem);

                PurchaseManager.CheckPropSettings(onePropSetting);
            }
            else
            {
                Debug.LogWarning(">>> Can't Find Item: " + id_1);
            }
        }
    }

    public QuickItem GetQuickItem(BoosterType type)
    {
        // The enum name is the lookup key, so BoosterType names must equal the quick item ids.
        return GetQuickItem(type.ToString());
    }

    public QuickItem GetQuickItem(string key)
    {
        // An unknown key logs an error and returns null.
        if (_quickItemDic.ContainsKey(key))
        {
            return _quickItemDic[key];
        }
        else
        {
            Debug.LogError(">>> Can't find " + key + " in Dic");
            return null;
        }
    }

    //SetPreBoostSettings
    private void SetPreBoostSettings(XmlNodeList nodeList)
    {
        // Every entry is registered with PurchaseManager, and the runtime PreBooster objects are
        // then rebuilt from this array.
        _preBoostSettings = new PreBoosterSettings[nodeList.Count];
        for (int i = 0; i < nodeList.Count; i++)
        {
            PreBoosterSettings settingData = new PreBoosterSettings(nodeList[i]);
            _preBoostSettings[i] = settingData;
            PurchaseManager.CheckPropSettings(settingData);
        }
        SetPreBoosters();
    }

    //SetCDKeyRewardSettings
    private void SetCDKeyRewardSettings(XmlNodeList nodeList)
    {
        // Kept in XML order; GetCDKeyRewardSettings later filters out the zero-amount entries.
        _cdKeyRewardSettings = new CDKeyRewardSettings[nodeList.Count];
        for (int i = 0; i < nodeList.Count; i++)
        {
            CDKeyRewardSettings settingData = new CDKeyRewardSettings(nodeList[i]);
            _cdKeyRewardSettings[i] = settingData;
        }
    }

    //获奖的网络配置
    private void SetMapRewardSettings(XmlNodeList nodeList)
    {
        // Children other than RewardType and LevelReward are ignored.
        foreach (XmlNode node in nodeList)
        {
            switch (node.Name)
            {
                case "RewardType":
                    SetRewardTypeSettings(node);
                    break;
                case "LevelReward":
                    SetLevelRewardSettings(node);
                    break;
            }
        }
    }

    private void SetRewardTypeSettings(XmlNode node)
    {
        if (rewardTypeDic == null)
        {
            rewardTypeDic = new Dictionary<int, string>();
        }
        // The dictionary is cleared and refilled on each load. Dictionary.Add throws if two
        // entries share a typeId.
        rewardTypeDic.Clear();

        XmlNodeList rewardNodeList = node.ChildNodes;

        _rewardSettings = new RewardSettings[rewardNodeList.Count];
        for (int i = 0; i < rewardNodeList.Count; i++)
        {
            RewardSettings settingData = new RewardSettings(rewardNodeList[i]);
            _rewardSettings[i] = settingData;
            rewardTypeDic.Add(settingData.typeId,settingData.rewardType);
        }
    }

    private void SetLevelRewardSettings(XmlNode node)
    {
        XmlNodeList levelRewardNodeList = node.ChildNodes;
        _levelRewardSettings = new LevelRewardSettings[levelRewardNodeList.Count];
        for (int i = 0; i < levelRewardNodeList.Count; i++)
        {
            LevelRewardSettings settingData = new LevelRewardSettings(levelRewardNodeList[i]);
            _levelRewardSettings[i] = settingData;
        }

    }
    public LevelRewardSettings[] CNLevelRewardSettings
    {
        get
        {
            return _levelRewardSettings;
        }
    }


    public RewardSettings[] CNRewardSettings
    {
        get
        {
            return _rewardSettings;
        }
    }
    //SetIAPSettings
    private void SetIAPSettings(XmlNode node)
    {
        // Only iap_android children are passed on, and nothing is passed when there are none.
        XmlNodeList iapList = node.SelectNodes("iap_android");

        if (iapList.Count > 0)
        {
            PurchaseManager.ParseIAPNode(iapList);
        }
    }

    /// <summary>
    /// A player who has spent money never gets fullscreen ads; otherwise the ads SDK flag decides.
    /// </summary>
    public bool IsFullscreenAdEnabled
    {
        get
        {
            if (userDidSpendMoney)
            {
                return false;
            }

            return Yodo1SDK.IsFullScreenAdsEnabled;
        }
    }

    #endregion

    /// <summary>
    /// Seconds per energy refill step, or 0 when no energy item exists.
    /// </summary>
    public int EnergyGainTime
    {
        get
        {
            int time = 0;
            if (energyItem != null)
            {
                time = energyItem.settings.timeCost.amount;
            }
            return time;
        }
    }

    /// <summary>
    /// Searches for the pack named by activeLimitPackName. If none matches, it logs an error and
    /// returns the entry at index 1, so at least two gift packs must be configured.
    /// </summary>
    public GiftPackSettings GetActiveLimitPack()
    {
        if (!string.IsNullOrEmpty(activeLimitPackName))
        {
            foreach (GiftPackSettings item in _giftPackSettings)
            {
                if (item.name == activeLimitPackName)
                {
                    return item;
                }
            }
        }
        Debug.LogError(">>> Can't Find Active LimitPack!!");
        return _giftPackSettings[1];
        
        
    }

    public LevelRewardSettings[] LevelRewardSettings
    {
        get
        {
            return _levelRewardSettings;
        }
    }

    public GiftPackSettings GetGiftPackSettingsByName(string packageName)
    {
        if (_giftPackSettings != null)
        {
            foreach (GiftPackSettings item in _giftPackSettings)
            {
                if (item.name == packageName)
                {
                    return item;
                }
            }
        }
        return null;
    }

    #region PreBooster
    private Dictionary<string, int> preBoosterDic;
    private List<PreBooster> preBoosterList;

    /// <summary>
    /// Maps each pre-booster type name to its index in the list. The list follows settings order,
    /// and Dictionary.Add throws on a repeated type.
    /// </summary>
    private void SetPreBoosters()
    {
        preBoosterDic = new Dictionary<string, int>();
        preBoosterList = new List<PreBooster>();
        for (int i = 0; i < _preBoostSettings.Length; i++)
        {
            PreBooster item = new PreBooster(_preBoostSettings[i]);
            preBoosterDic.Add(item.type.ToString(), i);
            preBoosterList.Add(item);
        }
    }

    /// <summary>
    /// Returns null for an unknown key.
    /// </summary>
    public PreBooster GetPreBooster(string key)
    {
        if (preBoosterDic.ContainsKey(key))
        {
            return preBoosterList[preBoosterDic[key]];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Converts the enum to its name and uses the string lookup.
    /// </summary>
    public PreBooster GetPreBooster(PreBoosterType type = PreBoosterType.NONE)
    {
        return GetPreBooster(type.ToString());
    }

    public List<PreBooster> GetAllPreBoosters()
    {
        return preBoosterList;
    }

    /// <summary>
    /// Clears every chosen pre-booster amount and the temporary soft coin count, the same count
    /// BuyPreItem resets.
    /// </summary>
    public void ClearAllPreBoosterAmount()
    {
        for (int i = 0; i < preBoosterList.Count; i++)
        {
            PreBooster item = preBoosterList[i];
            item.amount = 0;
        }
        tempSoftCoinCount = 0;
    }
    #endregion

    #region CDKeyReward
    public CDKeyRewardSettings[] GetAllCDKeyRewardSettings()
    {
        return _cdKeyRewardSettings;
    }

    /// <summary>
    /// Returns a new list without the entries whose amount is 0.
    /// </summary>
    public List<CDKeyRewardSettings> GetCDKeyRewardSettings()
    {
        List<CDKeyRewardSettings> tempList = new List<CDKeyRewardSettings>();
        for (int i = 0; i < _cdKeyRewardSettings.Length; i++)
        {
            if (_cdKeyRewardSettings[i].amount != 0)
            {
                tempList.Add(_cdKeyRewardSettings[i]);

            }
            
        }

        return tempList;
    }
    #endregion

    #region GiftPack Reward
    /// <summary>
    /// Returns true whenever the item exists, even if clamping left its count unchanged; unknown
    /// names return false.
    /// </summary>
    public bool SetInGameItemCountByName(string itemName, int setCount)
    {
        InGameItem item = GetUserinGameItem(itemName);
        if (item != null)
        {
            ChangeInGameItemCount(item, setCount, true);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Example: Bomb at 3 with max 5, adding 4 requests 7 and stores 5.
    /// </summary>
    public bool AddInGameItemCountByName(string itemName, int addCount)
    {
        InGameItem item = GetUserinGameItem(itemName);
        if (item != null)
        {
            int setCount = item.count + addCount;
            ChangeInGameItemCount(item, setCount, true);
            return true;
        }
        else
        {
            return false;
        }
    }

    public InGameItem GetUserinGameItem(string itemName)
    {
        if (userData.inGameItems.ContainsKey(itemName))
        {
            return userData.inGameItems[itemName];
        }
        else 
        {
            return null;
        }
    }

    /// <summary>
    /// A pack grants anything only when it is configured in the gift pack settings and also named
    /// in the switch below. The grants themselves are fixed here, not read from settings.
    /// </summary>
    public void OnGetGiftPack(string packName)
    {
        GiftPackSettings setting = GetGiftPackSettingsByName(packName);
        if (setting != null)
        {
            switch (packName)
            {
                case ("StartPack"):
                    OnGetStartPack();
                    break;
                case ("LimitPack1"):
                    OnGetLimitPack1();
                    break;
                case ("LimitPack2"):
                    OnGetLimitPack2();
                    break;
                case ("LimitPack3"):
                    OnGetLimitPack3();
                    break;
                case ("SuperValuePack"):
                    OnGetSuperValuePack();
                    break;
                case ("LuxuryPack"):
                    OnGetLuxuryPack();
                    break;
                case ("SaveMePack"):
                    OnGetSaveMePack();
                    break;
            }
        }
    }

    private void OnGetStartPack()
    {
        // iOS gets 60 hard coins and 1 of each booster; other platforms get 20 hard coins and 2 of
        // each. Every line saves on its own.
        if (CNUIShowHelper.IsIOSPlatform)
        {
            hardCoin += 60;
            AddInGameItemCountByName("Shield", 1);
            AddInGameItemCountByName("Bomb", 1);
            AddInGameItemCountByName("PowerSlash", 1);
            AddInGameItemCountByName("Thunderbolt", 1);
            AddInGameItemCountByName("DragonBreath", 1);
        }
        else
        {
            hardCoin += 20;
            AddInGameItemCountByName("Shield", 2);
            AddInGameItemCountByName("Bomb", 2);
            AddInGameItemCountByName("PowerSlash", 2);
            AddInGameItemCountByName("Thunderbolt", 2);
            AddInGameItemCountByName("DragonBreath", 2);
        }
        
    }

    private void OnGetLimitPack1()
    {
        // Goes through the coin setters, so each grant clamps, notifies listeners and saves.
        hardCoin += 150;
        softCoin += 15000;
    }


    private void OnGetLimitPack2()
    {
        softCoin += 10000;
        // Energy packs are stored as counts on UserData; energy is added only when a pack is used.
        energyPackSmallCount += 20;
        energyPackMidCount += 12;
        energyPackLargeCount += 1;
    }

    private void OnGetLimitPack3()
    {
        hardCoin += 328;
        AddInGameItemCountByName("Shield", 6);
        AddInGameItemCountByName("Bomb", 6);
        AddInGameItemCountByName("Thunderbolt", 6);
    }

    private void OnGetSuperValuePack()
    {
        AddInGameItemCountByName("Shield", 7);
        AddInGameItemCountByName("Bomb", 7);
        AddInGameItemCountByName("Thunderbolt", 7);
        AddInGameItemCountByName("DragonBreath", 7);
        AddInGameItemCountByName("PowerSlash", 5);
    }

    private void OnGetLuxuryPack()
    {
        AddInGameItemCountByName("Shield", 25);
        AddInGameItemCountByName("Bomb", 25);
        AddInGameItemCountByName("Thunderbolt", 25);
        AddInGameItemCountByName("DragonBreath", 25);
        AddInGameItemCountByName("PowerSlash", 15);
    }

    private void OnGetSaveMePack()
    {
        AddInGameItemCountByName("SaveMe", 3);
    }

    public bool UseEngeryPack(EnergyPack pack, int useCount = 1)
    {
        return UseEngeryPack(pack.ToString(), useCount);
    }

    /// <summary>
    /// Spends packs only if enough are held, then adds energyNum per pack. Example: 3 small packs
    /// with energyNum 5, using 2 leaves 1 and adds 10 energy. Unknown names return false.
    /// </summary>
    public bool UseEngeryPack(string name, int useCount = 1)
    {
        switch (name)
        {
            case ("EnergyPackSmall"):
                if (energyPackSmallCount - useCount >= 0)
                {
                    energyPackSmallCount -= useCount;
                    AddEnergy(energyPackSamllSettings.energyNum * useCount);
                    return true;
                }
                break;
            case ("EnergyPackMid"):
                if (energyPackMidCount - useCount >= 0)
                {
                    energyPackMidCount -= useCount;
                    AddEnergy(energyPackMidSettings.energyNum * useCount);
                    return true;
                }
                break;
            case ("EnergyPackLarge"):
                if (energyPackLargeCount - useCount >= 0)
                {
                    energyPackLargeCount -= useCount;
                    AddEnergy(energyPackLargeSettings.energyNum * useCount);
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Adds to the held pack count for the given type; other enum values change nothing.
    /// </summary>
    public void GetEngeryPack(EnergyPack packType, int count)
    {
        switch (packType)
        {
            case EnergyPack.EnergyPackLarge:
                energyPackLargeCount += count;
                break;

            case EnergyPack.EnergyPackMid:
                energyPackMidCount += count;
                break;

            case EnergyPack.EnergyPackSmall:
                energyPackSmallCount += count;
                break;
        }
    }

    /// <summary>
    /// Any value not listed falls back to the small pack's localized name.
    /// </summary>
    public string GetLocalizedNameEngeryPack(EnergyPack energyPack)
    {
        switch (energyPack)
        {
            case EnergyPack.EnergyPackLarge:
                return LocalizationManager.GetTermTranslation("STORE/ENERGY_LARGE");
            case EnergyPack.EnergyPackMid:
                return LocalizationManager.GetTermTranslation("STORE/ENERGY_MID");
            case EnergyPack.EnergyPackSmall:
                return LocalizationManager.GetTermTranslation("STORE/ENERGY_SMALL");
            default:
                return LocalizationManager.GetTermTranslation("STORE/ENERGY_SMALL");
        }
    }
    #endregion

    #region LevelReward
    /// <summary>
    /// Same sum as GetLevelStarCount, but always for the current level set.
    /// </summary>
    public int GetStarsAmount(LevelMode aLevelMode)
    {
        int count = 0;
        List<LevelProgressData> levelProgresses = userData.LevelProgress(currentLevelSetName, aLevelMode);
        if (levelProgresses != null)
        {
            foreach (LevelProgressData levelProgress in levelProgresses)
            {
                count += levelProgress.stars;
            }
        }
        return count;

    }
    #endregion
    #region SpecialEvent
    //SetLocalSpecialEventSettings
    public SpecialEventSettings[] specialEventSettings;
    /// <summary>
    /// An empty or missing list returns and keeps the previous settings. Otherwise each event's
    /// user data is collected and handed to UserData in one call.
    /// </summary>
    private void SetLocalSpecialEventSettings(XmlNodeList nodeList)
    {
        if (nodeList == null || nodeList.Count == 0)
        {
            return;
        }

        specialEventSettings = new SpecialEventSettings[nodeList.Count];
        List<SpecialEventUserData> eventDataList = new List<SpecialEventUserData>();
        for (int i = 0; i < nodeList.Count; i++)
        {
            SpecialEventSettings settingData = new SpecialEventSettings(nodeList[i]);
            specialEventSettings[i] = settingData;
            eventDataList.Add(settingData.eventUserData);
        }
        userData.SetLocalSpecialEvent(eventDataList);
    }

    /// <summary>
    /// Linear search by event name; null when none matches.
    /// </summary>
    public SpecialEventSettings GetSpecialEventSettings(string eventName)
    {
        foreach (SpecialEventSettings item in specialEventSettings)
        {
            if (item.eventName == eventName)
            {
                return item;
            }
        }
        return null;
    }
    #endregion

    public string GetRewardTypeWithId(int id)
    {
        // First throws InvalidOperationException when no reward setting has the id.
        return (_rewardSettings.Where(setting => setting.typeId == id).ToArray().First()).rewardType;
    }

    public bool IsOneYuanBuyEnergy;

    //IsCouldSufferEnterGameCost
    public bool IsEnergyUnlocked
    {
        get
        {
            // Only Casual mode in the main set is gated. Example: energyUnlockedLevel 10 with
            // current level 9 gives false, so energy costs are skipped; every other set and mode
            // counts as unlocked.
            if (currentLevelMode == LevelMode.Casual && string.Equals(currentLevelSetName, Level.mainLevelSetName))
            {
                int currentLevel = GetCurrentLevel(currentLevelSetName, currentLevelMode);
                if (currentLevel < energyUnlockedLevel)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool IsUserWithEnergyInfiniteBuff
    {
        get
        {
            return isUserWithEnergyInfiniteBuff;
        }
        set
        {
            isUserWithEnergyInfiniteBuff = value;
        }
    }

    /// <summary>
    /// Energy is treated as unlimited while it is still locked for the player or while the
    /// unlimited-energy buff is active.
    /// </summary>
    public bool IsUserEnergyInfinite
    {
        get
        {
            return !IsEnergyUnlocked || IsUserWithEnergyInfiniteBuff;
        }
    }

    private bool isUserWithEnergyInfiniteBuff = false;
    /// <summary>
    /// Energy is checked before coins. Example: cost 5 with 3 energy gives NoEnoughEnergy even when
    /// coins are also short. Unlimited energy returns Succeed without checking coins.
    /// </summary>
    public EnterLevelCause IsCouldSufferEnterGameCost()
    {
        if (IsUserEnergyInfinite)
        {
            return EnterLevelCause.Succeed;
        }
        if (energyItem.count < levelStartEnergyCost)
        {
            return EnterLevelCause.NoEnoughEnergy;
        }
        else if (softCoin < PreBoosterAllCost())
        {
            return EnterLevelCause.NoEnoughCoin;
        }
        return EnterLevelCause.Succeed;
    }


    //花费进入关卡花费
    public void CostEnterGame()
    {
        // Spends energy first, then pays for the chosen pre-boosters.
        EnterStageUseEnergy();
        BuyPreItem();
    }

    public void EnterStageUseEnergy()
    {
        // ChangeInGameItemCount floors the result at 0 and starts the refill clock when energy
        // drops below its auto-fill limit.
        if (!IsUserEnergyInfinite)
        {
            ChangeInGameItemCount(energyItem, (energyItem.count - levelStartEnergyCost));
        }
        else
        {
            Debug.Log(">>>> New Player Energy protected!! Won't cost energy");
        }
    }

    //在这里购买预先购买道具
    public void BuyPreItem()
    {
        // The softCoin setter clamps at 0, so a cost above the balance leaves 0 coins.
        tempSoftCoinCount = 0;
        softCoin -= PreBoosterAllCost();
    }

    /// <summary>
    /// The cost is added once per selected pre-booster, not multiplied by its amount. Example: Bomb
    /// with amount 2 and cost 100 plus Shield with cost 50 gives 150. Each call also sends one
    /// custom analytics event per selected type listed in the switch.
    /// </summary>
    public int PreBoosterAllCost()
    {
        int result = 0;
        foreach (PreBooster booster in preBoosterList)
        {
            if (booster != null && booster.amount > 0)
            {
                switch (booster.settings.boosterType)
                {
                    case PreBoosterType.Thunderbolt:
                        Yodo1SDK.CustomEvent("Choose_Thunderbolt", null);
                        break;
                    case PreBoosterType.Shield:
                        Yodo1SDK.CustomEvent("Choose_Shield", null);
                        break;
                    case PreBoosterType.PowerSlash:
                        Yodo1SDK.CustomEvent("Choose_Powerslash", null);
                        break;
                    case PreBoosterType.ExtraBamboo:
                        Yodo1SDK.CustomEvent("Choose_ExtraBamboo", null);
                        break;
                    case PreBoosterType.Bomb:
                        Yodo1SDK.CustomEvent("Choose_Bomb", null);
                        break;
                }
                result += booster.settings.cost;
            }
        }
        return result;
    }

    private int firstBossLevelNum = 7;

    public bool IsFirstBossLevelFinished
    {
        get
        {
            // Checked against the current set and mode, and true once level 7 or later is
            // finished.
            if (userData.LastFinishedLevel(_currentLevelSetName, _currentLevelMode) >= firstBossLevelNum)
            {
                return true;
            }
            return false;
        }
    }

    private bool didShowGMGOnce;
    public bool DidShowGMGOnce
    {
        get
        {
            return didShowGMGOnce;
        }
        set
        {
            didShowGMGOnce = value;
        }
    }

    /// <summary>
    /// True only when the online switch is on, the show flag is still false, and the first boss
    /// level is finished.
    /// </summary>
    public bool IsGMGAutoShowEnabled
    {
        get
        {
            if (!OnlineParams.GetBool(OnlineKeys.GMG_Show))
            {
                return false;
            }
            if (!didShowGMGOnce && IsFirstBossLevelFinished)
            {
                return true;
            }
            return false;
        }
    }

    private bool didShowStartPackOnce;
    public bool DidShowStartPackOnce
    {
        get
        {
            return didShowStartPackOnce;
        }
        set
        {
            didShowStartPackOnce = value;
        }
    }

    /// <summary>
    /// The getter returns 0 when no user data exists; the setter writes to UserData directly.
    /// </summary>
    public long coinRewardStartTime
    {
        get
        {
            if (userData != null)
            {
                return userData.coinRewardStartTime;
            }
            return 0;
        }

        set
        {
            userData.coinRewardStartTime = value;
        }
    }

    public long energyRewardStartTime
    {
        get
        {
            if (userData != null)
            {
                return userData.energyRewardStartTime;
            }
            return 0;
        }

        set
        {
            userData.energyRewardStartTime = value;
        }
    }

    /// <summary>
    /// Rebuilds the coin reward timer from the stored start time, and starts it only if it is
    /// neither running nor already finished.
    /// </summary>
    public void InitRewardTimers()
    {
        if (mainTimer == null)
        {
            mainTimer = MainTimer.Instance;
        }

        CreateCoinRewardTimer(coinRewardStartTime);

        if (coinRewardTimer != null && !coinRewardTimer.isRunning && !coinRewardTimer.isTimeUp)
        {
            coinRewardTimer.StartTimer();
        }
    }

    //RewardTimers
    private MainTimer mainTimer;
    public Timer coinRewardTimer;
    private Timer _energyInfiniteTimer;
    
    public bool isBuyInfiniteEnergyWithHardCoin;

    /// <summary>
    /// A start of -1 means now, and that start is also stored. Any existing timer is stopped and
    /// removed first. Example: start 1000 with rewardCoinCD 600 makes the timer end at 1600.
    /// </summary>
    public Timer CreateCoinRewardTimer(long startTime = -1)
    {
        if (startTime == -1)
        {
            startTime = Utils.GetGMTInSeconds();
            coinRewardStartTime = startTime;
        }

        if (coinRewardTimer != null)
        {
            coinRewardTimer.StopTimer();
            mainTimer.Remove(coinRewardTimer);
        }

        int rewardCoinCD = adSettings.rewardCoinCD;
        long tempTime = startTime + rewardCoinCD;

        coinRewardTimer = new Timer(KEY_COIN_REWARD_TIMER, tempTime);
        mainTimer.Add(coinRewardTimer);
        return coinRewardTimer;
    }

    /// <summary>
    /// True while the coin reward timer exists and is running.
    /// </summary>
    public bool IsCoinRewardCooldown
    {
        get
        {
            if (coinRewardTimer != null && coinRewardTimer.isRunning)
            {
                return true;
            }
            return false;
        }
    }

    #region Energy Continously Recover
    /// <summary>
    /// Duration of the unlimited-energy buff, taken from the EnergyInfiniteBuff shop entry.
    /// </summary>
    private int energyInfiniteDurationTime
    {
        get
        {
            return energyInfiniteBuffSettings.duration;
        }
    }

    public long energyInfiniteStartTime
    {
        get
        {
            if (userData != null)
            {
                return userData.energyInfiniteStartTime;
            }
            return 0;
        }

        set
        {
            userData.energyInfiniteStartTime = value;
        }
    }

    public Timer energyInfiniteTimer
    {
        get
        {
            // Looks the timer up in MainTimer by key on every read and caches the result; it is
            // null when no such timer is registered.
            _energyInfiniteTimer = mainTimer.GetTimer(KEY_ENERGY_INFINITE_TIMER);
            return _energyInfiniteTimer;
        }
    }

    public bool energyInfiniteTimerIsOver
    {
        get
        {
            // The buff has ended once its end time is at or before the current GMT seconds.
            long deltaTime = energyInfiniteTimer.endTime - Utils.GetGMTInSeconds();
            return (deltaTime <= 0);
        }
    }

    /// <summary>
    /// Does nothing while energy is locked. Otherwise it creates the timer from the stored start if
    /// needed, sets the buff flag from its end time, and starts it. Example: start 1000, duration
    /// 3600, now 2000 means it ends at 4600 and the buff is on.
    /// </summary>
    public void InitEnergyInfiniteTimer()
    {
        if (!IsEnergyUnlocked)
        {
            return;
        }
        if (mainTimer == null)
        {
            mainTimer = MainTimer.Instance;
        }

        if (energyInfiniteTimer == null)
        {
            CreateEnergyInfiniteTimer(energyInfiniteStartTime);
        }

        IsUserWithEnergyInfiniteBuff = !energyInfiniteTimerIsOver;

        if (!energyInfiniteTimer.isRunning && !energyInfiniteTimer.isTimeUp && energyInfiniteTimer != null)
        {
            energyInfiniteTimer.StartTimer();
        }
    }

    /// <summary>
    /// A start of -1 means now, and that start is stored. Any existing timer is stopped and removed
    /// before the new one is added under the same key.
    /// </summary>
    public Timer CreateEnergyInfiniteTimer(long startTime = -1)
    {
        if (startTime == -1)
        {
            startTime = Utils.GetGMTInSeconds();
            energyInfiniteStartTime = startTime;
        }

        if (energyInfiniteTimer != null)
        {
            energyInfiniteTimer.StopTimer();
            mainTimer.Remove(energyInfiniteTimer);
        }

        long tempTime = startTime + energyInfiniteDurationTime;
        _energyInfiniteTimer = new Timer(KEY_ENERGY_INFINITE_TIMER, tempTime);
        mainTimer.Add(_energyInfiniteTimer);
        return _energyInfiniteTimer;
    }

    /// <summary>
    /// True while the unlimited-energy timer exists and is running.
    /// </summary>
    public bool IsEnergyInfiniteCooldown
    {
        get
        {
            if (energyInfiniteTimer != null && energyInfiniteTimer.isRunning)
            {
                return true;
            }
            return false;
        }
    }

    #endregion

    public const string KEY_COIN_REWARD_TIMER = "CoinRewardTimer";
    public const string KEY_ENERGY_INFINITE_TIMER = "KeyEnergyInfiniteTimer";

    /// <summary>
    /// Uses the enum name as the item key; the indexer throws for a missing key.
    /// </summary>
    public InGameItem GetInGameItem(BoosterType type)
    {
        return _inGameItems[type.ToString()];
    }

    //EnergyItem
    public int ChangeEnergyItemCount(int count, bool save = true)
    {
		// Unlike ChangeInGameItemCount, only the floor of 0 applies: the count can rise above
		// maxAmount and is saved even when unchanged. It returns the new count, not the
		// difference. Example: max 25, count 20, adding 10 stores 30.
		Debug.LogWarning("1q84 ChangeEnergyItemCount");
        Debug.Log(count);
        InGameItem item = this.energyItem;
        InGameItemSettings itemSettings = item.settings;
        int maxValue = itemSettings.maxAmount;
        if (count < 0)
        {
            count = 0;
        }

        InGameItemTimeCost timeCost = itemSettings.timeCost;

        long fillStartTime = item.fillStartTime;

        int autoFillMax = timeCost.maxAutoFillCount;
        if (timeCost.autoFillEnabled && fillStartTime == 0 && count < autoFillMax)
        {
            fillStartTime = Utils.GetGMTInSeconds();
        }
        else if (fillStartTime > 0 && count >= autoFillMax)
        {
            fillStartTime = 0;
        }

        _userData.SetInGameItem(item, count, fillStartTime, false, save);

        return count;
    }

    /// <summary>
    /// Energy from packs goes through here, so it can exceed the normal maximum.
    /// </summary>
    public void AddEnergy(int addCount = 1)
    {
        int count = this.energyItem.count + addCount;
        ChangeEnergyItemCount(count, true);
    }

    /// <summary>
    /// Casts between two enums, which relies on PreBoosterType and BoosterType sharing numeric
    /// values for the same booster.
    /// </summary>
    public bool IsPreBoosterUnlocked(PreBoosterType type)
    {
        return _userData.IsPreBoosterUnlocked((BoosterType)type);
    }

    #region Initail

    public int energyPackSmallCount
    {
        get
        {
            return _userData.energyPackSmallCount;
        }
        set
        {
            _userData.energyPackSmallCount = value;
        }
    }

    public int energyPackMidCount
    {
        get
        {
            return _userData.energyPackMidCount;
        }
        set
        {
            _userData.energyPackMidCount = value;
        }
    }

    public int energyPackLargeCount
    {
        get
        {
            return _userData.energyPackLargeCount;
        }
        set
        {
            _userData.energyPackLargeCount = value;
        }
    }

    public int startPackBuyCount
    {
        get
        {
            return _userData.startPackBuyCount;
        }
        set
        {
            _userData.startPackBuyCount = value;
        }
    }

    public int refillEnergyFirstBuyCount
    {
        get
        {
            return _userData.refillEnergyFirstBuyCount;
        }
        set
        {
            _userData.refillEnergyFirstBuyCount = value;
        }
    }

    public int saveMeFirstBuyCount
    {
        get { return 1; }
        set
        {
            _userData.saveMeFirstBuyCount = value;
        }
    }

    public int playLevelOneFirstCount
    {
        get
        {
            return _userData.playLevelOneFirstCount;
        }
        set
        {
            _userData.playLevelOneFirstCount = value;
        }
    }

    /// <summary>
    /// Stored on UserData; this class only reads and writes it.
    /// </summary>
    public int continuousDieTimes
    {
        get
        {
            return _userData.continuousDieTimes;
        }
        set
        {
            _userData.continuousDieTimes = value;
        }
    }
    #endregion
    //存本地客户端信息
    public void SetString(string key, string value, bool save = false)
    {
        // save defaults to false, so values set through these helpers persist only at a later
        // UserData save.
        userData.SetString(key, value, save);
    }

    public string GetString(string key)
    {
        return userData.GetString(key);
    }

    public void SetInt(string key, int value, bool save = false)
    {
        userData.SetInt(key, value, save);
    }

    public int GetInt(string key)
    {
        return userData.GetInt(key);
    }

    public void SetBool(string key, bool value, bool save = false)
    {
        userData.SetBool(key, value, save);
    }

    public bool GetBool(string key)
    {
        return userData.GetBool(key);
    }

    public void SetLong(string key, long value, bool save = false)
    {
        userData.SetLong(key, value, save);
    }

    public long GetLong(string key)
    {
        return userData.GetLong(key);
    }


    #region PlayerChanged
    /// <summary>
    /// Reads PlayerPrefs directly, with the guest name as default, so it works before Instance
    /// exists. Its setter does not update _currentPlayerId of a running manager.
    /// </summary>
    public static string CurrentPlayerID
    {
        get
        {
            var temp = PlayerPrefs.GetString(DataManager.currentPlayerIdStoreKey, UserData.guestPlayerName);
            return temp;
        }
        set
        {
            PlayerPrefs.SetString(DataManager.currentPlayerIdStoreKey, value);
        }
    }

    /// <summary>
    /// True while the stored id equals the guest name, including when no id was ever stored.
    /// </summary>
    public static bool IsGuestPlayer
    {
        get
        {
            return CurrentPlayerID == UserData.guestPlayerName;
        }
    }

    /// <summary>
    /// Saves the outgoing player before loading the new one. A null or empty id changes nothing and
    /// returns the current data.
    /// </summary>
    public UserData SwitchLocalPlayer(string playerId, bool isReloadScene = false)
    {
        if (!string.IsNullOrEmpty(playerId))
        {
            _userData.Save();
            ResetUserData(new UserData(playerId, this), isReloadScene);
        }

        return _userData;
    }

    /// <summary>
    /// The new data becomes current, its id is recorded and flushed, and items, cached fields and
    /// roadblocks are rebuilt. A settings reload is flagged for the next CheckAndUpdateGameData,
    /// UserChanged is raised, and the menu scene loads when asked.
    /// </summary>
    public void ResetUserData(UserData newData, bool isReloadScene = false)
    {
        _userData = newData;
        SwitchPlayerId(_userData.playerId);
        // Items need the settings table, which is kept across players because settings do not
        // depend on the player.
        _userData.InitInGameItems(_inGameItemSettings);

        _inGameItems = _userData.inGameItems;
        _energyItem = GetInGameItem(InGameItemKeys.GetEnergyKey());

        _currentLevelSetName = _userData.currentLevelSetName;
        _currentLevelMode = _userData.currentLevelMode;

        _lastUserDataSyncTime = Utils.GetGMTInSeconds();

        // The new player can belong to other segments, so the settings are reloaded on the next
        // CheckAndUpdateGameData.
        gameSettingsMustUpdate = true;
        InitRoadblocks();
        CheckVersionChanges();
        EventManager.UserChanged(_userData.playerId, _userData);
        if (isReloadScene)
        {
            SceneController.sceneArguments = null;
            SceneController.LoadScene("Menu");
        }
    }
    #endregion

    //RewardSystemDownload
    private void LoadLocalSpecialEvents()
    {
        // Uses specialEventSettings from the game settings, so it must run after LoadGameSettings.
        // Every active event is listed, but it gets levels only when its bundle was cached.
        if (specialEventSettings == null || specialEventSettings.Length == 0)
        {
            return;
        }
        
        foreach (SpecialEventSettings eventSetting in specialEventSettings)
        {
            if (eventSetting != null && eventSetting.isActive)
            {
                SpecialEventData specialEvent = new SpecialEventData(eventSetting.eventUserData.eventName, null, 0, eventSetting.eventUserData.minLevel, eventSetting.eventUserData.startTime, eventSetting.eventUserData.endTime);
                _specialEvents.Add(specialEvent);
                bool cached = CNAssetBundleManager.CacheLocalSpecialEventBundle(eventSetting);
                if (cached)
                {
                    InitLocalSpecialEventData(specialEvent);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as InitSpecialEventData, but reading the locally cached assets.
    /// </summary>
    private void InitLocalSpecialEventData(SpecialEventData specialEvent)
    {
        if (specialEvent == null)
        {
            return;
        }
        string setName = specialEvent.eventName;
        XmlNodeList levelDataList;
        XmlNodeList levelRewardList;
        XmlNodeList timedLevelRewardList;
        bool success = specialEvent.InitLocalAssets(out levelDataList, out levelRewardList, out timedLevelRewardList);
        if (!success)
        {
            Debug.LogError(setName + " Assets are corrupted!");
            return;
        }

        if (_levels == null)
        {
            _levels = new Dictionary<string, LevelData[]>();
        }

        int levelCount = Mathf.Min(levelDataList.Count, Config.TotalLevel);
        LevelData[] levelDataArry = new LevelData[levelCount];
        for (int i = 0; i < levelCount; i++)
        {
            levelDataArry[i] = new LevelData(levelDataList[i].ChildNodes);
        }

        _levels[setName] = levelDataArry;
        UpdateLevelDataWithSettings(setName);

        _rewardManager.SetLevelRewards(setName, levelRewardList);
        _rewardManager.SetTimedLevelRewards(setName, timedLevelRewardList);
    }

    #region Enum
    /// <summary>
    /// Exact, case-sensitive match against the enum's names, so "bomb" does not match "Bomb" and
    /// numeric strings never match.
    /// </summary>
    public static Boolean isEnumHas(string name, System.Type type)
    {
        string[] stringArray = Enum.GetNames(type);
        foreach (string e in stringArray)
        {
            if (String.Equals(name, e))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null instead of throwing when the name is not defined, and Enum.Parse runs only for
    /// names that exist.
    /// </summary>
    public static System.Object StringToEnum(string str, System.Type type)
    {
        if (!isEnumHas(str, type))
        {
            return null;
        }
        return Enum.Parse(type, str);
    }
    #endregion

    #region WeekGetHardcoin

    /// <summary>
    /// Resets the daily hard coin reward counter; called from InitLastQuitDay on a new day.
    /// </summary>
    private void UpdataDataEveryDay()
    {
        userData.SetInt("todayHardCoinRewardTimes", 0);
    }

    /// <summary>
    /// Resets the weekly counter; called from InitLastQuitWeek when a new week starts.
    /// </summary>
    private void UpdataDataEveryWeek()
    {
        userData.SetInt("weekHardCoinRewardTimes", 0);
    }

    private int weekHardCoinRewardTimes;

    /// <summary>
    /// Backed by the UserData key, not by the private field of the same name.
    /// </summary>
    public int WeekHardCoinRewardTimes
    {
        get
        {
            return userData.GetInt("weekHardCoinRewardTimes");
        }
        set
        {
            userData.SetInt("weekHardCoinRewardTimes", value);
        }
    }
    public int todayHardCoinRewardTimes;

    public int tempSoftCoinCount = 0;

    #endregion

    #region Friend
    /// <summary>
    /// Rejects a change that would take the total below 0. Example: 5 points with -7 returns false
    /// and changes nothing, while -5 is allowed and leaves 0.
    /// </summary>
    public bool ChangeFriendPoint(int count)
    {
        if (userData.FriendPoint + count >= 0)
        {
            userData.FriendPoint += count;
            return true;
        }
        return false;
        
    }
    #endregion
}
