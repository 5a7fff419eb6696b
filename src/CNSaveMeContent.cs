/*
 * Builds and runs the revive offer popup shown when a level is failing. Init picks the icon and
 * texts by level mode and rolls whether a discounted price applies. It also decides, with a random
 * roll, whether a rewarded-video button appears, then works out the hard-coin cost and sets the
 * currency price and the price labels. Pressing the video button mutes music, disables input and
 * shows an ad; the ad callback restores music and, on success, reports the revive to
 * gameController and closes the popup. Purchase and dismissal hooks report to gameController and
 * update the user's dismiss counter. Init must run first, because it sets gameController, which
 * every later handler uses.
 */
using System;
using UnityEngine;
using TMPro;

public class CNSaveMeContent : GameHelperContent
{

	/// <summary>
	/// Hard-coin price of the revive: the quick item's original cost, or its discounted cost when
	/// useSpecialCost is set.
	/// </summary>
	private int hardCoinCost;
	/// <summary>
	/// True when the player's hardCoin balance covers hardCoinCost at Init time; it is not
	/// recomputed afterwards.
	/// </summary>
	private bool hasEnoughCoin;

	/// <summary>
	/// Set by Init from the reward-video decision; SetInterractions does not read it and re-decides
	/// on each call.
	/// </summary>
	private bool isRewardedVideoActive;

	private SaveMe.SaveMeOfferReason offerReason;

	[Header("Linked Objects - Save Me")]
	public StandardButton rewardVideoButton;

	public Sprite hardCoin;
	public Sprite rmbCoin;
	public GameObject specialPriceTag;

	//Choise
	public GameObject iosBoard;

	public GameObject androidBoard;
    public GameObject oneChoise;
    public GameObject twoChoise;
    public GameObject cashLableObj;
    public GameObject oldCashLableObj;
    public TextMeshPro cashLable;
    public TextMeshPro oldCashLable;

	public TextMeshPro iOSPriceLabel;

	public TextMeshPro oneChoiseMsgPriceLabel;
	public TextMeshPro twoChoiseMsgPriceLabel;
	public TextMeshPro twoChoiseQuickPriceLabel;


    public TextMeshPro saveTipLabel;
    public SpriteRenderer iconSaveMe;
    public Sprite pandaSaveMe, masterSaveMe;

    private AdManager adManager;
    /// <summary>
    /// Result of the discount roll in Init; for repeat buyers it picks the special IAP SKU and the
    /// special price tag.
    /// </summary>
    private bool isSpecialChance;

    protected override void Awake()
    {
        base.Awake();
        adManager = AdManager.Instance;
    }
	private GameController gameController;

    /// <summary>
    /// Music setting saved before an ad starts, so that the ad callback can restore it.
    /// </summary>
    private bool isOldMusicOn;
    public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason)
	{
        iconSaveMe.sprite = (dataManager.currentLevelMode == LevelMode.Classic) ? pandaSaveMe : masterSaveMe;
		gameController = gameCtrl;

        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_Faild_ReviveCoin20", 1);
        Yodo1SDK.CustomEvent("Revive_Open", null);
        if (dataManager.currentLevelMode == LevelMode.Classic)
        {
            Yodo1SDK.CustomEvent("Revive_Open_Panda", null);
        }
        else
        {
                Yodo1SDK.CustomEvent("Revive_Open_Master", null);
        }
		QuickItem tempQuick = dataManager.GetQuickItem("SaveMe");
		float random = UnityEngine.Random.value;
		// Example: with discountChance 0.3, a roll of 0.2 gives a special chance and a roll of 0.3
		// or more does not; with discountChance 0 the result is never special.
		isSpecialChance = random < tempQuick.discountChance ? true : false;

		offerReason = anOfferReason;
		LevelStats levelStats = gameCtrl.levelStats;
		levelStats.SaveMePopupOpened();
        string titleText = null;
        if (offerReason == SaveMe.SaveMeOfferReason.Percentage)
        {
            titleText = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        }
        else if (offerReason == SaveMe.SaveMeOfferReason.BoosterUsed)
        {
            titleText = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        }
        else
        {
            titleText = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        }
		if (dataManager.currentLevelMode == LevelMode.Classic)
		{
			saveTipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SAVE_PANDA"); 
		}
		else
		{
			saveTipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SAVE_MASTER"); 
		}
        string headline = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
		string negativeButtonText = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP"); 
		// Enlarges the purchase button's hit area: a collider of 2 by 1 becomes 2.5 by 1.8. The
		// same factors are applied to the video button below.
		Vector2 scale = new Vector2(1.25f, 1.8f);
		BoxCollider2D buttonCollider = purchaseButton.GetComponent<BoxCollider2D>();
		Vector2 newScale = buttonCollider.size;
		newScale.x *= scale.x;
		newScale.y *= scale.y;
		buttonCollider.size = newScale;
		float leftShapePercent = gameCtrl.leftPercent;
		int appearCounter = levelStats.saveMeAppearCountBeforeLevelFailOrComplete;

        // The decision includes a random roll, so two openings in the same state can differ.
        bool shouldUserRewardedVideo = ShouldShowRewardVideoButton(leftShapePercent, appearCounter);
        if (shouldUserRewardedVideo)
        {
            rewardVideoButton.gameObject.SetActive(true);
            rewardVideoButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/BUTTON_REWARD_VIDEO"));
            BoxCollider2D buttonColliderRewarded = rewardVideoButton.GetComponent<BoxCollider2D>();
            newScale = buttonColliderRewarded.size;
            newScale.x *= scale.x;
            newScale.y *= scale.y;
            buttonColliderRewarded.size = newScale;
            // Places the two buttons side by side at the purchase button's height: the video
            // button at x = 1.4 and the purchase button mirrored to x = -1.4.
            Vector3 buttonPosition = purchaseButton.transform.position;
            buttonPosition.x = 1.4f;
            rewardVideoButton.transform.position = buttonPosition;
            buttonPosition.x *= -1;
            purchaseButton.transform.position = buttonPosition;
            LogRewardVideoEvent("ButtonAppear");
            isRewardedVideoActive = true;
        }
        else
        {
            rewardVideoButton.gameObject.SetActive(false);
            // Logged only when the button is hidden and the ad is not loaded; a hidden button with
            // a ready ad logs nothing.
            if (!adManager.isRewardedVideoReady)
            {
                LogRewardVideoEvent("VideoNotReady");
            }
            isRewardedVideoActive = false;
        }

		InGameItemCost costSaveMe = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;
		QuickItem saveMeSpecialOffer = dataManager.GetQuickItem("SaveMe");

        // Starts from costOriginal and switches to the discounted cost only under useSpecialCost;
        // for example, an original of 20 and a cost of 10 gives 10 when special.
        hardCoinCost = saveMeSpecialOffer.settings.costOriginal;
		if (useSpecialCost)
		{
            hardCoinCost = saveMeSpecialOffer.settings.cost;
		}

        hasEnoughCoin = dataManager.hardCoin >= hardCoinCost;

        Init(gameCtrl, titleText, headline, negativeButtonText, InGameItemKeys.GetSaveMeKey(), false, CoinType.Currency, false);


        IAPSettings iapSettings = null;
		float priceNumber = 0.1f;
        // First-time buyers get the regular SKU of the SaveMeFirst settings and always see the
        // special price tag. The 0.1 and 2 values remain as prices only when the matching IAP
        // settings are not found.
        if (dataManager.saveMeFirstBuyCount == 0)
        {
            //SpecialPriceSaveMe
            priceNumber = 0.1f;

            iapSettings = IAPSettings.GetSettings("SaveMeFirst");
            if (null != iapSettings)
            {
                priceNumber = iapSettings.GetSKUSettings(false).price;
            }
            specialPriceTag.SetActive(true);
            purchaseButton.buttonName = "SpecialPrice";
        }
        else
        {
            priceNumber = 2f;

            iapSettings = IAPSettings.GetSettings("SaveMe");
            if (null != iapSettings)
            {
                // The roll from Init chooses between the special and the regular SKU of the SaveMe
                // settings.
                priceNumber = iapSettings.GetSKUSettings(isSpecialChance).price;
            }

            if (isSpecialChance)
            {
                specialPriceTag.SetActive(true);
                purchaseButton.buttonName = "SpecialPrice";
            }
            else
            {
                specialPriceTag.SetActive(false);
                purchaseButton.buttonName = "Purchase";
            }
        }

		iosBoard.SetActive(false);
		androidBoard.SetActive(true);
		purchaseButton.SetPrice(priceNumber, CoinType.Currency);
		purchaseButton.coinIcon.sprite = rmbCoin;

        // The two-choice layout is used everywhere except the Android main channel, which gets the
        // single-choice layout.
        bool twoItemChoise = !GameAPI.IsAndroidMainChannel;
		twoChoise.SetActive(twoItemChoise);
		oneChoise.SetActive(!twoItemChoise);
        // Uses the iapSettings fetched by whichever branch above ran. With the special cost, both
        // prices are shown with two decimals (for example 1.5 as 1.50 next to the old 3.00) and
        // the current label shifts to x = 0.8. Otherwise only the regular price appears, at x = 0.
        if (useSpecialCost)
        {
            cashLableObj.transform.position = new Vector3(0.8f, cashLableObj.transform.position.y, cashLableObj.transform.position.z);
            oldCashLableObj.SetActive(true);
            cashLable.text = iapSettings.GetSKUSettings(useSpecialCost).price.ToString("0.00");
            oldCashLable.text = iapSettings.GetSKUSettings(false).price.ToString("0.00");
        }
        else
        {
            cashLableObj.transform.position = new Vector3(0f, cashLableObj.transform.position.y, cashLableObj.transform.position.z);
            oldCashLableObj.SetActive(false);
            cashLable.text = iapSettings.GetSKUSettings(false).price.ToString("0.00");
        }
        if (UReplayKit.IsRecording)
        {
            rewardVideoButton.gameObject.SetActive(false);
        }

        ShowButtonTwinkle();

        // Runs after the IAP price was set on the button, so the hard-coin price set inside it is
        // the last price given to purchaseButton.
        SetPriceLabelTxt();
        Debug.LogWarning("SaveMeCount: " + dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).count);

        DPEventGameSaveMeCountSetting();
    }

    private void SetPriceLabelTxt()
    {
        iOSPriceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FREE"); 

        oneChoiseMsgPriceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES"); 
        twoChoiseMsgPriceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES"); 
        twoChoiseQuickPriceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD"); 

        purchaseButton.SetPrice(hardCoinCost, CoinType.Hard);
    }

    #region Rewarded video
    
    

    private void ShowButtonTwinkle()
    {
        float aValue = 0.45f;
        Ixtefen.Utils.ShowButtonTwinkleAnim(rewardVideoButton.bg, new Color(aValue, aValue, aValue), AnimationComplete);
    }

    void AnimationComplete()
    {
    }

    /// <summary>
    /// Returns true only when revive videos remain in the index, no screen recording is running,
    /// and the SDK has video ads and has them enabled. Even then, a random roll must fall below
    /// rewardRevieveChance: with chance 0.4, a roll of 0.25 shows the button and a roll of 0.4 or
    /// more hides it.
    /// </summary>
    private bool ShouldShowRewardVideoButton(float leftShapePercent, int saveMeCountBeforeLevelFailed)
    {
        if (DataManager.Instance.rewardRevieveMaxIndex <= 0)
        {
            return false;
        }
        if (UReplayKit.IsRecording)
        {
            return false;
        }

        if (!Yodo1SDK.HasVideoAds)
        {
            return false;
        }
        if (!Yodo1SDK.IsVideoAdsEnabled)
        {
            return false;
        }
        float value = UnityEngine.Random.value;
        if (value < dataManager.adSettings.rewardRevieveChance)
        {
            return true;
        }
        return false;
	}

	private void ShowRewardedVideo()
	{
        // Music is turned off for the ad and its previous value kept, so OnRewardedVideoDidFinish
        // can put it back whatever it was.
        isOldMusicOn = dataManager.isMusicEnabled;
        dataManager.isMusicEnabled = false;
		Yodo1SDK.CustomEvent("AD_Revive_Start", null);
        if (dataManager.currentLevelMode == LevelMode.Classic)
        {
                Yodo1SDK.CustomEvent("AD_Revive_Start_Panda", null);
        }
        else
        {
                Yodo1SDK.CustomEvent("AD_Revive_Start_Master", null);
        }
		// Input stays off until the ad callback. The override also deactivates the video button,
		// so it cannot be pressed a second time.
		this.SetInterractions(false);
		Yodo1SDK.ShowVideoAds(new Action<bool>(this.OnRewardedVideoDidFinish));
        LogRewardVideoEvent("Start");
	}

    /// <summary>
    /// Callback from ShowVideoAds; music is restored first on both outcomes. On success the reward
    /// count rises, gameController applies the revive and the popup closes. On failure input comes
    /// back and SetInterractions re-evaluates the video button with a fresh roll.
    /// </summary>
    private void OnRewardedVideoDidFinish(bool isSuccess)
    {
        DPlusEventManager.Instance.AddApplicationSavemeAdFinish();

        dataManager.isMusicEnabled = isOldMusicOn;

        Yodo1SDK.CustomEvent("AD_Revive_Finish", null);
        if (dataManager.currentLevelMode == LevelMode.Classic)
        {
            Yodo1SDK.CustomEvent("AD_Revive_Finish_Panda", null);
        }
        else
        {
            Yodo1SDK.CustomEvent("AD_Revive_Finish_Master", null);
        }

        if (isSuccess)

        {
            DPlusEventManager.Instance.AddApplicationSavemeAdSucceed();

            Yodo1SDK.CustomEvent("AD_Revive_Reward", null);

            if (dataManager.currentLevelMode == LevelMode.Classic)
            {
                Yodo1SDK.CustomEvent("AD_Revive_Reward_Panda", null);
            }
            else
            {
                Yodo1SDK.CustomEvent("AD_Revive_Reward_Master", null);
            }
			dataManager.userData.IncreaseSaveMeRewardVideoShowCount(true);
			gameController.OnSaveMeUsedOnHelperPopup(popup);
			ClosePopup();
			LogRewardVideoEvent("Complete");
			AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SaveMe, 1, AnalyticsManager.ResourceItemType.Reward, "VideoAd");
        }
        else
        {
			this.SetInterractions(true);
            Yodo1SDK.CustomEvent("AD_Revive_Faild", null);
            LogRewardVideoEvent("NotComplete");
            DPlusEventManager.Instance.AddApplicationSavemeAdFail();
        }
    }
    #endregion

    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);
        string buttonName = button.buttonName;
        switch (buttonName)
        {
            // The revive index is lowered before the ad starts, so an ad that fails or is skipped
            // still uses up one attempt. Other buttons are handled by the base class.
            case "PlayRewardedVideo":
                DataManager.Instance.MinusRewardRevieveCountIndex();
                this.ShowRewardedVideo();
                DPEventGameSaveMeAdSetting();
                break;
        }
    }
	protected override bool CanUserDismissByTouch(GameObject gameObject) {
		return base.CanUserDismissByTouch(gameObject);
	}
	/// <summary>
	/// Besides the base controls, the video button is active only when enabled and
	/// ShouldShowRewardVideoButton passes again, which rolls a new random value on each call.
	/// </summary>
	protected override void SetInterractions(bool enabled) {
		base.SetInterractions(enabled);
		rewardVideoButton.isActive = enabled && ShouldShowRewardVideoButton(gameController.leftPercent, gameController.levelStats.saveMeAppearCountBeforeLevelFailOrComplete);
	}

	/// <summary>
	/// Both purchase handlers lock input and go straight to the successful-purchase path.
	/// </summary>
	void OnPurchaseButtonPressed() {
		this.SetInterractions (false);
		Debug.Log(">>>>>>>>>>>>>> Save Me Purchase");
		OnItemSuccesfulyPurchased ();
	}

	void OnSpecialPurchaseButtonPressed() {
		this.SetInterractions (false);
		Debug.Log(">>>>>>>>>>>>>>SP Save Me Purchase");
		OnItemSuccesfulyPurchased ();
	}

    private void LogRewardVideoEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Reward:SaveMe:WatchVideo:" + eventName);
    }

	/// <summary>
	/// A revive obtained through purchase resets the dismiss-after-use counter to 0.
	/// </summary>
	protected override void OnItemSuccesfulyPurchased()
	{
        base.OnItemSuccesfulyPurchased();
		gameController.OnSaveMeUsedOnHelperPopup(popup);
		dataManager.userData.SaveMeOfferDismissCountAfterUse(0, false);
	}

	/// <summary>
	/// Each dismissal tells gameController and adds one to the dismiss counter (for example 2
	/// becomes 3); a later purchase or item use resets it to 0.
	/// </summary>
	protected override void OnItemPurchaseDismissed()
	{
		base.OnItemPurchaseDismissed();
		gameController.OnSaveMeDismissedOnHelperPopup(popup);
		UserData userData = dataManager.userData;
		userData.SaveMeOfferDismissCountAfterUse(userData.saveMeOfferDismissCountAfterUse + 1, false);
	}

	/// <summary>
	/// Unlike SetInterractions, this sets the video button straight to enabled without re-checking
	/// the show conditions.
	/// </summary>
	protected override void SetButtonsEnabled(bool enabled)
	{
		base.SetButtonsEnabled(enabled);
		rewardVideoButton.isActive = enabled;
	}


    #region DPlusEvent
    /// <summary>
    /// Counts this showing in the per-game record and sends the new total: saveme_show 0 becomes 1,
    /// and 1 is sent. It then records the application-level show.
    /// </summary>
    private void DPEventGameSaveMeCountSetting()
    {
        DPlusData.Instance.playGameVO.saveme_show++;
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.saveme_show, DPlusData.Instance.playGameVO.saveme_show);

        DPlusEventManager.Instance.AddApplicationSavemeShow();
    }

    /// <summary>
    /// Same pattern for ad starts; it is called each time the video button is pressed.
    /// </summary>
    private void DPEventGameSaveMeAdSetting()
    {
        DPlusData.Instance.playGameVO.saveme_ad++;
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.saveme_ad, DPlusData.Instance.playGameVO.saveme_ad);

        DPlusEventManager.Instance.AddApplicationSavemeAd();
    }
    #endregion
}
