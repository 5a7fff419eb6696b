/*
 * Configures the save-me offer popup on top of GameHelperContent. Init picks a description from
 * the offer reason, enlarges the button touch areas, decides whether to offer a rewarded video and
 * sets a special or normal price, then calls the base Init with the save-me item key. A successful
 * video runs through ShowRewardedVideo and OnRewardedVideoDidFinish, which report the save-me as
 * used and close the popup. The base-class hooks for purchase and dismissal are overridden to
 * notify the game controller and update the saved dismiss counter.
 */
using UnityEngine;
using I2.Loc;
using System;

public class SaveMeContent : GameHelperContent {
    private AdManager adManager;

    int hardCoinCost;
    bool hasEnoughCoin;

    bool isRewardedVideoActive;

    SaveMe.SaveMeOfferReason offerReason;

    [Header("Linked Objects - Save Me")]
    public StandardButton rewardVideoButton;
    public Sprite hardCoin;
    public Sprite rmbCoin;

    public GameObject specialPriceTag;
    private bool isSpecialChance;

    protected override void Awake() {
        base.Awake();

        adManager = AdManager.Instance;
    }

    public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason) {
        QuickItem item = dataManager.GetQuickItem("SaveMe");
        // Random.value is in [0, 1], so a discount chance of 0.25 gives a special price on about
        // one in four openings.
        isSpecialChance = (UnityEngine.Random.value < item.discountChance) ? true : false;
        offerReason = anOfferReason;
        LevelStats levelStats = gameCtrl.levelStats;
        levelStats.SaveMePopupOpened();

        string descTerm = null;
        if (offerReason == SaveMe.SaveMeOfferReason.Percentage) {
            descTerm = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SO_CLOSE");
        } else if (offerReason == SaveMe.SaveMeOfferReason.BoosterUsed){
            descTerm = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_BOOSTER_USED");
        } else {
            descTerm = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_LEVEL_TIME");
        }

        // String terms
        string titleTerm = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        string skipTerm = LocalizationManager.GetTermTranslation("BUTTON/SKIP");

        // Enlarge purchase touch size
        Vector3 bcSize;
        // The colliders grow by 1.25 in width and 1.8 in height, so a 2 by 1 collider becomes 2.5
        // by 1.8.
        var scaleRatio = new Vector2(1.25f, 1.8f);
        var bc = purchaseButton.GetComponent<BoxCollider2D>();
        bcSize = bc.size;
        bcSize.x *= scaleRatio.x;
        bcSize.y *= scaleRatio.y;
        bc.size = bcSize;

        // Show reward video if user didn't appear count limit or cap does not exceed
        bool shouldShowVideot = ShouldShowRewardVideoButton(gameCtrl.leftPercent, levelStats.saveMeAppearCountBeforeLevelFailOrComplete);
        if (shouldShowVideot) {
            rewardVideoButton.gameObject.SetActive(true);
            rewardVideoButton.SetText(LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/BUTTON_REWARD_VIDEO"));

            var bc1 = rewardVideoButton.GetComponent<BoxCollider2D>();
            bcSize = bc1.size;
            bcSize.x *= scaleRatio.x;
            bcSize.y *= scaleRatio.y;
            bc1.size = bcSize;

            // With the video offered, the two buttons sit mirrored at x = 1.4 and x = -1.4,
            // keeping the purchase button's original height.
            var pos = purchaseButton.transform.localPosition;
            pos.x = 1.4f;
            rewardVideoButton.transform.localPosition = pos;

            pos.x *= -1;
            purchaseButton.transform.localPosition = pos;

            LogRewardVideoEvent("ButtonAppear");
            isRewardedVideoActive = true;
        }
        else {
            rewardVideoButton.gameObject.SetActive(false);
            // VideoNotReady is logged only when the ad itself is not loaded, not when a
            // percentage, cap or chance gate hid the button.
            if (!adManager.isRewardedVideoReady) {
                LogRewardVideoEvent("VideoNotReady");
            }
            isRewardedVideoActive = false;
        }

        // Settings
        InGameItemCost cost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;

        // Check cost coin and user's coin
        hardCoinCost = cost.cost;
        // True only for a hard-coin cost that the current balance covers.
        hasEnoughCoin = (cost.coinType == CoinType.Hard && dataManager.hardCoin >= hardCoinCost);

        // Init
        Init(gameCtrl, descTerm, titleTerm, skipTerm, InGameItemKeys.GetSaveMeKey(), false);


        // Special price setting
        if (dataManager.saveMeFirstBuyCount == 0) {
            // 1st chance only
            float price = 0.1f;
            CoinType currency = item.settings.coinType;

            // A player with no earlier save-me purchase gets the fixed 0.1 price; otherwise a
            // special chance uses the item's own cost. Both cases show the special tag and rename
            // the button to SpecialPrice, which changes how the press is handled.
            purchaseButton.SetPriceWithPriceNumAndCoinType(price, currency, false);
            specialPriceTag.SetActive(true);
            purchaseButton.buttonName = "SpecialPrice";
        } else if (isSpecialChance) {
            // From Data Manager item 
            float price = item.settings.cost;
            CoinType currency = item.settings.coinType;

            purchaseButton.SetPriceWithPriceNumAndCoinType(price, currency, false);
            specialPriceTag.SetActive(true);
            purchaseButton.buttonName = "SpecialPrice";
        } else {
            specialPriceTag.SetActive(false);
            purchaseButton.buttonName = "Purchase";
        }

        // Change coin icon
        purchaseButton.coinIcon.sprite = rmbCoin;
    }

    /// <summary>
    /// Three gates must all pass, and a setting of zero or less switches off the percentage and cap
    /// gates. For example, minimum 50 with 60 left passes, cap 3 with 3 views today fails, and
    /// chance 0.3 passes when Random.Range returns 0.3 or less. A chance of 1 or more always
    /// passes, and 0 or less never does.
    /// </summary>
    bool ShouldShowRewardVideoButton(float leftShapePercent, int saveMeCountBeforeLevelFailed) {
        if (!adManager.isRewardedVideoReady) { return false; }

        UserData userData = dataManager.userData;
        SaveMeSettings saveMeSettings = dataManager.saveMeSettings;

        // Show reward video if required percentage requirement satisfied
        if (saveMeSettings.rewardedVideoMinNeededPercentageToShow <= 0 || saveMeSettings.rewardedVideoMinNeededPercentageToShow <= leftShapePercent) {
            // Reward Video Ad is under daily cap
            if (saveMeSettings.rewardedVideoDailyCap <= 0 || userData.saveMeRewardVideoLastDayShowCount < saveMeSettings.rewardedVideoDailyCap) {
                // Random reward button appear chance
                if (saveMeSettings.rewardedVideoOfferAppearChance >= 1
                    || (saveMeSettings.rewardedVideoOfferAppearChance > 0
                        && UnityEngine.Random.Range(0.0f, 1.0f) <= saveMeSettings.rewardedVideoOfferAppearChance)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Buttons stay locked while the ad plays; only an incomplete result unlocks them, and success
    /// closes the popup.
    /// </summary>
    void ShowRewardedVideo() {
        SetInterractions(false);
        adManager.ShowRewardedVideo(OnRewardedVideoDidFinish);
        LogRewardVideoEvent("Start");
        GSSaveMeOfferResultAnalytics("adWatch");
    }

    void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus) {
        // The reward needs both a completed video and a successful watch status; anything else
        // counts as not completed.
        if (status == AdManager.RewardedVideoStatus.Complete && watchStatus == AdManager.RewardedVideoWatchStatus.Succeed) {
            // Increase video show count
            dataManager.userData.IncreaseSaveMeRewardVideoShowCount(true);

            gameController.OnSaveMeUsedOnHelperPopup(popup);
            ClosePopup();

            LogRewardVideoEvent("Complete");

            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SaveMe, 1, AnalyticsManager.ResourceItemType.Reward, "VideoAd");
        } else {
            SetInterractions(true);
            LogRewardVideoEvent("NotComplete");
        }
    }

    /// <summary>
    /// The base handler runs first for the shared buttons; only the video button is handled here.
    /// </summary>
    protected override void On_ButtonUp(Button button) {
        base.On_ButtonUp(button);
        switch (button.buttonName) {
            case "PlayRewardedVideo":
                ShowRewardedVideo();
                break;
        }
    }

    protected override bool CanUserDismissByTouch(GameObject gameObject) {
        return base.CanUserDismissByTouch(gameObject);
    }

    /// <summary>
    /// Extends the base lock so the video button follows the same enabled state.
    /// </summary>
    protected override void SetButtonsEnabled(bool enabled) {
        base.SetButtonsEnabled(enabled);
        rewardVideoButton.isActive = enabled;
    }

    void LogRewardVideoEvent(string eventName) {
        AnalyticsManager.LogEvent("Reward:SaveMe:WatchVideo:" + eventName);
    }

    private void GSSaveMeOfferResultAnalytics(string result) {
        LevelStats levelStats = gameController.levelStats;
    }

    /// <summary>
    /// After a purchase, the controller applies the save-me and the dismiss counter restarts at 0.
    /// </summary>
    override protected void OnItemSuccesfulyPurchased() {
        base.OnItemSuccesfulyPurchased();
        GSSaveMeOfferResultAnalytics("bought");

        // Let popup know item bought by hard coin
        gameController.OnSaveMeUsedOnHelperPopup(popup);

        // Reset dismiss count
        dataManager.userData.SaveMeOfferDismissCountAfterUse(0, false);

    }

    override protected void OnItemPurchaseDismissed() {
        base.OnItemPurchaseDismissed();
        GSSaveMeOfferResultAnalytics("reject");

        // Let popup know the offer was dismissed
        gameController.OnSaveMeDismissedOnHelperPopup(popup);

        UserData userData = dataManager.userData;
        // Each dismissal adds one to the saved counter, for example 2 becomes 3.
        userData.SaveMeOfferDismissCountAfterUse(userData.saveMeOfferDismissCountAfterUse + 1, false);
    }
}
