/*
 * Runs a map-side button that lets the player watch a rewarded video ad for hard coins and then
 * counts down a cooldown. Init reads the coin reward from the ad settings. Outside iOS device
 * runtime it closes and hides the button; otherwise it calls InitRewardTimer, which picks a state
 * from three checks: whether ads are enabled, whether the coin reward is cooling down, and whether
 * an ad is loaded. SetAdBtnState is where each AdVideoState becomes a colour, a touch setting,
 * title text and visibility. A tap outside the cooldown states shows an ad with music muted, and
 * OnVideoAdsOver restores the music, pays out on success and enters VideoOver, which starts a new
 * cooldown whose countdown coroutine calls InitRewardTimer again when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Value holder filled once in CNButtonAdVideo.Init with the coins paid per watched ad and whether
/// ads were usable at that moment.
/// </summary>
public class AdVideoArgVO
{
    public int rewardNum;
    /// <summary>
    /// True only on iOS device runtime, when the SDK reports video ads enabled and the played-ad
    /// count is not above videoRewardMax.
    /// </summary>
    public bool adVideoEnableIndex;

    public void Init(int rewardNumArg, bool adVideoEnableIndexArg)
    {
        rewardNum = rewardNumArg;
        adVideoEnableIndex = adVideoEnableIndexArg;
    }
}

public class CNButtonAdVideo : CNMapSideButton
{
    /// <summary>
    /// Created in Init; ToObtainReward reads rewardNum from it, so Init must run before any reward
    /// is paid.
    /// </summary>
    private AdVideoArgVO adArg;

    public enum AdVideoState
    {
        None = 0,
        Enable,                     // 可以播放广告的状态下
        /// <summary>
        /// Ads are enabled but none is loaded; like None and AdVideoClose, this state hides the
        /// button.
        /// </summary>
        Disable,
        CoolDowning,                // 倒计时状态
        VideoOver,                  // 视频播放完毕
        AdVideoClose,               // 可能由于后台配表而删除此功能
        ShowingAd,                  // 正在播放广告
    }

    /// <summary>
    /// Format string with two slots for zero-padded minutes and seconds; it is set only on the iOS
    /// path of Init.
    /// </summary>
    private string timerText;
    /// <summary>
    /// Music setting saved when an ad starts, so that OnVideoAdsOver can put it back.
    /// </summary>
    private bool isOldMusicOn;

    /// <summary>
    /// Result of the last ad playback, both written in OnVideoAdsOver.
    /// </summary>
    private string videoAdsMsg = string.Empty;
    private bool isVideoAdsSuccess = false;

    /// <summary>
    /// Always written through SetAdBtnState; On_ButtonUp reads it to turn taps during a cooldown
    /// into a tip.
    /// </summary>
    public AdVideoState adVideoState;

    public CNButtonAdVideoMiniLabel videoMiniLabel;

    #region timer

    /// <summary>
    /// Seconds waited between countdown label refreshes in OnTimerLabelUpdate.
    /// </summary>
    private float _timerInterval = 1f;
    /// <summary>
    /// Replaced by a new timer in StartRewardCD, and read again from dataManager.coinRewardTimer
    /// each time the countdown coroutine starts.
    /// </summary>
    private Timer coinRewardTimer;

    #endregion

    public override void Init()
    {
        // base.Init sets dataManager, which the iOS check and the later reward and timer code
        // read, so it must come first.
        base.Init();

        // The title stays empty until a state sets it.
        titleLabel.text = string.Empty;
        adArg = new AdVideoArgVO();
        int rewardCoinNum = DataManager.Instance.adSettings.rewardCoinSet;
        bool adVideoArg = false;
        #region Yodo IOS AdVideo Support
        if(KTManager.IsIOSDeviceRuntime)
        {
            // Uses <=, so a count equal to the maximum still allows an ad: with videoRewardMax 5,
            // a count of 5 gives true and a count of 6 gives false.
            adVideoArg = (Yodo1SDK.IsVideoAdsEnabled &&
                          (AdManager.Instance.coinVideoAdPlay <= dataManager.adSettings.videoRewardMax)) ? true : false;
        }
        #endregion

        adArg.Init(rewardCoinNum, adVideoArg);

        // The badge shows "x" plus the amount, so a reward of 20 reads "x20".
        videoMiniLabel.SetRewardNum(rewardCoinNum);

        // Outside iOS device runtime the button is closed, which deactivates it, and the timer
        // setup is skipped.
        if (!KTManager.IsIOSDeviceRuntime)
        {
            SetAdBtnState(AdVideoState.AdVideoClose);
            return;
        }

        timerText = "{0} : {1}";
        // Chooses the first real state and may start the countdown.
        InitRewardTimer();
    }

    /// <summary>
    /// Records the state, then sets five view options. They start as grey, untouchable, title set
    /// to empty, and shown; each case overrides the ones it needs before SetAdBtnView applies them.
    /// </summary>
    private void SetAdBtnState(AdVideoState arg)
    {
        adVideoState = arg;
        bool useFullColor = false;
        bool setBtnTouchAbleIndex = false;
        bool setTitleTextIndex = true;
        string titleLabelText = string.Empty;
        bool showAdVideoBtnIndex = true;

        //隐藏广告倒数miniLabel
        videoMiniLabel.gameObject.SetActive(false);
        switch (arg)
        {
            case AdVideoState.None:
                showAdVideoBtnIndex = false;
                break;

            case AdVideoState.Enable:

                // Full white; the other visible states use the 107/255 grey.
                useFullColor = true;
                setBtnTouchAbleIndex = true;
                titleLabelText = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/FREE_TO_RECEIVE");
                // Only this state shows the reward badge again, since every state change first
                // hides it.
                videoMiniLabel.gameObject.SetActive(true);
                break;

            case AdVideoState.Disable:

                showAdVideoBtnIndex = false;
                break;

            // The title is left alone so the countdown coroutine owns the label. The button stays
            // touchable so that taps reach On_ButtonUp and raise the cooldown tip.
            case AdVideoState.CoolDowning:

                useFullColor = false;
                setBtnTouchAbleIndex = true;
                setTitleTextIndex = false;
                StartUpdateTimerLabel();
                break;

            // Entered after every ad, whether it succeeded or failed; StartRewardCD creates the
            // new timer and starts the label updates.
            case AdVideoState.VideoOver:

                useFullColor = false;
                setBtnTouchAbleIndex = true;
                titleLabelText = string.Empty;
                StartRewardCD();
                break;
            case AdVideoState.AdVideoClose:
                showAdVideoBtnIndex = false;
                break;

            // Grey and untouchable until OnVideoAdsOver moves the button to VideoOver.
            case AdVideoState.ShowingAd:
                useFullColor = false;
                setBtnTouchAbleIndex = false;
                titleLabelText = string.Empty;
                break;

            default:
                break;
        }

        SetAdBtnView(useFullColor,
            setBtnTouchAbleIndex,
            setTitleTextIndex,
            titleLabelText,
            showAdVideoBtnIndex
           );
    }

    /// <summary>
    /// When hidden, only the GameObject is deactivated and colour, touch and text are left as they
    /// were. Deactivation fires OnDisable, so the controller restacks the visible buttons.
    /// </summary>
    private void SetAdBtnView(bool useFullColor,
                              bool setBtnTouchAbleIndex,
                              bool setTitleTextIndex,
                              string titleLabelText,
                              bool showAdBtnIndex
                             )
    {
        if (showAdBtnIndex)
        {
            SetButtonVideoColor(useFullColor);

            button.isActive = setBtnTouchAbleIndex;

            if (setTitleTextIndex)
            {
                titleLabel.text = titleLabelText;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tints buttonBG white for the enabled state and grey otherwise; alpha is 1 in both branches.
    /// </summary>
    private void SetButtonVideoColor(bool fullColor)
    {
        float r = 0f;
        float g = 0f;
        float b = 0f;
        float a = 0f;

        if (fullColor)
        {
            r = 1f;
            g = 1f;
            b = 1f;
            a = 1f;
        }
        else
        {
            r = 107f / 255f;
            g = 107f / 255f;
            b = 107f / 255f;
            a = 255 / 255f;
        }

        buttonBG.color = new Color(r, g, b, a);
    }

    /// <summary>
    /// Adds rewardNum to hardCoin, shows the reward popup, passes it to the controller through
    /// OnOpenNewPopup, and logs a custom event.
    /// </summary>
    private void ToObtainReward()
    {
        dataManager.hardCoin += adArg.rewardNum;
        Popup rewardCoinPopup = PopupManager.CreateVideoAdRewardPopup(adArg.rewardNum);
        rewardCoinPopup.Show(true, true);
        OnOpenNewPopup(rewardCoinPopup);

        #region DTrace
        Yodo1SDK.CustomEvent("AD_Coins_Reward");
        #endregion

    }

    /// <summary>
    /// In CoolDowning or VideoOver a tap only invokes the controller's cooldown tip action, if one
    /// is set. Any other tap logs the start events and shows an ad only if ads are enabled and one
    /// is loaded; otherwise the state is left unchanged.
    /// </summary>
    protected override void On_ButtonUp(Button button)
    {
        Debug.Log("----------------" + button.buttonName + "-----------------");

        if (adVideoState == AdVideoState.CoolDowning || adVideoState == AdVideoState.VideoOver)
        {
            if (controller.OnShowAdVideoCDTip != null)
            {
                controller.OnShowAdVideoCDTip();
            }

            return;
        }

        #region DTrace
        Yodo1SDK.CustomEvent("AD_Coins_Start");

        // AD Coins Burbled         
        DPlusEventManager.Instance.AddApplicationCoinAd();
        #endregion
        
        #region AD Video

        if (Yodo1SDK.IsVideoAdsEnabled)
        {
            Debug.LogWarning(">>> VideoAds is Enabled");

            if (Yodo1SDK.HasVideoAds)
            {
                // 防止重按
                SetAdBtnState(AdVideoState.ShowingAd);

                Yodo1SDK.ShowVideoAds(OnVideoAdsOver);
                isOldMusicOn = dataManager.isMusicEnabled;

                dataManager.isMusicEnabled = false;
            }
            else
            {
                Debug.LogWarning(">>> No VideoAds to play.");
            }
        }
        else
        {
            Debug.LogWarning(">>> VideoAds is Disabled");
        }
        #endregion
    }

    /// <summary>
    /// Restores the saved music setting and logs the result. The play count rises only on success,
    /// and that count is checked against videoRewardMax in Init.
    /// </summary>
    private void OnVideoAdsOver(bool success)
    {
        #region DTrace
        Yodo1SDK.CustomEvent("AD_Coins_Finish");
        #endregion

        dataManager.isMusicEnabled = isOldMusicOn;
            
        isVideoAdsSuccess = success;
        if (isVideoAdsSuccess)
        {
            #region D+
            DPlusEventManager.Instance.AddApplicationCoinAdSucceed();
            #endregion
            
            videoAdsMsg = "视频广告播放成功, 发放奖励!!!";
            AdManager.Instance.coinVideoAdPlay++;
            ToObtainReward(); 

        }
        else
        {
            #region D+
            DPlusEventManager.Instance.AddApplicationCoinAdFail();
            #endregion
            
            videoAdsMsg = "视频广告播放失败...";

            #region DTrace
            Yodo1SDK.CustomEvent("AD_Coins_Faild");
            #endregion

        }

        #region D+

        //ok and faild !!!
        DPlusEventManager.Instance.AddApplicationCoinAdFinish();
        
        #endregion
        
        // Failure also ends in VideoOver, so a failed ad starts a cooldown as well.
        SetAdBtnState(AdVideoState.VideoOver);
    }

    #region 倒数

    /// <summary>
    /// Order of checks: not iOS, nothing happens; ads disabled, AdVideoClose (hidden); cooling
    /// down, CoolDowning; ad loaded, Enable; otherwise Disable (hidden). It is called from Init and
    /// again each time the countdown ends.
    /// </summary>
    public void InitRewardTimer()
    {
        if (!KTManager.IsIOSDeviceRuntime)
        {
            return;
        }

        Debug.Log(">>> IsVideoAdsEnabled: " + Yodo1SDK.IsVideoAdsEnabled);
        if (Yodo1SDK.IsVideoAdsEnabled)
        {

            if (dataManager.IsCoinRewardCooldown)
            {
                SetAdBtnState(AdVideoState.CoolDowning);

                Debug.LogWarning("1q84 Coool~");
                
            }
            else
            {
                if (Yodo1SDK.HasVideoAds)
                {
                    SetAdBtnState(AdVideoState.Enable);
                }
                else
                {
                    SetAdBtnState(AdVideoState.Disable);
                }
            }
        }
        else
        {
            SetAdBtnState(AdVideoState.AdVideoClose);
            
        }

        
    }

    /// <summary>
    /// Creates and starts a fresh timer through dataManager, then starts the label updates.
    /// </summary>
    public void StartRewardCD()
    {
        coinRewardTimer = dataManager.CreateCoinRewardTimer();
        coinRewardTimer.StartTimer();
        StartUpdateTimerLabel();
    }

    /// <summary>
    /// Stopping first keeps a single countdown running. The coroutine is started by name so that
    /// StopCoroutine with the same string can stop it.
    /// </summary>
    public void StartUpdateTimerLabel()
    {
        StopUpdateTimerLabel();
        StartCoroutine("OnTimerLabelUpdate");
    }

    public void StopUpdateTimerLabel()
    {
        StopCoroutine("OnTimerLabelUpdate");
    }

    /// <summary>
    /// A null timer counts as already expired. Otherwise the label is refreshed once per interval
    /// until isTimeUp. Only minutes and seconds are shown, so 1 h 5 min 3 s reads "05 : 03".
    /// </summary>
    IEnumerator OnTimerLabelUpdate()
    {
        Debug.Log(">>>>>>> OnTimerLabelUpdate + coinRewardTimer: " + coinRewardTimer);
        coinRewardTimer = dataManager.coinRewardTimer;
        if (coinRewardTimer == null)
        {
            OnTimerIsUp();
            yield break;
        }

        while (!coinRewardTimer.isTimeUp)
        {
            int hours = 0;
            int min   = 0;
            int sec   = 0;

            coinRewardTimer.GetTime(out hours, out min, out sec);
            SetTimerLabel(min, sec);

            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
        }

        OnTimerIsUp();
    }

    private void SetTimerLabel(int min, int sec)
    {
        // D2 pads to two digits: min 5 and sec 3 give "05 : 03".
        titleLabel.text = string.Format(timerText, min.ToString("D2"), sec.ToString("D2"));
    }

    /// <summary>
    /// Re-checks the state. If the cooldown still reports active, CoolDowning starts the countdown
    /// again.
    /// </summary>
    private void OnTimerIsUp()
    {
        StopUpdateTimerLabel();
        InitRewardTimer();
    }

    #endregion
}
