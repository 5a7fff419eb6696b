/*
 * Drives the energy-refill popup: it shows the hard-coin cost of a full refill, a rewarded-video
 * button for free energy, and a one-hour infinite-energy offer or its running countdown. Init must
 * be called first. It records whether the popup opened from a level, fills the localized labels,
 * runs the base setup, logs the open event and prices the infinite offer. Each UpdateContent pass
 * compares energyCount with maxAutoFillEnergyCount to switch the refill and watch buttons between
 * their live and Off variants. Button releases arrive through On_ButtonUp, and every analytics
 * event name gets a _Level or _Plus suffix from isLevel.
 */
using UnityEngine;
using System;
using Ixtefen;
using System.Xml;
using I2.Loc;
using System.Threading;

public class CNEnergyBuyBigPopupContent : EnergyBuyBasePopupContent
{
    [Header("Linked Objects")]
    public TMPro.TextMeshPro refillLabel;
    public TMPro.TextMeshPro friendLabel;
    public TMPro.TextMeshPro watchLabel;

    /// <summary>
    /// Each live button has an Off twin; the Set...Enabled helpers keep exactly one of the pair
    /// active and put the reason text, such as the upper-cased FULL term, on the Off twin.
    /// </summary>
    public StandardButton refillOffButton;
    public StandardButton friendButton;
    public StandardButton friendOffButton;
    public StandardButton watchButton;
    public StandardButton watchOffButton;
    public float time;
    /// <summary>
    /// Colour passed to the twinkle animation played on the watch button's background.
    /// </summary>
    public Color toClolor;

    /// <summary>
    /// Read lazily from dataManager.energyPackSamllSettings on the first refill pass; while it
    /// stays null the refill price is not computed, even though the price itself comes from
    /// dataManager.unitEnergyRefillCost.
    /// </summary>
    private ShopPropSettings unitEnergyRefillSettings;
    private XmlNode costNode;
    /// <summary>
    /// Chooses the _Level or _Plus suffix on every analytics event sent from this class.
    /// </summary>
    public bool isLevel;


    [Header("Infinite Energy")]
    public GameObject infiniteEnergyHardCoin;
    /// <summary>
    /// Priced once in Init from dataManager.oneHourInfiniteEnergyCost; its container
    /// infiniteEnergyHardCoin is shown or hidden opposite to infiniteEnergyTimerCell.
    /// </summary>
    public PurchaseButton infiniteEnergyHardCoinButton;

    [Header("Infinite Energy Timer")]
    public EnergyInfiniteCell infiniteEnergyTimerCell;

    protected override void Awake()
    {
        base.Awake();
        this.updateInBackground = false;
    }

    public void Init(string aRefererInfo, bool useSpecialOffer = false ,bool isLevel = false)
    {
        // Must be stored before OpenContentEvent below, since that event's name is built from it.
        this.isLevel = isLevel;
        this.refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
        this.watchLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");
        this.watchButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/WATCH"));

        // Base setup runs after the local labels are filled, receiving the localized title and the
        // referer info.
        this.Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");


        OpenContentEvent();
        // The infinite offer is priced as CoinType.Currency; SetInfiniteEnergyHardCoinPrice skips
        // this when the button is not linked.
        SetInfiniteEnergyHardCoinPrice(this.dataManager.oneHourInfiniteEnergyCost);

    }

    protected override void UpdateContent(bool withAnimation)
    {
        base.UpdateContent(withAnimation);

        // Refill is offered only below the auto-fill cap; at or above it the popup shows the full
        // state and the Off refill button.
        if (this.energyCount < this.maxAutoFillEnergyCount)
        {
            this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
            SetRefillButtonEnabled(true);

            if (unitEnergyRefillSettings == null)
            {
                unitEnergyRefillSettings = this.dataManager.energyPackSamllSettings;
            }

            if (unitEnergyRefillSettings != null)
            {
                // Price covers just the missing energy: with energyCount 2 and
                // maxAutoFillEnergyCount 5, 3 units are priced.
                int tmpEnergyCount = maxAutoFillEnergyCount - energyCount;
                UpdateCost(tmpEnergyCount);
            }
            else
            {
                Debug.Log(">>> unit Energy Refill Settings is Null ");
            }

            if (Application.platform == RuntimePlatform.Android)
            {
            }
        }
        else
        {
            this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
            this.SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }

        // Runs in both branches so the watch button follows the same energy check as the refill
        // button.
        UpdateWatchButton();
    }

    protected void SetRefillButtonEnabled(bool enabled, string offButtonText = null)
    {
        this.refillButton.gameObject.SetActive(enabled);
        this.refillOffButton.gameObject.SetActive(!enabled);

        if (!enabled)
        {
            this.refillOffButton.SetText(offButtonText);
        }
    }

    /// <summary>
    /// Registers the info popup and queues this popup as the one to follow it.
    /// </summary>
    protected override void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup)
    {
        this.SetEnergyPurchaseInfoPopup(infoPopup);
        infoPopup.SetNextPopup(this.popup);
    }
    private void ShowFriendPopup()
    {
        Popup nextPopup = null;

        if (nextPopup != null)
        {
            nextPopup.SetNextPopup(popup);
            popup.SetNextPopup(nextPopup);
            popup.Close();
        }
    }

    private void SetFriendButtonEnabled(bool enabled, string offButtonText = null)
    {
        this.friendButton.gameObject.SetActive(enabled);
        this.friendOffButton.gameObject.SetActive(!enabled);

        if (!enabled)
        {
            this.friendOffButton.SetText(offButtonText);
        }
    }

    private void UpdateWatchButton()
    {
        // At full energy the watch button is disabled with FULL; below it, whether the refill
        // video is available picks between the SOON text and the live button.
        if (this.energyCount < this.maxAutoFillEnergyCount)
        {
            if (!this.IsAvailableEnergyRefillVideo())
            {
                this.SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
            }
            else
            {
                this.SetWatchButtonEnabled();
            }
        }
        else
        {
            this.SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }
    }

    private void SetWatchButtonEnabled()
    {
        this.watchButton.gameObject.SetActive(true);
        this.watchOffButton.gameObject.SetActive(false);

        // Invoke finds the method by name, so renaming ShowWatchButtonAnim silently stops the
        // animation; each call queues its own half-second delayed animation.
        Invoke("ShowWatchButtonAnim", 0.5f);
    }

    private void SetWatchButtonDisabled(string offText)
    {
        this.watchButton.gameObject.SetActive(false);
        this.watchOffButton.gameObject.SetActive(true);
        this.watchOffButton.SetText(offText);
    }

    public void ShowWatchButtonAnim()
    {
        Ixtefen.Utils.ShowButtonTwinkleAnim(watchButton.bg,toClolor,AnimationComplete);
    }

    private void AnimationComplete()
    {

    }

    /// <summary>
    /// Builds Purchase:EnergySlot:{eventName}:{refererInfo}; for eventName Buy and referer Map it
    /// logs Purchase:EnergySlot:Buy:Map.
    /// </summary>
    private void LogEnergySlotEvent(string eventName)
    {
        AnalyticsManager.LogEvent(string.Format("Purchase:EnergySlot:{0}:{1}", eventName, this.refererInfo));
    }

    private void OnFacebookStatusChange(bool status)
    {
       
    }

    protected override void OnRewardedVideoStatusChanged(bool ready)
    {
        base.OnRewardedVideoStatusChanged(ready);
        // Re-evaluates the watch button whenever rewarded-video readiness changes, after the base
        // handler has run.
        UpdateWatchButton();
    }

    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);
        switch (button.buttonName)
        {
            case "Watch":
                DPlusEventManager.Instance.AddApplicationEnergyAd();
                ADViewEvent();
                Yodo1SDK.CustomEvent("AD_Energy_Start", null);
                ShowEnergyRefillVideo();
                // The current GMT seconds are saved under DataManager.videoADEngery and a fresh
                // reading starts the video timer; UpdateAll(true) then refreshes the popup.
                PlayerPrefs.SetString(DataManager.videoADEngery, Ixtefen.Utils.GetGMTInSeconds().ToString());
                StartVideoADEngeryTimer(Ixtefen.Utils.GetGMTInSeconds());
                UpdateAll(true);
                break;

            case "RequestEnergy":
                this.ShowFriendPopup();
                break;
            case "EnergyPurchase":
                // Only the coin-spend analytics event is sent from this class for this button.
                CoinBuyEvent();
                break;
        }
    }
    public override void OnExitScreen()
    {
        base.OnExitScreen();
        // The cancel event is logged on every exit, whatever closed the popup.
        ContentCloseEvent();
    }
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        base.OnButtonStatusChanged(enabled);
    }

    protected override void OnUserWithInfiniteEnergy(bool showIndex)
    {
        // With showIndex false the buy button and timer cell are re-chosen from the timer state;
        // with true the buy button is hidden and the timer cell, when linked, is refreshed and its
        // countdown started.
        if (!showIndex)
        {
            SetEnergyPurchaseButtonShow();
            return;
        }

        SetInfiniteEnergyButtonActive(false);

        if (showIndex && infiniteEnergyTimerCell != null)
        {
            infiniteEnergyTimerCell.UpdateComponent();
            infiniteEnergyTimerCell.StartEnergyInfiniteCD();
        }
    }


    private void SetEnergyPurchaseButtonShow()
    {
        // A timer that exists and has not run out means infinite energy is active, so the timer
        // cell replaces the buy button; otherwise the button is shown and the cell hidden.
        if (dataManager.energyInfiniteTimer != null && !dataManager.energyInfiniteTimer.isTimeUp)
        {
            SetInfiniteEnergyButtonActive(false);

            this.infiniteEnergyTimerCell.gameObject.SetActive(true);

            return;
        }
        SetInfiniteEnergyButtonActive(true);

        this.infiniteEnergyTimerCell.gameObject.SetActive(false);
    }


    /// <summary>
    /// 无限能量按钮是否开启
    /// </summary>
    /// <param name="activeIndex"></param>
    private void SetInfiniteEnergyButtonActive(bool activeIndex)
    {
        infiniteEnergyHardCoin.SetActive(activeIndex);
    }

    /// <summary>
    /// 无限能量硬币购买
    /// </summary>
    /// <param name="cost"></param>
    private void SetInfiniteEnergyHardCoinPrice(int cost)
    {
        if (this.infiniteEnergyHardCoinButton != null){
            infiniteEnergyHardCoinButton.SetPrice(cost, CoinType.Currency);
        }
    }


    private void UpdateCost(int energyCount, CoinType coinType = CoinType.Hard)
    {
        // Example: 3 missing units at a unitEnergyRefillCost of 10 cost 30 hard coins.
        int currentCost = energyCount * dataManager.unitEnergyRefillCost;
 
        // The button price and energyCost are replaced only when the total changes, so repeated
        // updates at the same energy level keep the existing InGameItemCost.
        if (this.refillButton.price != currentCost)
        {
            this.refillButton.SetPriceWithPriceNumAndCoinType(currentCost, coinType);
            this.energyCost = new InGameItemCost(coinType, currentCost, energyCount);
        }
    }

    
    private void OpenContentEvent()
    {
        string logStr = "Not_Enough_Energy_Open";
        // With isLevel true the event sent is Not_Enough_Energy_Open_Level, otherwise
        // Not_Enough_Energy_Open_Plus; the other three event helpers build their names the same
        // way.
        if (isLevel)
        {
            logStr += "_Level";
        }
        else
        {
            logStr += "_Plus";
        }
        Yodo1SDK.CustomEvent(logStr);
    }

    private void CoinBuyEvent()
    {
        string logStr = "Not_Enough_Energy_Cost_Coin";
        if (isLevel)
        {
            logStr += "_Level";
        }
        else
        {
            logStr += "_Plus";
        }
        Yodo1SDK.CustomEvent(logStr);
    }

    private void ADViewEvent()
    {
        string logStr = "Not_Enough_Energy_ADVIew";
        if (isLevel)
        {
            logStr += "_Level";
        }
        else
        {
            logStr += "_Plus";
        }
        Yodo1SDK.CustomEvent(logStr);
    }

    private void ContentCloseEvent()
    {
        string logStr = "Not_Enough_Energy_Cancel";
        if (isLevel)
        {
            logStr += "_Level";
        }
        else
        {
            logStr += "_Plus";
        }
        Yodo1SDK.CustomEvent(logStr);
    }



}
