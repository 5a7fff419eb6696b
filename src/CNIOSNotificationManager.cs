/*
 * Keeps iOS notification state in a lazily created singleton and works out the values a
 * notification schedule needs: how long until energy is full again, and when the next daily
 * reminder falls. Energy figures are read fresh on each property access. The energy timer comes
 * from MainTimer, and the counts come from DataManager's energy item through SetEnergyCount, which
 * overwrites the cached count fields. Reminder timing depends on iSlashBackgroundTime, so callers
 * must set it before reading notificationalTime or canCreateNotificationClose. Localized messages
 * are loaded once, when the constructor runs Init.
 */
using System;

/// <summary>
/// iOS的调度通知
/// </summary>

public class CNIOSNotificationManager {

    private CNIOSNotificationManager()
    {
        // Init runs inside the private constructor, so messages and dataManager are set once, on
        // the first read of Instance; calling InitNotificationVar again reloads the localized
        // texts.
        Init();
    }

    static CNIOSNotificationManager _instance = null;
    static readonly object padlock = new object();
    /// <summary>
    /// Hour of the day (it is passed to AddHours on a midnight date) used by notificationalTime and
    /// canCreateNotificationClose as the daily reminder time.
    /// </summary>
    static int setTime = 19;

    public static CNIOSNotificationManager Instance
    {
        get
        {

            // The check and the creation share one lock, so two threads reading Instance at the
            // same moment cannot each build their own instance.
            lock (padlock)
            {
                if (_instance == null)
                {
                    _instance = new CNIOSNotificationManager();
                }
                return _instance;
            }
        }
    }
    /// <summary>
    /// query后台关闭应用的时间
    /// </summary>
    public DateTime iSlashBackgroundTime;

    /// <summary>
    /// Looks the timer up again on every read, by the energy key; the explicit cast throws if
    /// MainTimer holds a timer of another type under that key.
    /// </summary>
    public InGameItemTimer energyTimer
    {
        get
        {
            InGameItemTimer _energyTimer = null;
            MainTimer mainTimer = MainTimer.Instance;
            _energyTimer =
            (InGameItemTimer)mainTimer.GetTimer(InGameItemKeys.GetEnergyKey());
            return _energyTimer;
        }
    }

    /// <summary>
    /// True when major energy is below half of its maximum: 2 of 5 gives 0.4 and true, 3 of 5 gives
    /// 0.6 and false. Multiplying by 1.0f forces float division; integer division would give 0 for
    /// every count under the maximum. A maximum of 0 gives NaN or infinity, and both compare false.
    /// </summary>
    public bool energyNotificationIndex
    {
        get
        {
            SetEnergyCount();
            float energyMajorRatio = majorEnergyCount * 1.0f / maxMajorEnergyCount;
            if (energyMajorRatio < 0.5f)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Turns the timer's hour, minute and second reading into seconds; for example 0:12:30 gives
    /// 750.
    /// </summary>
    public int energyTimeInSeconds
    {
        get
        {
            int _energyTimeInSeconds = 0;
            int hour, minute, second;
            energyTimer.GetTime(out hour, out minute, out second);
            _energyTimeInSeconds = hour * 3600 + minute * 60 + second;
            return _energyTimeInSeconds;
        }
    }

    int energyTimeWithoutTiming
    {
        get
        {
            int _energyTimeWithoutTiming = 0;
            SetEnergyCount();
            // Example: maximum 5 and current 2 gives 3 missing, so 2 × EnergyGainTime; full or
            // over-full energy gives 0.
            int missingMajorEnergyCount = maxMajorEnergyCount - majorEnergyCount;
            int _energyGainTime = dataManager.EnergyGainTime;
            if (missingMajorEnergyCount > 0)
            {
                //少一个能量即当前正在计时恢复的这一个，减去一即可。
                _energyTimeWithoutTiming = (missingMajorEnergyCount - 1) * _energyGainTime;
            }
            return _energyTimeWithoutTiming;
        }
    }
    /// <summary>
    /// 能量恢复剩余时间
    /// </summary>
    public int refillEnergyTime
    {
        get
        {
            int _refillEnergyTime = 0;
            // Example: timer at 750 s, 3 units missing and a gain time of 1800 gives 750 + 3600 =
            // 4350 seconds.
            _refillEnergyTime = energyTimeInSeconds + energyTimeWithoutTiming;
            // Once the timer is up, its reading no longer counts toward the refill, so it is taken
            // back out and only the queued units remain; the property reads the timer a second
            // time to do this.
            if (energyTimer.isTimeUp)
            {
                _refillEnergyTime -= energyTimeInSeconds;
            }
            return _refillEnergyTime;
        }
    }

    /// <summary>
    /// Five localized come-back texts, gathered in order into msgArr by InitNotificationVar.
    /// </summary>
    private string msg1, msg2, msg3, msg4, msg5;
    /// <summary>
    /// 提示信息（能量恢复提醒）
    /// </summary>
    private string refillEnergyMsg;
    private string[] msgArr;
    /// <summary>
    /// 体力量满
    /// </summary>
    private int maxMajorEnergyCount;
    /// <summary>
    /// Filled by SetEnergyCount through Energy.GetEnergyCounts; these hold whatever the last
    /// property read left until another read refreshes them.
    /// </summary>
    private int majorEnergyCount;
    private int minorEnergyCount;

    private DataManager dataManager;

    public void Init()
    {
        InitNotificationVar();
        dataManager = DataManager.Instance;
    }
    public void InitNotificationVar()
    {
        msg1 = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/COME_BACK_1");
        msg2 = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/COME_BACK_2");
        msg3 = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/COME_BACK_3");
        msg4 = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/COME_BACK_4");
        msg5 = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/COME_BACK_5");
        refillEnergyMsg = I2.Loc.LocalizationManager.GetTermTranslation("NOTIFICATION/ENERGY_FULL");

        msgArr = new string[] { msg1, msg2, msg3, msg4, msg5 };
    }

    /// <summary>
    /// The maximum uses integer division, so maxAmount 500 with energyUnit 100 gives 5, and any
    /// remainder is dropped.
    /// </summary>
    private void SetEnergyCount()
    {
        InGameItem ingameItem = DataManager.Instance.energyItem;
        int count = ingameItem.count;
        InGameItemSettings settings = ingameItem.settings;
        Energy.GetEnergyCounts(count, out majorEnergyCount, out minorEnergyCount);
        maxMajorEnergyCount = settings.maxAmount / DataManager.Instance.basicSettings.energyUnit;
    }

    /// <summary>
    /// 注册Notification 
    /// </summary>
    public void RegistNotification()
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }


    private void CreateNotification(string message, DateTime date, bool isRepeated = false)
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }

    /// <summary>
    /// 完全清空Notification
    /// </summary>
    public void CleanNotification()
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }

    public void IOSAddNotification()
    {
    }

    public void RefillEnergyNotification()
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }

    /// <summary>
    /// iSlash在登录的时候调用 
    /// </summary>
    void ISlashLoginNotification()
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }

    /// <summary>
    /// 对推送时间进行调整，改为最近的未来推送
    /// </summary>
    DateTime notificationalTime
    {
        get
        {
            // Only the time of day of iSlashBackgroundTime matters; the date comes from
            // DateTime.Today on the local clock. With setTime 19, a background time of 18:59:59 or
            // exactly 19:00:00 gives tomorrow at 19:00, and 19:00:01 gives the day after tomorrow
            // at 19:00.
            DateTime _notificationalTime = DateTime.Today;
            int _iSlashBackgroundHour = iSlashBackgroundTime.Hour;
            int _iSlashBackgroundMinute = iSlashBackgroundTime.Minute;
            int _iSlashBackgroundSecond = iSlashBackgroundTime.Second;

            DateTime _tomorrow = DateTime.Today.AddDays(1);
            DateTime _dayAfterTomorrow = DateTime.Today.AddDays(2);
            DateTime _tomorrowAtSetTime = _tomorrow.AddHours(setTime);
            DateTime _dayAfterTomorrowAtSetTime = _dayAfterTomorrow.AddHours(setTime);

            // Taken together, the three flags mean "strictly later than setTime:00:00";
            // milliseconds are ignored.
            bool afterHour = _iSlashBackgroundHour > setTime;
            bool afterMinute = _iSlashBackgroundHour == setTime && _iSlashBackgroundMinute > 0;
            bool afterSecond = _iSlashBackgroundHour == setTime && _iSlashBackgroundMinute == 0 &&
                _iSlashBackgroundSecond > 0;
            if (afterHour || afterMinute || afterSecond)
            {
                _notificationalTime = _dayAfterTomorrowAtSetTime;
            }
            else
            {
                _notificationalTime = _tomorrowAtSetTime;
            }
            return _notificationalTime;
        }
    }

    /// <summary>
    /// 是否可以调用推送，周期性推送跨度小于周期的话，不重复继续调用
    /// </summary>
    bool canCreateNotificationClose
    {
        get
        {
            bool _canCreateNotificationClose = true;
            int _iSlashBackgroundHour = iSlashBackgroundTime.Hour;
            int _iSlashBackgroundMinute = iSlashBackgroundTime.Minute;
            int _iSlashBackgroundSecond = iSlashBackgroundTime.Second;

            // False only when the background time is setTime:00:00 exactly to the second; every
            // other time gives true.
            if (_iSlashBackgroundHour == setTime &&
                _iSlashBackgroundMinute == 0 &&
                _iSlashBackgroundSecond == 0)
            {
                _canCreateNotificationClose = false;
            }
            return _canCreateNotificationClose;
        }
    }

    public void TestNotification() {
    }

    /// <summary>
    /// app退出前执行notification 策略
    /// </summary>
    public void QuitNotification()
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }

    /// <summary>
    /// app进入后台和回到前台时执行notification 策略选择
    /// </summary>
    /// <param name="paused"></param>
    public void PauseNotification(bool paused)
    {
        if (!CNUIShowHelper.IsIOSPlatform)
        {
            return;
        }
    }
}
