/*
 * Drives an energy-refill popup that prices a full refill in hard coins or, while
 * IsOneYuanBuyEnergy is set, at the RefillEnergyFirst in-app price, and that sells infinite energy
 * through payment buttons. Init must run first: it records isLevel for the analytics suffixes,
 * writes localized titles and payment-button labels, hides the watch object and logs the open
 * event. UpdateContent then prices the refill from dataManager.unitEnergyRefillCost and picks the
 * cash or hard-coin interface. It also calls SetEnergyPurchaseButtonShow, which asks
 * CNUIShowHelper which payment layout to show and mirrors that layout onto the infinite-energy
 * buttons, unless the infinite-energy timer is still running, in which case the timer cell
 * replaces them.
 */
using UnityEngine;
using System;
using Ixtefen;
using System.Xml;
using I2.Loc;
using System.Threading;

public class CNEnergyBuyBigPopupContentAndroid : EnergyBuyBasePopupContent
{
    /// <summary>
    /// Refill, watch and friend controls follow the same live/Off pairing as the other energy
    /// popup; here the watch object is hidden in Init.
    /// </summary>
    [Header("Linked Objects")]
    public TMPro.TextMeshPro refillLabel;
    public TMPro.TextMeshPro friendLabel;
    public TMPro.TextMeshPro watchLabel;

    public StandardButton refillOffButton;
    public StandardButton friendButton;
    public StandardButton friendOffButton;
    public StandardButton watchButton;
    public StandardButton watchOffButton;

    /// <summary>
    /// Toggled together by SetEnergyButtonActive.
    /// </summary>
    public Button energyFreeButton;
    public Button energySmallButton;
    public Button energyBigButton;

    //2018 1.18 新电池按钮的处理
    public SpriteRenderer coin;
    /// <summary>
    /// UpdateContent puts rmbIcon on the coin renderer while the one-yuan refill is shown, and
    /// hardCoin otherwise.
    /// </summary>
    public Sprite hardCoin;
    public Sprite rmbIcon;


    public GameObject watch;

    /// <summary>
    /// Copied from dataManager.unitEnergyRefillCost on each refill pass; zero leaves the refill
    /// price as it was.
    /// </summary>
    private int unitEnergyRefillCost;
    

    /// <summary>
    /// After UpdateContent exactly one of these two interfaces is active.
    /// </summary>
    public GameObject hardCoinInterFace;
    public GameObject cashInterFace;


    [Header("One Yuan Energy Refill")]
    public TMPro.TextMeshPro energyRefillTitleLabel;

    /// <summary>
    /// Three layouts of the refill payment buttons: carriers only, channel only, or both; each
    /// listed show state turns on at most one of them.
    /// </summary>
    public GameObject componentCarriers;
    public GameObject componentChannel;
    public GameObject componentCarriersAndChannel;

    public TMPro.TextMeshPro componentCarriersLabel;
    public TMPro.TextMeshPro componentChannelLabel;
    public TMPro.TextMeshPro componentCCCarriersLabel;
    public TMPro.TextMeshPro componentCCChannelLabel;


    [Header("Infinite Energy")]
    public TMPro.TextMeshPro infiniteEnergyTitleLabel;

    /// <summary>
    /// Infinite-energy counterparts of the three refill layouts, shown in the same layout unless
    /// the infinite-energy timer is running.
    /// </summary>
    public GameObject infiniteEnergyCarriers;
    public GameObject infiniteEnergyChannel;
    public GameObject infiniteEnergyCarriersAndChannel;

    public TMPro.TextMeshPro infiniteEnergyCarriersLabel;
    public TMPro.TextMeshPro infiniteEnergyChannelLabel;
    public TMPro.TextMeshPro infiniteEnergyCCCarriersLabel;
    public TMPro.TextMeshPro infiniteEnergyCCChannelLabel;

    private XmlNode costNode;
    public bool isLevel;


    /// <summary>
    /// Shown in place of the infinite-energy buttons while dataManager.energyInfiniteTimer exists
    /// and is not up.
    /// </summary>
    [Header("Infinite Energy Timer")]
    public EnergyInfiniteCell infiniteEnergyTimerCell;

	protected override void Awake()
    {
        base.Awake();
        
        this.updateInBackground = false;
    }

    public void Init(string aRefererInfo, bool useSpecialOffer = false,bool isLevel =false)
    {
        Debug.LogWarning("aaaaaaaa"+ isLevel);
        // Stored before anything else because OpenContentEvent at the end builds its event name
        // from it.
        this.isLevel = isLevel;
        this.refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
        this.watchLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");

        this.Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");

        this.energyRefillTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");
        this.infiniteEnergyTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_INFINITE_TITLE");

        watch.SetActive(false);

        // Payment labels are written once here; later updates only toggle which layouts are
        // visible.
        InitPurchaseButtonLabel();

        OpenContentEvent();
    }

    protected override void UpdateContent(bool withAnimation)
    {
        base.UpdateContent(withAnimation);

        if (this.energyCount < this.maxAutoFillEnergyCount)
        {
            this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
            SetRefillButtonEnabled(true);


            // Refreshed on each pass so a changed table value takes effect on the next update.
            unitEnergyRefillCost = this.dataManager.unitEnergyRefillCost;

            
            
            if (unitEnergyRefillCost !=0)
            {
                // Example: energyCount 1 below a cap of 5 gives 4 units to price.
                int tmpEnergyCount = maxAutoFillEnergyCount - energyCount;
                UpdateCost(tmpEnergyCount);
            }
            else
            {
                Debug.Log(">>> unit Energy Refill Settings is Null ");
            }

            // While the one-yuan flag is off, this block turns it on and then shows the ENERGY_ONE
            // label, the RefillEnergyFirst SKU price as CoinType.Currency and the rmbIcon; that
            // price replaces the one UpdateCost just put on the button, while energyCost keeps the
            // hard-coin total.
            if (!dataManager.IsOneYuanBuyEnergy)
            {
                if (!dataManager.IsOneYuanBuyEnergy)
                {
                    dataManager.IsOneYuanBuyEnergy = true;
                }
                if (dataManager.refillEnergyFirstBuyCount == 0) {
                    dataManager.IsOneYuanBuyEnergy = true;
                }
                if (dataManager.IsOneYuanBuyEnergy)
                {
                    refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");
                    refillButton.SetPriceWithPriceNumAndCoinType(IAPSettings.GetSettings("RefillEnergyFirst").GetSKUSettings(false).price, CoinType.Currency);
                    coin.sprite = rmbIcon;
                }
                else {
                    refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
                    coin.sprite = hardCoin;
                }
            }
        }
        else
        {
            this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
            // At or above the cap the refill button is swapped for its Off twin, labelled with the
            // upper-cased FULL term.
            this.SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }

        // The cash interface needs both the one-yuan flag and an energy item count below its
        // maxAmount setting; with maxAmount 5, a count of 3 shows cash and a count of 5 shows the
        // hard-coin interface.
        if (dataManager.IsOneYuanBuyEnergy && dataManager.energyItem.count < dataManager.energyItem.settings.maxAmount)
        {
            cashInterFace.SetActive(true);
            hardCoinInterFace.SetActive(false);
        }
        else
        {
            cashInterFace.SetActive(false);
            hardCoinInterFace.SetActive(true);
        }

        // Payment layouts and the timer cell are re-chosen on every update, after the refill state
        // is settled.
        SetEnergyPurchaseButtonShow();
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

        if (nextPopup == null)
        {
            return;
        }

        nextPopup.SetNextPopup(popup);
        popup.SetNextPopup(nextPopup);

        popup.Close();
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
    }

    private void SetWatchButtonEnabled()
    {
        this.watchButton.gameObject.SetActive(true);
        this.watchOffButton.gameObject.SetActive(false);
    }

    private void SetWatchButtonDisabled(string offText)
    {
        this.watchButton.gameObject.SetActive(false);
        this.watchOffButton.gameObject.SetActive(true);
        this.watchOffButton.SetText(offText);
    }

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
        UpdateWatchButton();
    }

    protected override void On_ButtonUp(Button button)
    {
        // Base handling runs first, then the local switch.
        base.On_ButtonUp(button);
        switch (button.buttonName)
        {
            case "Watch":
                ShowEnergyRefillVideo();
                break;

            case "RequestEnergy":
                this.ShowFriendPopup();
                break;
        }
        // Runs after the switch for every button whose name contains Purchase and logs only the
        // click; the finished purchase is logged from EnergyPurchaseComplete.
        if (button.buttonName.Contains("Purchase"))
        {
            CoinBuyClickEvent();
        }
    }

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
    }



    /// <summary>
    /// Turns the free, small and big energy buttons on or off together.
    /// </summary>
    private void SetEnergyButtonActive(bool enabled)
    {
        energyFreeButton.SetActive(enabled);
        energySmallButton.SetActive(enabled);
        energyBigButton.SetActive(enabled);
    }

    private void UpdateCost(int tmpEnergyCount, CoinType coinType = CoinType.Hard)
    {
        // Example: 4 units at a unitEnergyRefillCost of 10 give 40 hard coins; the button and
        // energyCost change only when that total differs from the price already on the button.
        int currentCost = tmpEnergyCount * (unitEnergyRefillCost);//2018.1.18 现在的电池充满价格都在一个表里
        if (this.refillButton.price != currentCost)
        {
            this.refillButton.SetPriceWithPriceNumAndCoinType(currentCost, coinType);
            this.energyCost = new InGameItemCost(coinType, currentCost, tmpEnergyCount);
        }
    }

    /// <summary>
    /// 高级硬币按钮组件
    /// </summary>
    /// <param name="activeIndex"></param>
    private void SetPurchaseComponentActive(bool activeIndex)
    {
        // Turns every refill layout and, through the next call, every infinite-energy layout on or
        // off at once, without touching the timer cell.
        componentCarriers.SetActive(activeIndex);
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);

        //活动无限能量的组件
        SetInfiniteEnergyButtonActive(activeIndex);
    }

    /// <summary>
    /// 无限能量硬币购买组件显示
    /// 全部显示
    /// </summary>
    /// <param name="activeIndex"></param>
    private void SetInfiniteEnergyButtonActive(bool activeIndex)
    {
        // All three infinite-energy layouts get the same state.
        infiniteEnergyCarriers.SetActive(activeIndex);
        infiniteEnergyChannel.SetActive(activeIndex);
        infiniteEnergyCarriersAndChannel.SetActive(activeIndex);
    }


    /// <summary>
    /// 购买组件按钮名称初始化
    /// </summary>
    private void InitPurchaseButtonLabel()
    {
        //运营商
        componentCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        // Carrier labels use STORE/PAY_MES and channel labels use STORE/PAY_THIRD; each combined
        // layout gets one of each.
        componentChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        componentCCCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentCCChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");

        //无限能量本金购买按钮
        infiniteEnergyCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        infiniteEnergyChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");

        infiniteEnergyCCCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        infiniteEnergyCCChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
    }

   


    private void SetEnergyPurchaseButtonShow()
    {
        
        // CNUIShowHelper decides the layout; when the item is not to be shown, every refill and
        // infinite-energy layout is hidden.
        if (CNUIShowHelper.IsPurchaseItemShow(1))
        {
            HardCoinBuyButtonShowState currentShowState = CNUIShowHelper.GetShowPurchaseButtonState(1);
            switch (currentShowState)
            {
                // ShowNone and ShowIOSPurchaseBtn hide all layouts through the one-argument
                // overload. ShowMainChannelCarriersBtn uses the carriers layout, like
                // ShowCarriersBtn. An unlisted state leaves the buttons as they were.
                case HardCoinBuyButtonShowState.ShowNone:
                    this.SetPurchaseComponentActive(false);
                    break;
                case HardCoinBuyButtonShowState.ShowCarriersBtn:
                    SetPurchaseComponentActive(true, false, false);
                    break;
                case HardCoinBuyButtonShowState.ShowChannelBtn:
                    SetPurchaseComponentActive(false, true, false);
                    break;
                case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
                    SetPurchaseComponentActive(false, false, true);
                    break;
                case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                    SetPurchaseComponentActive(true, false, false);
                    break;
                case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
                    SetPurchaseComponentActive(false);
                    break;
                default:
                    break;
            }
        }
        else
        {
            SetPurchaseComponentActive(false);
        }
        
    }

    /// <summary>
    /// Sets each refill layout, then either swaps the infinite-energy buttons for the timer cell
    /// while the timer runs, or hides the cell and copies the same three states onto the
    /// infinite-energy layouts.
    /// </summary>
    private void SetPurchaseComponentActive(bool carriersIndex, bool channelIndex, bool carriersAndChannelIndex)
    {
        componentCarriers.SetActive(carriersIndex);
        componentChannel.SetActive(channelIndex);
        componentCarriersAndChannel.SetActive(carriersAndChannelIndex);

        //使用计时器代替原本的无限能量购买按钮
        if (dataManager.energyInfiniteTimer != null && !dataManager.energyInfiniteTimer.isTimeUp)
        {
            // The early return leaves the infinite layouts hidden even when a refill layout is on.
            SetInfiniteEnergyButtonActive(false);
            this.infiniteEnergyTimerCell.gameObject.SetActive(true);

            return;
        }
        this.infiniteEnergyTimerCell.gameObject.SetActive(false);

        infiniteEnergyCarriers.SetActive(carriersIndex);
        infiniteEnergyChannel.SetActive(channelIndex);
        infiniteEnergyCarriersAndChannel.SetActive(carriersAndChannelIndex);
    }

	/// <summary>
	/// With showIndex false the layouts are re-chosen, which also settles the timer cell; with true
	/// all infinite-energy buttons are hidden and the timer cell, if linked, is refreshed and its
	/// countdown started.
	/// </summary>
	protected override void OnUserWithInfiniteEnergy(bool showIndex)
    {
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

    public override void OnButtonStatusChanged(bool enabled)
    {
        base.OnButtonStatusChanged(enabled);
        // GetComponentsInChildren without includeInactive skips buttons on inactive objects, so
        // layouts hidden elsewhere are not turned back on here.
        Button[] buttonChilds = GetComponentsInChildren<Button>();
        foreach (var button in buttonChilds)
        {
            button.SetActive(enabled);
        }
    }

    public override void EnergyPurchaseComplete(bool isSuccess, PurchaseCallBackVO reslut)
    {
        base.EnergyPurchaseComplete(isSuccess, reslut);
        // The cost event is logged after the base handler whether or not isSuccess is true.
        CoinBuyEvent();
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        // Cancel is logged on every exit, whatever closed the popup.
        ContentCloseEvent();
    }
    private void OpenContentEvent()
    {
        string logStr = "Not_Enough_Energy_Open";
        // With isLevel true this sends Not_Enough_Energy_Open_Level, and with false
        // Not_Enough_Energy_Open_Plus; the other event helpers follow the same pattern.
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
        // Logged from EnergyPurchaseComplete, unlike the click event logged from On_ButtonUp.
        string logStr = "Not_Enough_Energy_Cost";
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

    private void CoinBuyClickEvent()
    {
        string logStr = "Not_Enough_Energy_Click";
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
