/*
 * Drives the roadblock popup. It shows how many level stars are still missing and offers to unlock
 * the pass with hard coins. Awake caches the DataManager and GameAPI singletons that Init relies
 * on. Init fills the labels, centres the star count with its icon and calls UpdateContent, which
 * picks the button state from the saved pass, the local isPurchased flag and the last finished
 * level. When coins are short, the store popup replaces this one, and the StoreContent event
 * handlers retry PurchaseItem once coins are bought. The isWaitingCoinPurchase, coinBuyPopup and
 * coinBuyInfoPopup fields carry that store flow between callbacks, and ClearPurchaseStatus resets
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

public class RoadblockContent : PopupContent {
    /// <summary>
    /// PurchaseItem yields WaitingForServer, NotEnoughCoin or Error, and its callers branch on that
    /// result to open the coin store or keep the info popup.
    /// </summary>
    private enum PurchaseStatus { Purchased, WaitingForServer, NotEnoughCoin, Error }

    private DataManager dataManager;
    private GameAPI gameAPI;
    private string roadblockId;
    /// <summary>
    /// Built by Roadblock.GetRoadblockIdWithPrefix from the level mode and the bare id; this form
    /// goes to the server, while the bare id keys local data lookups and analytics.
    /// </summary>
    private string roadblockIdWithPrefix;
    private string levelSetName;
    private LevelMode levelMode;
    private InGameItem item;
    private InGameItemSettings itemSettings;
    private InGameItemCost itemCost;
    private bool isPurchased;
    /// <summary>
    /// True from the moment the coin store replaces this popup until a purchase result or a cancel
    /// clears it; it tells the result handlers whether to report through the store popups or
    /// directly.
    /// </summary>
    private bool isWaitingCoinPurchase;
    private StoreContent coinBuyPopup;
    private Popup coinBuyInfoPopup;

    [Header("Linked Objects - Stars")]
    public TextMeshPro starDescLabel;
    public TextMeshPro starCountLabel;
    public Transform starIcon;
    [Header("Linked Objects - Purchase")]
    public TextMeshPro purchaseTitleLabel;
    public TextMeshPro purchaseDescLabel;
    public PurchaseButton purchaseButton;
    public StandardButton purchaseOffButton;
    public StandardButton purchaseUnlockedButton;
    [Header("Linked Objects - Friends")]
    public PlayerAvatarWithCheck[] avatars;
    public TextMeshPro friendsTitleLabel;
    public StandardButton friendsAskButton;
    public StandardButton friendsAskOffButton;
    public StandardButton friendsUnlockedButton;
    [Header("Sprites")]
    public Sprite roadblockIconSprite;
    
    /// <summary>
    /// Set false while a purchase is in flight, so OnButtonStatusChanged cannot re-enable the
    /// buttons when the hosting popup toggles its own buttons.
    /// </summary>
    private bool interactionEnabled = true;

    void Awake() {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// The level mode is stored before the prefixed id and the roadblock item are resolved, because
    /// both lookups take it.
    /// </summary>
    public void Init(string aRoadblockId, string aLevelSetName, LevelMode aLevelMode) {
        roadblockId = aRoadblockId;
        levelSetName = aLevelSetName;
        levelMode = aLevelMode;
        roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId);

        item = dataManager.GetRoadblockItem(levelMode);
        itemSettings = item.settings;
        itemCost = itemSettings.cost;

        popup.SetTitleText(LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));

        //
        // Update stars for popup
        int starsRequired = Roadblock.GetNeededLevelStarCount(levelSetName, levelMode, roadblockId);
        // Owned stars can exceed the requirement, for example 30 needed and 34 owned gives -4,
        // which is clamped to 0 so the label never shows a negative count.
        int starsMissing = starsRequired - dataManager.GetLevelStarCount(levelSetName, levelMode);
        if (starsMissing < 0) {
            starsMissing = 0;
        }
        starDescLabel.text = string.Format(LocalizationManager.GetTermTranslation("ROADBLOCK/LEVEL_STARS_DESC"), starsMissing);

        //
        // Set desc labels
        purchaseTitleLabel.text = LocalizationManager.GetTermTranslation("ROADBLOCK/PURCHASE_TITLE");
        purchaseDescLabel.text = LocalizationManager.GetTermTranslation("ROADBLOCK/PURCHASE_DESC");
        friendsTitleLabel.text = LocalizationManager.GetTermTranslation("ROADBLOCK/INVITE_FRIENDS_TITLE");
        friendsAskButton.text = LocalizationManager.GetTermTranslation("ROADBLOCK/ASK_FRIENDS");

        //
        // Reposition star, make sure star icon and star count always centered together
        starCountLabel.text = starsMissing.ToString();
        float starCountWidth = Ixtefen.Utils.GetTextWidth(starCountLabel, true);
        float starIconWidth = starIcon.GetComponent<SpriteRenderer>().bounds.size.x;
        float totalWidth = starCountWidth + starIconWidth;
        var starCountPos = starCountLabel.transform.localPosition;
        // The count and icon are centred as one block: with a count width of 1.0 and an icon width
        // of 0.6 the total is 1.6, the label goes to x = -0.8 and the icon centre to 0.8 - 0.3 =
        // 0.5, so the icon's right edge sits at +0.8.
        starCountPos.x = -totalWidth * 0.5f;
        starCountLabel.transform.localPosition = starCountPos;
        var starIconPos = starIcon.transform.localPosition;
        starIconPos.x = (totalWidth * 0.5f) - (starIconWidth * 0.5f);
        starIcon.transform.localPosition = starIconPos;

        UpdateContent();

        LogEvent("Open");
    }

    /// <summary>
    /// Picks one of three states: full pass already saved, purchased in this session, or still
    /// locked. It refreshes the avatars first in every case and runs again on each user, unlock,
    /// friend-pass or login-status event.
    /// </summary>
    private void UpdateContent() {
        UpdateAvatars();

        // A saved full pass hides both action buttons and shows the unlocked buttons with the
        // free-pass text instead.
        if (dataManager.IsRoadblockPassFull(roadblockId, levelMode)) {
            // Unlocked via coins
            purchaseButton.gameObject.SetActive(false);
            friendsAskButton.gameObject.SetActive(false);
            purchaseUnlockedButton.gameObject.SetActive(true);
            purchaseUnlockedButton.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
            friendsUnlockedButton.gameObject.SetActive(true);
            friendsUnlockedButton.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
        }
        else if (isPurchased) {
            // Already purchased by coin or friends
            // prevent clicking any buttons
            purchaseButton.isActive = false;
            friendsAskButton.isActive = false;
        }
        else {
            // Unlockable yet not unlocked
            bool isActive = isRoadblockActive();
            InGameItemCost cost = item.settings.cost;

            // Disable friends ask
            if (!isActive) {
                SetFriendButtonEnabled(false, LocalizationManager.GetTermTranslation("ROADBLOCK/ASK_FRIENDS"));
            } else {
                SetFriendButtonEnabled(false, LocalizationManager.GetTermTranslation("GENERAL/NA"));
            }

            // if roadblock requirements are met, then player can unlock it.
            // else disable purchase button and show reached level desc
            if (isActive) {
                // With the level requirement met, the purchase button shows the unlock text and
                // the item cost; otherwise the off button takes its place, and pressing it opens
                // the reach-level popup.
                purchaseButton.text = LocalizationManager.GetTermTranslation("BUTTON/UNLOCK");
                purchaseButton.SetPrice(cost);
            } else {
                SetPurchaseButtonEnabled(false, LocalizationManager.GetTermTranslation("BUTTON/BUY"));
            }

            // Unlock and free info should not be active
            purchaseUnlockedButton.gameObject.SetActive(false);
            friendsUnlockedButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Active once the last finished level reaches the unlock level, for example unlock level 20
    /// and last finished 20 gives true.
    /// </summary>
    private bool isRoadblockActive() {
        return dataManager.GetLastFinishedLevel(levelSetName, levelMode) >= Roadblock.unlockLevels[roadblockId];        
    }

    /// <summary>
    /// Fills avatar slots in order with the non-empty friend ids, then clears every slot left over
    /// so faces from an earlier refresh do not linger. With 5 slots and ids [a, "", b], slots 0 and
    /// 1 get a and b and slots 2 to 4 are cleared; a null list clears all slots.
    /// </summary>
    private void UpdateAvatars () {
        List <string> playerIds = dataManager.GetRoadblockFriendPasses(roadblockId, levelMode);
        int playerCount = playerIds != null ? playerIds.Count : 0;
        int usedAvatars = 0;
        int avatarCount = avatars.Length;
        for (int i = 0; i < playerCount; ++i) {
            string playerId = playerIds[i];
            if (!string.IsNullOrEmpty(playerId)) {
                avatars[usedAvatars++].Init(playerId, 115, 115);
            }
            // Checked right after a slot is used, so ids beyond avatars.Length are ignored and no
            // index past the array is written.
            if (usedAvatars >= avatarCount) {
                break;
            }
        }
        for (int i = usedAvatars; i < avatarCount; ++i) {
            avatars[i].Clear();
        }
    }

    private void PurchaseButtonPressed() {
        // Buttons are locked before the request so a second tap cannot send a second purchase; the
        // failure, error and cancel handlers unlock them.
        SetInterractions(false);
        PurchaseStatus status = PurchaseItem();

        // If user doesn't have enough coin, show purchase via coin popup
        if (status == PurchaseStatus.NotEnoughCoin) {
            // The store popup takes over here; the purchase is retried from
            // OnCoinPurchaseCompleted after coins are bought.
            PurchaseViaCoinPopup();
        }

        LogEvent("Select");
    }

    private PurchaseStatus PurchaseItem() {
        // Only a hard-coin cost is bought here; any other coin type logs a warning and reports
        // Error.
        if (itemCost.coinType == CoinType.Hard) {
            if (itemCost.cost <= dataManager.hardCoin) {
                // The call is asynchronous: true means the request was sent and OnPurchaseSucceed
                // or OnPurchaseFailed will follow later; false is handled at once by
                // OnPurchaseError.
                bool succeed = GameAPI.Instance.BuyRoadBlockPassWithHardCoins(roadblockIdWithPrefix, itemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
                if (!succeed) {
                    OnPurchaseError();
                }
                return succeed ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
            return PurchaseStatus.NotEnoughCoin;
        }
        Debug.LogWarning("User trying purchase Roadblock by Soft Coin!");
        return PurchaseStatus.Error;
    }

    private void PurchaseViaCoinPopup() {
        // The store opens on its coins tab, and its content is kept so the result handlers can
        // report the item outcome to it.
        Popup coinPopup = PopupManager.CreateStorePopup("RoadblockPopup", StoreContent.TAB_COINS);
        coinBuyPopup = (StoreContent)coinPopup.content;

        // Prepare coin popup, dismiss popup after coin popup displayed
        popup.SetNextPopup(coinPopup, true);
        popup.Close(false, false);
        // Marks the store flow so that results from the retried purchase go through the store
        // popups instead of this one.
        isWaitingCoinPurchase = true;
    }

    private void OnPurchaseSucceed(GameAPI.HTResult result) {
        isPurchased = true;

        // Outside the store flow, the popup closes after a 0.5 second real-time delay. In the
        // store flow, the roadblock is added to the store's info popup, and this popup is
        // destroyed because the store now owns the display.
        if (!isWaitingCoinPurchase) {
            // If this callback called by friends, just close popup
            StartCoroutine(ClosePopup(0.5f));
        } else {
            // After purchase completed, show Item Buy Success popup
            if (coinBuyPopup != null) {
                // A badge showing an item count of one for the unlocked pass.
                var badge = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
                ((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(LocalizationManager.GetTermTranslation("ROADBLOCK/NAME"), roadblockIconSprite, badge);
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }

            // Coin popup dismissed after item purchased
            popup.Destroy();
        }

        // Must run after the branch above, because it nulls the popup references that the branch
        // reads.
        ClearPurchaseStatus();
        LogEvent("PurchaseComplete");

        // Analytics records the item's cost as spent in the matching currency, tagged with the
        // bare roadblock id.
        var currency = (itemCost.coinType == CoinType.Hard) ? AnalyticsManager.ResourceCurrency.Hard : AnalyticsManager.ResourceCurrency.Soft;
        AnalyticsManager.LoseResource(currency, itemCost.cost, AnalyticsManager.ResourceItemType.RoadblockUnlock, roadblockId);
    }

    /// <summary>
    /// Unlocks the buttons again. Outside the store flow, it shows a generic error popup; inside
    /// it, it chains the info popup back to this popup and tells the store the item failed.
    /// </summary>
    private void OnPurchaseFailed(GameAPI.HTResult result) {
        SetInterractions(true);
        if (!isWaitingCoinPurchase) {
            ShowErrorPopup();
        } else if (coinBuyPopup != null) {
            // Return back to this popup
            if (coinBuyInfoPopup != null) {
                coinBuyInfoPopup.SetNextPopup(popup, true);
            }
            coinBuyPopup.ItemPurchaseFailed();
        }
        ClearPurchaseStatus();
        // Reset so the next UpdateContent treats the roadblock as locked again.
        isPurchased = false;
        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Runs synchronously when the request could not be sent. The Unity object checks skip store
    /// popups that are null or already destroyed.
    /// </summary>
    private void OnPurchaseError() {
        SetInterractions(true);
        if (!isWaitingCoinPurchase) {
            ShowErrorPopup();
        } else {
            if (coinBuyPopup) coinBuyPopup.ItemPurchaseFailed();
            if (coinBuyInfoPopup) coinBuyInfoPopup.SetNextPopup(popup, true);
        }
        ClearPurchaseStatus();
        isPurchased = false;
        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Ends the store flow; called from every result path so a later purchase starts without stale
    /// popups.
    /// </summary>
    private void ClearPurchaseStatus() {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Swaps the purchase button and its off twin; the off text is only written when the off button
    /// becomes visible.
    /// </summary>
    private void SetPurchaseButtonEnabled(bool enabled, string offString = null) {
        purchaseButton.gameObject.SetActive(enabled);
        purchaseOffButton.gameObject.SetActive(!enabled);
        if (!enabled) {
            purchaseOffButton.SetText(offString);
        }
    }

    /// <summary>
    /// Raised after coins are bought in the store; the purchase is retried with the new balance.
    /// The info popup is kept only when a server request is pending, so the success handler can
    /// list the roadblock on it.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        var status = PurchaseItem();
        if (status == PurchaseStatus.Purchased || status == PurchaseStatus.WaitingForServer) {
            coinBuyInfoPopup = infoPopup;
        }
    }

    /// <summary>
    /// Unlocks the buttons and chains the store back to this popup; the store flow fields stay set.
    /// </summary>
    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        SetInterractions(true);
        coinPopup.SetNextPopup(popup, false);
    }

    public void OnCoinPurchaseCanceled(Popup coinPopup) {
        SetInterractions(true);
        ClearPurchaseStatus();
        // Chaining is skipped when the cancelled popup is this one, so a popup is never set as its
        // own next.
        if (coinPopup != popup) {
            coinPopup.SetNextPopup(popup, false);
        }
    }

    private void ShowFriendPopup() {
    }

    private void SetFriendButtonEnabled(bool enabled, string offString = null) {
        friendsAskButton.gameObject.SetActive(enabled);
        friendsAskOffButton.gameObject.SetActive(!enabled);
        if (!enabled) {
            friendsAskOffButton.SetText(offString);
        }
    }

    private void ShowErrorPopup() {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    /// <summary>
    /// The local popup here is the text info popup, separate from the hosting popup field.
    /// </summary>
    private void ShowReachLevelPopup() {
        int unlockLevel = Roadblock.unlockLevels[roadblockId];
        string title = LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE");
        string desc = string.Format(LocalizationManager.GetTermTranslation("ROADBLOCK/REACH_LEVEL_DESC"), unlockLevel);
        Popup popup = PopupManager.CreateTextInfo(title, null, desc, LocalizationManager.GetTermTranslation("BUTTON/OK"), true);
        popup.Show(true, true);
    }

    /// <summary>
    /// Routes presses by buttonName; both off buttons open the same reach-level popup.
    /// </summary>
    private void On_ButtonUp(Button button) {
        string name = button.buttonName;
        if (name == "Purchase") {
            PurchaseButtonPressed();
        } else if (name == "AskFriends") {
            ShowFriendPopup();
        } else if (name == "Unlock") {
            popup.Close();
        } else if (name == "PurchaseOff") {
            ShowReachLevelPopup();
        } else if (name == "AskFriendsOff") {
            ShowReachLevelPopup();
        }
    }

    /// <summary>
    /// Records the lock in interactionEnabled as well as applying it, unlike SetButtonsEnabled
    /// alone.
    /// </summary>
    private void SetInterractions(bool enabled) {
        interactionEnabled = enabled;
        SetButtonsEnabled(enabled);
    }

    private void SetButtonsEnabled(bool enabled) {
        friendsAskButton.isActive = enabled;
        friendsUnlockedButton.isActive = enabled;
        friendsAskOffButton.isActive = enabled;
        purchaseButton.isActive = enabled;
        purchaseUnlockedButton.isActive = enabled;
        purchaseOffButton.isActive = enabled;
    }

    /// <summary>
    /// The popup's buttons are disabled first so nothing can be pressed during the delay, and the
    /// wait ignores time scale so a paused game still closes it.
    /// </summary>
    private IEnumerator ClosePopup(float delay) {
        popup.ChangeButtonStatus(false);
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
        popup.Close();
    }

    /// <summary>
    /// With id "rb3" and event "Open", this logs "Purchase:Roadblock:rb3:Open".
    /// </summary>
    private void LogEvent(string eventName) {
        AnalyticsManager.LogEvent("Purchase:Roadblock:" + roadblockId + ":" + eventName);
    }

    /// <summary>
    /// Popup-level button toggles are ignored while a purchase holds the lock.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled) {
        if (interactionEnabled) {
            SetButtonsEnabled(enabled);
        }
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    private void OnUserChanged(string playerId, UserData userData) {
        UpdateContent();
    }

    private void OnRoadblockUnlocked(LevelMode aLevelMode, string aRoadblockId) {
        // Both the level mode and the id must match, since the same roadblock id can exist in
        // several modes.
        if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
            UpdateContent();
        }
    }

    private void OnRoadblockFriendPassReceived(LevelMode aLevelMode, string aRoadblockId) {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
            UpdateContent();
        }
    }

    private void OnFacebookStatusChange(bool status) {
        UpdateContent();
    }

    /// <summary>
    /// The handlers attach to static events, so OnDisable and OnDestroy both detach them; removing
    /// a handler that is not attached is a no-op, so detaching twice is harmless.
    /// </summary>
    void OnEnable () {
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived += OnRoadblockFriendPassReceived;
        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    void OnDisable() {
        UnsubscribeEvent();
    }

    void OnDestroy () {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent() {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived -= OnRoadblockFriendPassReceived;
        StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }
}
