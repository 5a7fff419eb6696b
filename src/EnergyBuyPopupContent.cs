/*
 * Drives the out-of-energy popup opened from a level, from another popup or from the menu, and
 * chooses which of the refill, rewarded video and secondary buttons appear and where. One of three
 * InitOutOfEnergy overloads stores the game controller and referer popup. These later decide
 * button texts, how the popup closes, and whether the level is refreshed after a purchase.
 * UpdateContent sets visibility for each energy state, then UpdateStage places the visible buttons
 * and prices the refill: a currency price from IAP settings, or hard coins per missing energy. On
 * Android with the currency offer, carrier or channel payment components replace the standard
 * refill button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixtefen;
using Holoville.HOTween;
using I2.Loc;
using TMPro;

public class EnergyBuyPopupContent : EnergyBuyBasePopupContent 
{
    #region Constants

    #endregion

    #region Cache

    private GameController gameController;
    /// <summary>
    /// The popup to return to on dismiss. Only the Popup overload of InitOutOfEnergy sets it;
    /// otherwise it stays null.
    /// </summary>
    private Popup refererPopup;
    /// <summary>
    /// Both positions are captured in Awake from the prefab. UpdateStage and the timer label
    /// handlers place things relative to these, not to current positions, so repeated updates don't
    /// drift.
    /// </summary>
    private Vector3 defaultDescPosition;
    private Vector3 defaultButtonPosition;
    /// <summary>
    /// Once set, this flag stays true and makes OnButtonStatusChanged ignore every later call.
    /// </summary>
    private bool isAllButtonDisabled;//去除下方按钮

	#endregion
	
	#region Linked Objects

    [Header("Linked Objects")]
    public Transform energyIconContainer;
    public StandardButton rewardedVideoButton;
    
    public StandardButton otherButton;
    public SpriteRenderer iconCoin;
    public Sprite iconHardCoin;
    public Sprite iconRMBCoin;
    private bool showCancelButton;

    [Header("CN Objects")]
    public GameObject originButtonComponent;
    public GameObject androidChannelButtonComponent;

    [Header("Android Purchase Components")]
    public GameObject componentCarriers; 
    public GameObject componentChannel;
    public GameObject componentCarriersAndChannel;

    public TextMeshPro componentCarriersLabel;
    public TextMeshPro componentChannelLabel;
    public TextMeshPro componentCCCarriersLabel;
    public TextMeshPro componentCCChannelLabel;

    /// <summary>
    /// Remembers which payment button was pressed last and is handed to the base purchase call.
    /// </summary>
    private PayType payType;
    
	#endregion

	#region Init
    /// <summary>
    /// Returns false when the reference is missing. It uses activeSelf, so a refill button hidden
    /// only by an inactive parent still counts as active.
    /// </summary>
    private bool refillButtonActive {
        get {
            if (refillButton == null) {
                return false;
            }
            return refillButton.gameObject.activeSelf;
        }
    }
    private bool originButtonComponentActive {
        get {
            if (originButtonComponent == null) {
                return false;
            }
            if (!originButtonComponent.activeInHierarchy) {
                return false;
            }
            if (!originButtonComponent.activeSelf) {
                return false;
            }
            return true;
        }
    }

	public void InitOutOfEnergy (string aRefererInfo)
	{
		// Menu entry with no controller and no referer. The popup then shows the plain refill
		// button and uses the tag OutOfEnergyInMenu.
		InitOutOfEnergy(null, aRefererInfo, false);
	}
	
	public void InitOutOfEnergy (Popup aRefererPopup, string aRefererInfo, GameController aGameController)
	{
		// Stored before delegating, so UpdateContent labels the refill PLAY_ON and Dismiss queues
		// this referer.
		refererPopup = aRefererPopup;
		InitOutOfEnergy(aGameController, aRefererInfo, false);
	}
	
	public void InitOutOfEnergy (GameController aGameController, string aRefererInfo, bool useSpecialOffer = false)
	{
		gameController = aGameController;
		// The title depends on the count at call time: exactly zero reads out-of-energy, and any
		// other count reads not-enough-energy.
		string title = energy.count == 0 ? I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/OUT_OF_ENERGY") : I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/NOT_ENOUGH_ENERGY");
		// The source tag tells in-game openings from menu openings by whether a controller was
		// given.
		Init(title, useSpecialOffer, true, aRefererInfo, (gameController != null ? "OutOfEnergyInGame" : "OutOfEnergyInMenu"));
	}

	#endregion

	#region Unity Methods

	protected override void Awake ()
	{
		base.Awake();

        // Captured after base.Awake and before any UpdateContent moves them, so both hold the
        // prefab layout.
        defaultButtonPosition = refillButton.transform.localPosition;
        defaultDescPosition = descLabel.transform.localPosition;
        InitAndroidPurchaseButtonView();
	}

    private void InitAndroidPurchaseButtonView ()
    {
        // The parent and all purchase components are briefly activated while their labels are set,
        // then hidden again. Later code decides which of them to show.
        androidChannelButtonComponent.SetActive(true);
        SetPurchaseComponentActive(true);
        InitPurchaseButtonLabel();
        androidChannelButtonComponent.SetActive(false);
        SetPurchaseComponentActive(false);
    }
	#endregion
	
	#region Update

	protected override void UpdateContent (bool withAnimation)
	{
		base.UpdateContent(withAnimation);

		// Three states apply. Infinite energy shows only a green OK. Zero energy offers the refill
		// and possibly a video. Any positive count offers Continue, or no buttons after a purchase
		// made from a level or a referer.
		if (hasInfiniteEnergy) 
        {
            descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/INFINITE_ENERGY");
            descLabel.transform.localPosition = defaultDescPosition;
            refillButton.gameObject.SetActive(false);
            rewardedVideoButton.gameObject.SetActive(false);

            otherButton.gameObject.SetActive(true);
            SetOtherButton(StandardButton.ButtonType.Green, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK"), "Ok");

		} 
        else if (energyCount == 0) 
		{
            descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
            descLabel.transform.localPosition = defaultDescPosition;
			bool isAvailableEnergyRefillVideo = IsAvailableEnergyRefillVideo();
			rewardedVideoButton.gameObject.SetActive(isAvailableEnergyRefillVideo);
            // activeInHierarchy is checked as well, because the button can be set active yet still
            // be hidden by an inactive parent. The pulse starts half a second later through
            // Invoke.
            if(isAvailableEnergyRefillVideo&&rewardedVideoButton.gameObject.activeInHierarchy)
            {
                Invoke("ShowDuang", 0.5f);
                rewardedVideoButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FREE"));
            }

			// From a referer or a level the refill reads PLAY_ON. From the menu it keeps its
			// default text.
			if (refererPopup != null) 
			{
				refillButton.gameObject.SetActive(true);
				refillButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON"), iconPosIndex:false);
				if(!rewardedVideoButton && showCancelButton)
				{
					otherButton.gameObject.SetActive(true);
					SetOtherButton(StandardButton.ButtonType.Red, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CANCEL"), "Cancel");
				}
				else
				{
					otherButton.gameObject.SetActive(false);
				}
			} 
			else if (gameController != null) 
			{
                refillButton.gameObject.SetActive(true);
                refillButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON"), iconPosIndex:false);

                if (!rewardedVideoButton&&showCancelButton) 
                {
                    otherButton.gameObject.SetActive(true);
                    SetOtherButton(StandardButton.ButtonType.Red, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP"), "Cancel");
                } 
                else 
                {
                    otherButton.gameObject.SetActive(false);
                }
			} 
			else 
			{
                refillButton.gameObject.SetActive(true);
                refillButton.SetText();
				otherButton.gameObject.SetActive(false);
			}
		} 
		else 
		{
			if (gameController != null) 
			{
                // Below the cap the text invites the player on; at or above it, the text reports a
                // full bar. For example, with cap 5, count 2 in a level reads CONTINUE_TO_SLASH
                // and count 5 reads ENERGY_IS_FULL.
                descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(energyCount < maxAutoFillEnergyCount ? "ENERGY/CONTINUE_TO_SLASH" : "ENERGY/ENERGY_IS_FULL");
            } 
			else 
			{
                descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(energyCount < maxAutoFillEnergyCount ? "ENERGY/READY_TO_GO" : "ENERGY/ENERGY_IS_FULL");
            }

            rewardedVideoButton.gameObject.SetActive(false);

			// After a purchase made from a level or a referer, both bottom buttons go away.
			// isAllButtonDisabled then keeps status changes from touching them again.
			if (energyPurchased && (gameController != null || refererPopup != null)) 
			{
               refillButton.gameObject.SetActive(false);
				otherButton.gameObject.SetActive(false);
				isAllButtonDisabled = true;
			} 
			else 
			{
                refillButton.gameObject.SetActive(false);
                otherButton.gameObject.SetActive(true);
                SetOtherButton(StandardButton.ButtonType.Green, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE"), "Continue");
			}
		}

		// Runs after every visibility choice, because it reads each button's activeSelf to lay out
		// the buttons and price the refill.
		UpdateStage();
	}

    private void ShowDuang()
    {
        // The call runs after a delay, so the button may have been hidden in the meantime; the
        // twinkle is skipped in that case.
        if (!rewardedVideoButton.gameObject.activeInHierarchy)
        {
            return;
        }

        float clr = 0.45f;
        Utils.ShowButtonTwinkleAnim(rewardedVideoButton.bg,new Color(clr,clr,clr),new Holoville.HOTween.Core.TweenDelegate.TweenCallback(AnimationComplete));
    }

    void AnimationComplete() {

    }

	protected override void ShowTimerLabel ()
	{
		base.ShowTimerLabel();
		descLabel.transform.localPosition = defaultDescPosition;
	}
	
	protected override void HideTimerLabel ()
	{
		base.HideTimerLabel();
		// Without the timer, the description moves up 0.2 units from its default position.
		// ShowTimerLabel moves it back.
		descLabel.transform.localPosition = new Vector3(defaultDescPosition.x, defaultDescPosition.y + 0.2f, defaultDescPosition.z);
	}

	private void SetOtherButton (StandardButton.ButtonType buttonType, string text, string buttonName)
	{
		// An inactive otherButton is left untouched, so callers activate it before calling this.
		if (!otherButton.gameObject.activeInHierarchy)
		{
			return;
		}
		otherButton.SetButtonType(buttonType);
		otherButton.SetText(text);
		otherButton.buttonName = buttonName;
	}

    private void UpdateStage()
    {
        // Reads activeSelf, the flags UpdateContent just set, not visibility in the hierarchy.
        bool displayRefreshBtn = refillButton.gameObject.activeSelf;
        bool displayOther = otherButton.gameObject.activeSelf;
        bool displayAD = rewardedVideoButton.gameObject.activeSelf;

        // Two visible buttons sit side by side: the refill at x 1.25 and the video or other button
        // at x -1.23, keeping the default y and z. A single button sits at the default position.
        // When video and refill both show, otherButton is not moved.
        if (displayAD&&displayRefreshBtn)
        {
            Vector3 refreshPos = defaultButtonPosition;
            refreshPos.x = 1.25f;
            refillButton.transform.localPosition = refreshPos;
            refreshPos = defaultButtonPosition;
            refreshPos.x = -1.23f;
            rewardedVideoButton.transform.localPosition = refreshPos;
        }
        else if (displayRefreshBtn && !displayOther)
        {
            refillButton.transform.localPosition = defaultButtonPosition;
        }
        else if (!displayRefreshBtn && displayOther)
        {
            otherButton.transform.localPosition = defaultButtonPosition;
        }
        else if (displayRefreshBtn && displayOther)
        {
            Vector3 refreshPos = defaultButtonPosition;
            refreshPos.x = 1.25f;
            refillButton.transform.localPosition = refreshPos;
            refreshPos = defaultButtonPosition;
            refreshPos.x = -1.23f;
            otherButton.transform.localPosition = refreshPos;
        }

        // With the currency offer, the price is the first-refill SKU price from IAP settings.
        // Otherwise hard coins scale with missing energy: cap 5, count 0 and unit cost 10 give 5 *
        // 10 = 50.
        if (dataManager.IsOneYuanBuyEnergy)
        {
            // At zero energy this replaces the description that UpdateContent just set.
            if (!hasInfiniteEnergy && energyCount == 0)
            {
                descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");
            }
            iconCoin.sprite = iconRMBCoin;
            float num = IAPSettings.GetSettings("RefillEnergyFirst").GetSKUSettings(false).price;
            RefillButtonSetPriceWithPriceNumAndCoinType(num,CoinType.Currency);
        }
        else
        {
            if (!hasInfiniteEnergy && energyCount == 0)
            {
                descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
            }
            iconCoin.sprite = iconHardCoin;
            int refillEnergyCount = maxAutoFillEnergyCount - energyCount;
            RefillButtonSetPriceWithPriceNumAndCoinType(refillEnergyCount * dataManager.unitEnergyRefillCost,CoinType.Hard);
        }

    }

    void RefillButtonSetActive(bool showIndex) {
        refillButton.gameObject.SetActive(showIndex);
        UpdateButtonComponentView();
    }

    void UpdateButtonComponentView() {
        // The Android channel components replace the original ones only when every check in
        // isSetPurchaseComponentAndroidChannel passes.
        if (isSetPurchaseComponentAndroidChannel) {
            PurchaseComponentAndroidChannel();
            return;
        }
        PurchaseComponentOrigin();
    }

    /// <summary>
    /// True only on Android, with no cancel button, an active refill button and the currency offer
    /// on.
    /// </summary>
    bool isSetPurchaseComponentAndroidChannel {
        get
        {
            if (!CNUIShowHelper.IsAndroidPlatform) {
                return false;
            }
            if (showCancelButton) {
                return false;
            }
            if (!refillButtonActive) {
                return false;
            }
            if (!dataManager.IsOneYuanBuyEnergy) {
                return false;
            }
            return true;
        }
    } 

    void PurchaseComponentAndroidChannel() {
        originButtonComponent.SetActive(false);
        androidChannelButtonComponent.SetActive(true);
    }

    void PurchaseComponentOrigin() {
        originButtonComponent.SetActive(true);
        androidChannelButtonComponent.SetActive(false);
    }

    void RefillButtonSetPriceWithPriceNumAndCoinType(float price,CoinType argCoinType,bool iconPosIndex = false)
    {
        // Nothing is priced while the refill button is hidden, for example with infinite energy or
        // a positive count.
        if (!refillButtonActive) {
            return;
        }
        SetPurchaseView(price,argCoinType,iconPosIndex);
    }

    void SetPurchaseView(float price,CoinType argCoinType,bool iconPosIndex = false)
    {
        // The Android channel path shows payment components for this price instead of pricing the
        // refill button. When a cancel button shows, the refill button is hidden instead.
        if (isSetPurchaseComponentAndroidChannel) {
            PurchaseComponentAndroidChannel();
            SetPurchaseComponentsShow(price);
            return;
        }
        if (showCancelButton) {
            RefillButtonSetActive(false);
            return;
        }
        PurchaseComponentOrigin();
        refillButton.SetPriceWithPriceNumAndCoinType(price,argCoinType,iconPosIndex:false);
    }

    void RefillButtonSetText(string text,bool iconPosIndex = false) {
        
        if (refillButton == null) {
            return;
        }

        if (!refillButton.gameObject.activeInHierarchy) {//对已经隐藏掉的组件进行设置的后果
            return;
        }

        refillButton.SetText(text,iconPosIndex);
    }

	#endregion

	#region Helper Methods
			
    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);
        string name = button.buttonName;
        // Names come from the prefab's buttons or from SetOtherButton, which renames otherButton
        // to Ok, Cancel or Continue depending on the state.
        if (name == "Cancel")
        {
            Dismiss();
        }
        else if (name == "Continue")
        {
            if (gameController != null)
            {
                // Attaches the controller's RefreshLevel to this popup's close, so it runs when
                // the popup closes.
                SetRefreshLevelAction(popup);
            }
            popup.Close(true, destroy: true);
        }
        else if (name == "PlayRewardedVideo")
        {
            Yodo1SDK.CustomEvent("AD_Energy_Start", null);
            ShowEnergyRefillVideo();

            // Saves the video start as GMT seconds in PlayerPrefs, starts the video timer from
            // that same moment, then refreshes everything with animation.
            PlayerPrefs.SetString(DataManager.videoADEngery, Utils.GetGMTInSeconds().ToString());
            StartVideoADEngeryTimer(Utils.GetGMTInSeconds());

            UpdateAll(true);
        }
        else if (name == "EnergyPurchase")
        {
            Yodo1SDK.CustomEvent("Not_Enough_Energy_Cost_Coin", null);
        }
        else if (name == "Hard Coin Purchase Button") {
            // Each payment button sets payType before the shared purchase call. The hard coin
            // button uses unknow.
            payType = PayType.unknow;
            ClickButtonPay();
        }
        else if (name == "iOS Purchase Button") {
            payType = PayType.appStore;
            ClickButtonPay();
        }
        else if (name == "Carriers Button") {
            payType = PayType.carriers;
            ClickButtonPay();
        }
        else if (name == "Channel Button") {
            payType = PayType.channel;
            ClickButtonPay();
        }
    }

    void ClickButtonPay() {
        EnergyPurchaseButtonPressed(payType);
    }

    IEnumerator ClosePopup(float delay)
    {
        // Buttons are turned off during the wait, which runs in unscaled time, before the popup
        // closes and is destroyed.
        popup.ChangeButtonStatus(false);
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        popup.Close(true, destroy: true);
    }

    private void Dismiss()
    {
        // In a level, dismissing returns to the map. Otherwise the referer popup, if there is one,
        // is queued to open after this popup closes.
        if (gameController != null)
        {
            gameController.GoBackToMap();
        }
        else
        {
            if (refererPopup != null)
            {
                popup.SetNextPopup(refererPopup, true);
            }
            popup.Close(true, true);
        }
    }

    public override void OnCloseButtonPressed()
	{
		Yodo1SDK.CustomEvent("Not_Enough_Energy_Cancel", null);
		Dismiss();
	}	

	protected override void EnergyPurchasedOnThisPopup ()
	{
		base.EnergyPurchasedOnThisPopup();
		if (gameController != null)
        {
			SetRefreshLevelAction(popup);
			// Closes after 1.5 seconds of unscaled time, and closing fires the RefreshLevel
			// callback set just above.
			StartCoroutine(ClosePopup(1.5f));   
		}
	}
	
	protected override void EnergyPurchasedViaCoinPopup (CoinBuyPopupContent coinPopup, Popup infoPopup)
	{
        // In a level, the info popup's close triggers RefreshLevel. In the menu, it is set up as
        // the energy purchase info instead. In both cases this popup is destroyed at once.
        if (gameController != null)
        {
            SetRefreshLevelAction(infoPopup);
        }
        else if (infoPopup != null)
        {
            SetEnergyPurchaseInfoPopup(infoPopup);
        }
        popup.Destroy();
	}

    protected override void OnCoinPurchaseFailed (Popup coinPopup, Popup infoPopup)
	{
		// Queues this popup to reopen after the coin popup, then lets the base handler run.
		coinPopup.SetNextPopup(popup, false);
		base.OnCoinPurchaseFailed(coinPopup, infoPopup);
	}
	
	protected override void OnCoinPurchaseCanceled (Popup coinPopup)
	{
        // Only in a level does this popup come back after a cancelled coin purchase. From the menu
        // it is destroyed.
        if (gameController != null)
        {
            coinPopup.SetNextPopup(popup, false);
            base.OnCoinPurchaseCanceled(coinPopup);
        }
        else
        {
            popup.Destroy();
        }
	}

	private void SetRefreshLevelAction (Popup popup)
	{
		// The parameter hides the popup field, so the callback goes on whichever popup is passed,
		// such as the info popup from EnergyPurchasedViaCoinPopup.
		popup.SetCloseCallBack(gameController.gameObject, "RefreshLevel");
	}

    public override void OnButtonStatusChanged(bool enabled)
    {
        // After a purchase has removed all buttons, status changes are ignored entirely, including
        // the base handling.
        if (isAllButtonDisabled) {
            return;
        }
        base.OnButtonStatusChanged(enabled);

        // Only buttons visible in the hierarchy take the new state.
        if (rewardedVideoButton.gameObject.activeInHierarchy)
        {
            rewardedVideoButton.isActive = enabled;
        }
        if (otherButton.gameObject.activeInHierarchy)
        {
            otherButton.isActive = enabled;
        }
    }

    private void SetPurchaseComponentActive(bool activeIndex)
    {
        componentCarriers.SetActive(activeIndex);
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);
    }
    
    private void InitPurchaseButtonLabel()
    {
        componentCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        componentCCCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentCCChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
    }

    private void SetPurchaseComponentsShow(float cost)
    {
        // Costs that CNUIShowHelper says not to show hide all three components. Otherwise its
        // returned state turns on at most one of them.
        if (!CNUIShowHelper.IsPurchaseItemShow(cost)) {
            SetPurchaseComponentActive(false);
            return;
        }
        var type = CNUIShowHelper.GetShowPurchaseButtonState(cost);
        switch (type)
        {
            case HardCoinBuyButtonShowState.ShowNone:
                SetPurchaseComponentActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(true);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(true);
                break;
            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
                SetPurchaseComponentActive(false);
                break;
            default:
                break;
        }
    }
    #endregion
}
