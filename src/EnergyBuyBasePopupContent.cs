/*
 * Drives a popup that shows the player's energy and sells refills, infinite-energy time and
 * ad-rewarded energy. Awake caches the managers and the energy item, Init fills the title, price
 * and count, and then the UpdateEnergyCount, UpdateContent and UpdateTimer chain keeps the count
 * label and countdown in step with events from EventManager and MainTimer. Button presses go
 * through PurchaseEnergy, which picks the infinite or refill path and reports a PurchaseStatus;
 * NotEnoughCoin hands off to the hard-coin shop. Server and store callbacks then end in the
 * succeed, failed or error handlers, which read and clear the shared waiting-for-coin state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixtefen;
using TMPro;

public class EnergyBuyBasePopupContent : PopupContent
{
    /// <summary>
    /// Count values start at -1 so the first UpdateContent always sees a change from the old values
    /// and draws the label.
    /// </summary>
    protected int energyCount = -1;
    protected int maxEnergyCount = -1;
    protected int maxAutoFillEnergyCount = -1;

    private int oldEnergyCount = -1;
    private int oldMaxEnergyCount = -1;

    /// <summary>
    /// When true, energy changes redraw the popup even while it is not on screen; otherwise the
    /// redraw waits for OnEnterScreen.
    /// </summary>
    protected bool updateInBackground = true;

    [Header("Base - Linked Objects")]
    public GameObject energyIcon;
    public GameObject energyCountContainer;
    public TextMeshPro energyCountLabel;
    public TextMeshPro timeCounterLabel;
    public TextMeshPro descLabel;
    public PurchaseButton refillButton;
    public SpriteRenderer infinitySymbol;

    [Header("Base - Sprites")]
    public Sprite energyIconSprite;

    [Header("Base - Prefabs")]
    public GameObject purchaseAnimPrefab;

    protected DataManager dataManager;
    protected AdManager adManager;
    protected GameAPI gameAPI;

    protected InGameItem energy;
    protected InGameItemSettings energySettings;
    protected InGameItemCost energyCost;
    protected InGameItemTimer energyTimer;
    protected Timer energyVideoTimer;

    protected bool useSpecialCost = false;
    protected bool hasInfiniteEnergy = false;

    private CoinType energyCurrency;
    protected bool isTimerRunning = false;

    // Energy refill flow related...

    private Animator animator;

    /// <summary>
    /// Set when a refill request is sent, so the next animated UpdateContent plays the purchase
    /// effect instead of the plain count-change trigger.
    /// </summary>
    protected bool willPlayPurchaseAnimation = false;
    protected bool energyPurchased = false;

    protected bool willContentUpdateAfterEnterScreen = false;
    /// <summary>
    /// True while the player is in the coin shop buying coins for energy; it routes purchase
    /// results to the coin popup instead of this one.
    /// </summary>
    protected bool isWaitingCoinPurchase = false;

    private CoinBuyPopupContent coinBuyPopup;
    protected Popup coinBuyInfoPopup;

    protected bool outOfEnergy = false;

    protected string refererInfo;
    protected string popupNameForAnalytics;

    private string timerText;

    private bool isOldMusicOn;

    /// <summary>
    /// Each entry is {cumulative percent threshold, energy reward}, built lazily by
    /// InitEnergyReward.
    /// </summary>
    private List<int[]> rewardEnergyRatio = null;
    /// <summary>
    /// One-shot flag set by an infinite-energy button and consumed by the next PurchaseEnergy call.
    /// </summary>
    private bool isPurchaseEnergyInfinite = false;
    /// <summary>
    /// Caches singletons and the energy item before Init runs; the localized countdown format is
    /// fetched once here and reused on every tick.
    /// </summary>
    protected virtual void Awake()
    {
        dataManager = DataManager.Instance;
        adManager = AdManager.Instance;

        energy = dataManager.energyItem;
        energySettings = energy.settings;

        hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;
        if(hasInfiniteEnergy)
        {
            SetEnergyAsInfinite();
        }

        animator = GetComponent<Animator>();

        timerText = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/MORE_IN_XX_YY");
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Counts are read before the price and timer are set up, and UpdateContent(false) writes the
    /// label directly with no animation. useSpecialOffer picks specialCost over the normal cost for
    /// both the button and the refill price check.
    /// </summary>
    protected void Init(string title, bool useSpecialOffer, bool anOutOfEnergy, string aRefererInfo, string aPopupNameForAnalytics)
    {
        outOfEnergy = anOutOfEnergy;
        refererInfo = aRefererInfo;
        popupNameForAnalytics = aPopupNameForAnalytics;

        popup.SetTitleText(title);

        UpdateEnergyCount();

        useSpecialCost = useSpecialOffer;
        energyCost = useSpecialOffer ? energySettings.specialCost : energySettings.cost;
        refillButton.SetPrice(energyCost);

        UpdateTimer();

        UpdateContent(false);
    }

    /// <summary>
    /// Fetches the energy timer from MainTimer on every call. The countdown only runs when the
    /// timer is running and energy is below the auto-fill cap; infinite energy or a missing timer
    /// always stops it.
    /// </summary>
    void UpdateTimer()
    {
        energyTimer = (InGameItemTimer)MainTimer.Instance.GetTimer(InGameItemKeys.GetEnergyKey());

        if(hasInfiniteEnergy || energyTimer == null)
        {
            StopTimer();
        }
        else
        {
            UpdateEnergyCount();  //放CheckTimer里会导致回复时延迟一秒
            if (energyTimer.isRunning && energyCount < maxAutoFillEnergyCount)
            {
                StartTimer();
            }
            else
            {
                StopTimer();
            }
        }
    }

    /// <summary>
    /// Sets the ad cooldown to startTime plus rewardEnergyCD, either by adding a new timer or by
    /// moving the end time of the existing one. It restarts the timer only if it is neither running
    /// nor finished.
    /// </summary>
    protected void StartVideoADEngeryTimer(long startTime)
    {
        string engeryTimerName = "VideoADEngery";
        Timer curEngeryTimer = MainTimer.Instance.GetTimer(engeryTimerName);

        if (curEngeryTimer == null)
        {
            MainTimer.Instance.Add(new Timer(engeryTimerName, startTime + dataManager.adSettings.rewardEnergyCD));
        }
        else
        {
            curEngeryTimer.SetEndTime(startTime + dataManager.adSettings.rewardEnergyCD);
            if (!curEngeryTimer.isRunning && !curEngeryTimer.isTimeUp)
            {
                curEngeryTimer.StartTimer();
            }
        }
    }

    /// <summary>
    /// Polls the energy timer every 0.1 s of unscaled time, so the label keeps ticking while the
    /// game is paused; hours are ignored and only minutes and seconds are shown.
    /// </summary>
    IEnumerator CheckTimer()
    {
        while(true)
        {
            int hour;
            int min;
            int sec;
            energyTimer.GetTime(out hour, out min, out sec);

            SetTimerLabel(min, sec);

            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }


    /// <summary>
    /// Both caps use integer division by energyUnit; with maxAmount 100 and energyUnit 20,
    /// maxEnergyCount is 5.
    /// </summary>
    protected void UpdateEnergyCount()
    {
        int extraCount;
        int energyUnit = dataManager.basicSettings.energyUnit;
        Energy.GetEnergyCounts(energy.count, out energyCount, out extraCount);

        maxEnergyCount = energySettings.maxAmount / energyUnit;
        maxAutoFillEnergyCount = energySettings.timeCost.maxAutoFillCount / energyUnit;
    }

    /// <summary>
    /// The guard stops a second coroutine from starting. The coroutine is started by name because
    /// StopCoroutine(string) in StopTimer only stops coroutines started that way.
    /// </summary>
    protected void StartTimer()
    {
        if(isTimerRunning) return;
        isTimerRunning = true;

        ShowTimerLabel();

        StartCoroutine("CheckTimer");
    }

    protected void StopTimer()
    {
        if(!isTimerRunning) return;
        isTimerRunning = false;

        StopCoroutine("CheckTimer");

        HideTimerLabel();
    }

    void SetTimerLabel(int min, int sec)
    {
        // Both values are padded to two digits, so 3 min 7 s gives "03" and "07" in the localized
        // format.
        timeCounterLabel.text = string.Format(timerText, min.ToString("D2"), sec.ToString("D2"));
    }

    protected virtual void ShowTimerLabel()
    {
        timeCounterLabel.gameObject.SetActive(true);
    }

    protected virtual void HideTimerLabel()
    {
        timeCounterLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing under infinite energy or when neither count changed. In the animated branches
    /// the label text is not written here; only the non-animated branch sets it.
    /// </summary>
    protected virtual void UpdateContent(bool withAnimation)
    {
        if(!hasInfiniteEnergy)
        {
            if(energyCount != oldEnergyCount || maxEnergyCount != oldMaxEnergyCount)
            {
                if(withAnimation)
                {
                    if(willPlayPurchaseAnimation)
                    {
                        PlayPurchaseAnimation();
                    }
                    else
                    {
                        PlayEnergyCountChangeAnimation();
                    }
                }
                else
                {
                    UpdateEnergyCountLabel();
                }

                oldEnergyCount = energyCount;
                oldMaxEnergyCount = maxEnergyCount;
            }
        }
    }

    private void UpdateEnergyCountLabel()
    {
        // The separator slash is wrapped in a TextMeshPro colour tag, so 3 of 5 renders as 3/5
        // with a tinted slash.
        energyCountLabel.text = energyCount + "<#ff9572>/</color>" + maxEnergyCount;
    }

    /// <summary>
    /// The count is refreshed first because both UpdateContent and UpdateTimer compare against it.
    /// </summary>
    protected void UpdateAll(bool withAnimation = true)
    {
        UpdateEnergyCount();
        UpdateContent(withAnimation);
        UpdateTimer();
    }

    /// <summary>
    /// Centres the icon by zeroing its local x, then swaps the numeric counter for the infinity
    /// symbol.
    /// </summary>
    protected virtual void SetEnergyAsInfinite()
    {
        Vector3 pos = energyIcon.transform.localPosition;
        pos.x = 0;
        energyIcon.transform.localPosition = pos;

        infinitySymbol.gameObject.SetActive(true);
        energyCountContainer.SetActive(false);
    }
    //聚合支付请求回馈
    public virtual void EnergyPurchaseComplete(bool isSuccess, PurchaseCallBackVO reslut)
    {
        if (isSuccess)
        {
            OnEnergyPurchaseSucceed();
        }
        else
        {
            OnEnergyPurhcaseFailed();
        }
    }

    /// <summary>
    /// Only NotEnoughCoin is acted on here; WaitingForServer and Error are already handled by
    /// callbacks and the error path.
    /// </summary>
    protected void EnergyPurchaseButtonPressed(PayType type)
    {
        PurchaseStatus purchaseStatus = PurchaseEnergy(type);
        if (purchaseStatus == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseEnergyViaCoinPopup();
        }
    }

    /// <summary>
    /// The infinite flag is cleared before routing, so each infinite-energy button press buys at
    /// most once.
    /// </summary>
    protected PurchaseStatus PurchaseEnergy(PayType type)
    {
        if (isPurchaseEnergyInfinite)
        {
            isPurchaseEnergyInfinite = false;
            PurchaseStatus pStatus = PurchaseEnergyInfinite(type);
            return pStatus;
        }
        PurchaseStatus result = PurchaseEnergyRefill(type);
        return result;
    }

    protected PurchaseStatus PurchaseEnergyRefill(PayType type)
    {
        //购买体力流程
        bool gotRequest = false;
        if (dataManager.IsOneYuanBuyEnergy) //条件也很复杂这个标记
        {
            gotRequest = gameAPI.BuyEnergySPWithCurrency(EnergyPurchaseComplete,type);
        }
        else//购买体力总流程
        {
            // The price covers only the missing units up to the auto-fill cap. Example: cap 5,
            // count 2, unit cost 10 gives 30 coins; with 25 hard coins this returns NotEnoughCoin
            // and opens the coin shop.
            int neededCount = maxAutoFillEnergyCount - energyCount;
            if (neededCount * dataManager.unitEnergyRefillCost > dataManager.hardCoin)
            {
                return PurchaseStatus.NotEnoughCoin;
            }

            gotRequest = gameAPI.BuyEnergyRefillWithHardCoins(neededCount * dataManager.unitEnergyRefillCost, OnEnergyPurchaseSucceed, OnEnergyPurhcaseFailed);
            if (neededCount * dataManager.unitEnergyRefillCost <= dataManager.hardCoin || dataManager.IsOneYuanBuyEnergy)
            {
                energyPurchased = true;
                willPlayPurchaseAnimation = true;
            }

            if (!gotRequest)
            {
                OnEnergyPurhcaseError();
            }
        }
        return gotRequest ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
    }



    /// <summary>
    /// Only hard-coin prices are handled. It opens the hard-coin shop tab, marks the item as
    /// waiting, chains this popup to reopen after the shop, and closes this one.
    /// isWaitingCoinPurchase then routes the eventual result back through the coin popup.
    /// </summary>
    private void PurchaseEnergyViaCoinPopup()
    {
        if (energyCost.coinType == CoinType.Hard)
        {
            Popup popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);

            coinBuyPopup = (CoinBuyPopupContent)popup.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();

            this.popup.SetNextPopup(popup, true);
            this.popup.Close(false, false);

            isWaitingCoinPurchase = true;
        }
        else
        {
            Debug.LogWarning("User trying purchase Energy by Soft Coin!");
        }
    }

    private void OnEnergyPurchaseSucceed(GameAPI.HTResult result)
    {
        OnEnergyPurchaseSucceed();
    }

    /// <summary>
    /// The first-buy counter goes up only when the special price was in effect, and that flag is
    /// then cleared. EnergyPurchasedViaCoinPopup must run before ClearPurchaseStatus, which nulls
    /// coinBuyPopup and coinBuyInfoPopup.
    /// </summary>
    private void OnEnergyPurchaseSucceed()
    {
        //刷新美妙体力逻辑（1元100体力）
        Debug.LogWarning("1q84 refill Energy!!!!!!!");
        if (dataManager.IsOneYuanBuyEnergy) {
            dataManager.refillEnergyFirstBuyCount++;
        }
        dataManager.IsOneYuanBuyEnergy = false;
        gameAPI.EnergyRefillUsed ();
        RefillEnergy();

        if(!isWaitingCoinPurchase)
        {
            EnergyPurchasedOnThisPopup();
        }
        else
        {
            EnergyPurchasedViaCoinPopup(coinBuyPopup, coinBuyInfoPopup);
            coinBuyPopup.ItemPurchaseSuccessfuly();
        }

        ClearPurchaseStatus();
    }

    private void OnEnergyPurhcaseFailed(GameAPI.HTResult result)
    {
        OnEnergyPurhcaseFailed();
    }
 
    /// <summary>
    /// Shows an error popup only when the purchase started on this popup. In the coin-shop flow it
    /// chains this popup after the info popup, then marks the coin popup as failed. The
    /// purchase-animation flags are reset so a later count change animates normally.
    /// </summary>
    private void OnEnergyPurhcaseFailed()
    {
        if(!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else if(coinBuyPopup != null)
        {
            if(coinBuyInfoPopup != null)
            {
                coinBuyInfoPopup.SetNextPopup(popup, true);
            }

            coinBuyPopup.ItemPurchaseFailed();
        }

        ClearPurchaseStatus();

        energyPurchased = false;
        willPlayPurchaseAnimation = false;
    }
    
    /// <summary>
    /// Same cleanup as the failed path, used when the request could not be sent at all. The null
    /// checks rely on Unity's object-to-bool conversion.
    /// </summary>
    private void OnEnergyPurhcaseError()
    {
        if(!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            if(coinBuyPopup)
            {
                coinBuyPopup.ItemPurchaseFailed();
            }

            if(coinBuyInfoPopup)
            {
                coinBuyInfoPopup.SetNextPopup(popup, true);
            }
        }
        
        ClearPurchaseStatus();

        energyPurchased = false;
        willPlayPurchaseAnimation = false;
    }

    /// <summary>
    /// Hook for subclasses, called after a successful purchase made directly on this popup.
    /// </summary>
    protected virtual void EnergyPurchasedOnThisPopup()
    {
    }

    /// <summary>
    /// Hook for subclasses, called after a purchase that went through the coin shop, while both
    /// popup references are still set.
    /// </summary>
    protected virtual void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup)
    {
    }

    /// <summary>
    /// Adds one energy entry with a count badge of 1 to an item-buy info popup; a null popup is
    /// ignored.
    /// </summary>
    protected void SetEnergyPurchaseInfoPopup(Popup infoPopup)
    {
        if(infoPopup == null) return;
            
        IconBadgeSettings iconBadgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
        ((ItemBuyInfoPopupContent)infoPopup.content).AddItem(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/NAME"), energyIconSprite, iconBadgeSettings, true);
    }

    protected virtual void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Reopens this popup when a coin-shop purchase completes.
    /// </summary>
    protected virtual void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        popup.Show(true, true);
    }

    protected virtual void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
    }

    protected virtual void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();
    }

    /// <summary>
    /// Buttons are disabled and the music setting is saved and muted before the ad.
    /// OnEnergyRefillVideoDidFinish restores both, so this must be the entry point for that
    /// callback.
    /// </summary>
    protected void ShowEnergyRefillVideo()
    {
        if(!Yodo1SDK.IsVideoAdsEnabled) return;
        
        popup.ChangeButtonStatus(false);

        isOldMusicOn = dataManager.isMusicEnabled;
        dataManager.isMusicEnabled = false;
        Yodo1SDK.ShowVideoAds(OnEnergyRefillVideoDidFinish);
    }

    /// <summary>
    /// The music setting and buttons are restored whatever the ad outcome; energy is granted only
    /// on success.
    /// </summary>
    protected void OnEnergyRefillVideoDidFinish(bool isSuccess)
    {
        dataManager.isMusicEnabled = isOldMusicOn;

        DPlusEventManager.Instance.AddApplicationEnergyAdFinish();
        Yodo1SDK.CustomEvent ("AD_Energy_Finish",null);
        popup.ChangeButtonStatus(true);
        if (isSuccess)
        {
            adManager.energyVideoAdPlay++;//这个会被保存
            EnergyRefillVideoWatched();
            DPlusEventManager.Instance.AddApplicationEnergyAdSucceed();
        }
        else
        {
            DPlusEventManager.Instance.AddApplicationEnergyAdFail();
            Yodo1SDK.CustomEvent ("AD_Energy_Faild", null);
        }
    }

    /// <summary>
    /// Any existing cooldown timer blocks the ad, whether or not it is still running. The play
    /// count is then checked against videoRewardMax, and finally whether an ad is loaded.
    /// </summary>
    protected bool IsAvailableEnergyRefillVideo()
    {
        if(!Yodo1SDK.IsVideoAdsEnabled) return false;

        energyVideoTimer = MainTimer.Instance.GetTimer("VideoADEngery");
        if (energyVideoTimer!=null) return false;

        if (adManager.energyVideoAdPlay > dataManager.adSettings.videoRewardMax) return false;

        if (Yodo1SDK.HasVideoAds)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a random reward from GetEnergyRewardCount to the current raw count, records that the
    /// video was shown, and returns the value from ChangeInGameItemCount.
    /// </summary>
    protected int EnergyRefillVideoWatched()
    {
        var rewardCount = GetEnergyRewardCount();

        int newValue = dataManager.ChangeInGameItemCount(energy, energy.count + rewardCount, true);

        //将视频看过标记保存
        dataManager.userData.IncreaseEnergyRefillVideoShowCount (true);

        AchievementManager.ReportAchievement(Achievement.ENERGIZER);
        Yodo1SDK.CustomEvent ("AD_Energy_Reward", null);
        return newValue;
    }

    protected void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }

    /// <summary>
    /// The spawned effect copies the icon's sorting layer and order so it draws at the icon's
    /// depth. The flag is cleared so one purchase plays the effect once; with no prefab it returns
    /// early and the flag stays set.
    /// </summary>
    protected void PlayPurchaseAnimation()
    {
        if(purchaseAnimPrefab == null) return;

        GameObject anim = GameObject.Instantiate(purchaseAnimPrefab);
        anim.transform.parent = this.transform;
        anim.transform.position = energyIcon.transform.position;

        Renderer animRenderer = anim.GetComponent<Renderer>();
        Renderer energyIconRenderer = energyIcon.GetComponent<Renderer>();
        animRenderer.sortingLayerID = energyIconRenderer.sortingLayerID;
        animRenderer.sortingOrder = energyIconRenderer.sortingOrder;

        animator.SetTrigger("EnergyPurchased");

        willPlayPurchaseAnimation = false;
    }

    protected void PlayEnergyCountChangeAnimation()
    {
        animator.SetTrigger("EnergyCountChanged");
    }

    /// <summary>
    /// Button names map to pay types: carrier buttons use PayType.carriers and the others
    /// PayType.channel. The checks are separate ifs, not else-ifs.
    /// </summary>
    protected virtual void On_ButtonUp(Button button)
    {
        if(button.buttonName == "EnergyPurchase")
        {
            EnergyPurchaseButtonPressed(PayType.channel);
        }
        if(button.buttonName == "MsgPurchaseButton"){
            EnergyPurchaseButtonPressed(PayType.carriers);
        }

        if (button.buttonName == "QuickPurchaseButton")
        {
            EnergyPurchaseButtonPressed(PayType.channel);
        }
        if (button.buttonName == "InfiniteEnergyMsg" || button.buttonName == "InfiniteEnergyQuick" ||
           button.buttonName == "InfiniteEnergyHardCoin"){
            EnergyInfiniteButtonPurchase(button.buttonName);
        }
    }

    /// <summary>
    /// Applies an energy update that was deferred while the popup was off screen.
    /// </summary>
    public override void OnEnterScreen()
    {
        base.OnEnterScreen();

        if(willContentUpdateAfterEnterScreen)
        {
            willContentUpdateAfterEnterScreen = false;
            UpdateAll();
        }
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        refillButton.isActive = enabled;
    }

    protected virtual void OnUserChanged(string playerId, UserData userData)
    {
        UpdateAll(false);
    }

    /// <summary>
    /// Reacts only to the energy item. An update during OnEnterScreen, while visible, or with
    /// updateInBackground runs now; otherwise it is flagged for OnEnterScreen.
    /// </summary>
    protected virtual void OnInGameItemChanged(InGameItem item)
    {
        if(item.settings.key == InGameItemKeys.GetEnergyKey())
        {
            if(_status == PopupContentStatus.OnEnterScreen || _status == PopupContentStatus.Visible || updateInBackground)
            {
                UpdateAll();
            }
            else
            {
                willContentUpdateAfterEnterScreen = true;
            }
        }
    }

    void OnTimerStatusChanged(Timer timer, bool status)
    {
        if(timer.name == InGameItemKeys.GetEnergyKey())
        {
            UpdateTimer();
        }
    }

    protected virtual void OnRewardedVideoStatusChanged(bool ready)
    {
    }

    protected virtual void OnUserWithInfiniteEnergy(bool showIndex)
    {
    }

    /// <summary>
    /// A null list is ignored; the first infinite-energy key found switches the popup to infinite
    /// mode.
    /// </summary>
    void OnVGoodsChanged(string[] vGoods)
    {
        if (vGoods == null) return;
        foreach (string s in vGoods)
        {
            if (s == Energy.INFINITE_ENERGY_KEY)
            {
                hasInfiniteEnergy = true;
                OnUserHasInfiniteEnergy();
                break;
            }
        }
    }

    protected virtual void OnUserHasInfiniteEnergy()
    {
        SetEnergyAsInfinite();
    }

    /// <summary>
    /// Syncs the timer before subscribing, so the countdown state is current when events start
    /// arriving.
    /// </summary>
    void OnEnable()
    {
        UpdateTimer();

        SubscribeEvents();
    }

    void OnDisable()
    {
        StopTimer();

        UnsubscribeEvents();
    }

    /// <summary>
    /// Unsubscribing again after OnDisable is harmless, because removing a delegate that is not
    /// attached does nothing.
    /// </summary>
    void OnDestroy()
    {
        StopTimer();

        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents()
    {
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
        EventManager.OnVGoodsChanged += OnVGoodsChanged;

        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;

        AdManager.OnRewardedVideoStatusChanged += OnRewardedVideoStatusChanged;
        EventManager.OnUserWithInfiniteEnergy += OnUserWithInfiniteEnergy;
    }

    protected virtual void UnsubscribeEvents()
    {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
        EventManager.OnVGoodsChanged -= OnVGoodsChanged;

        StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;

        AdManager.OnRewardedVideoStatusChanged -= OnRewardedVideoStatusChanged;
        EventManager.OnUserWithInfiniteEnergy -= OnUserWithInfiniteEnergy;
    }

    //创建奖励触发集合
    public void InitEnergyReward()
    {
        // Sorts the reward set ascending, then pairs each reward with a cumulative threshold taken
        // from the reversed list, so smaller rewards get larger shares. Example {10,20,30}, sum
        // 60: ceil(50)=50 gives {50,10}, 50+ceil(33.3)=84 gives {84,20}, 84+ceil(16.7)=101 capped
        // to 100 gives {100,30}.
        var totalSum = 0;
        var energyArr = new List<int>(dataManager.adSettings.rewardEnergySet);
        energyArr.Sort(new System.Comparison<int> ((x,y)=>{
            if (x == y) {
                return 0;
            }
            else if (x > y){
                return 1;
            }else{
                return -1;
            }
        }));
        for (int i = 0, len = energyArr.Count; i < len; i++)
        {
            totalSum += energyArr[i];
        }

        rewardEnergyRatio = new List<int[]>();
        var endRate = 0;
        var tempEnergy = 0;
        for (int i = 0, len = energyArr.Count; i < len; i++)
        {
            endRate += Mathf.CeilToInt(100f * energyArr[len - i - 1] / totalSum);
            if (endRate > 100)
            {
                endRate = 100;
            }
            tempEnergy = energyArr[i];
            rewardEnergyRatio.Add(new int[] { endRate, tempEnergy });
        }

    }

    //获取随机奖励体力值
    public int GetEnergyRewardCount()
    {
        if(rewardEnergyRatio == null) InitEnergyReward();
        // The int overload of Random.Range excludes the upper bound, so values run 1..99. With the
        // thresholds above, 1-49 gives 10, 50-83 gives 20 and 84-99 gives 30. If no threshold
        // matches, for example with an empty set, energyUnit is returned.
        var iRnd = Random.Range(1, 100);
        foreach (var item in rewardEnergyRatio)
        {
            if (iRnd < item[0])
            {
                return item[1];
            }
        }
        return dataManager.basicSettings.energyUnit;
    }
    /// <summary>
    /// Sets the one-shot infinite flag before routing through the common purchase entry. The
    /// hard-coin button also sets the shared hard-coin flag that PurchaseEnergyInfinite reads.
    /// </summary>
    private void EnergyInfiniteButtonPurchase(string buttonName)
    {
        isPurchaseEnergyInfinite = true;
        if (buttonName == "InfiniteEnergyMsg")
        {
            EnergyPurchaseButtonPressed(PayType.carriers);
        }
        if (buttonName == "InfiniteEnergyQuick")
        {
            EnergyPurchaseButtonPressed(PayType.channel);
        }
        if (buttonName == "InfiniteEnergyHardCoin") {
            dataManager.isBuyInfiniteEnergyWithHardCoin = true;
            EnergyPurchaseButtonPressed(PayType.channel);
        }
    }

    /// <summary>
    /// The hard-coin flag is cleared before the balance check, so a NotEnoughCoin result does not
    /// carry over to a later currency purchase.
    /// </summary>
    protected PurchaseStatus PurchaseEnergyInfinite(PayType type)
    {
        bool gotRequest = false;

        if (!dataManager.isBuyInfiniteEnergyWithHardCoin)
        {
            gotRequest = gameAPI.BuyEnergyInfiniteWithCurrency(EnergyInfinitePurchaseComplete, type);
        }
        else
        {
            dataManager.isBuyInfiniteEnergyWithHardCoin = false;
            if (dataManager.oneHourInfiniteEnergyCost > dataManager.hardCoin)
            {
                return PurchaseStatus.NotEnoughCoin;
            }
            gotRequest = gameAPI.BuyEnergyInfiniteWithHardCoins(dataManager.oneHourInfiniteEnergyCost, OnEnergyInfinitePurchaseSucceed, OnEnergyPurhcaseFailed);
            if (!gotRequest)
            {
                OnEnergyPurhcaseError();
            }
        }
        return gotRequest ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
    }
    private void EnergyInfinitePurchaseComplete(bool isSuccess, PurchaseCallBackVO reslut)
    {
        if (isSuccess)
        {
            OnEnergyInfinitePurchaseSucceed();
        }
        else
        {
            OnEnergyPurhcaseFailed();
        }
    }
    private void OnEnergyInfinitePurchaseSucceed(GameAPI.HTResult result)
    {
        OnEnergyInfinitePurchaseSucceed();
    }

    /// <summary>
    /// Energy is filled to maximum before the infinite buff starts.
    /// </summary>
    private void OnEnergyInfinitePurchaseSucceed()
    {
        RefillEnergy();
        OpenUserInfiniteEnergyBuffAnHour();
    }

    /// <summary>
    /// Raising UserWithInfiniteEnergy also reaches this popup's own OnUserWithInfiniteEnergy
    /// handler, which is empty in this base class.
    /// </summary>
    private void OpenUserInfiniteEnergyBuffAnHour()
    {
        isPurchaseEnergyInfinite = false;
        dataManager.IsUserWithEnergyInfiniteBuff = true;
        EventManager.UserWithInfiniteEnergy(true);
    }

    /// <summary>
    /// Sets energy to maxAmount only when the count is at or below it; a count above maxAmount is
    /// left as is.
    /// </summary>
    private void RefillEnergy()
    {
        if (energy.count <= energy.settings.maxAmount)
        {
            dataManager.ChangeEnergyItemCount(energy.settings.maxAmount ,true);
        }
    }

    /// <summary>
    /// The purchase paths return WaitingForServer, NotEnoughCoin or Error.
    /// </summary>
    protected enum PurchaseStatus
    {
        Purchased = 0,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }
}
