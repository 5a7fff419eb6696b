/*
 * Shows an in-game offer of the two boss boosters at indices 1 and 2 of DataManager.bossBoosters
 * and applies the chosen one to the running GameController. Payment is in soft coins. When payment
 * fails, the chosen index is kept in boosterLevelToPurchase and this popup hands over to the coin
 * store. The store's static events, subscribed while enabled, then retry the purchase or chain
 * this popup back after the store's result popup. Init must run first, because it sets the
 * controller and the close callback.
 */
using UnityEngine;

public class BossBoosterHelperPopupContent : PopupContent {

    // Cached
    DataManager     dataManager;
    GameController  gameController;
    GameAPI         gameAPI;

    // Linked Objects
    [Header("Main")]
    public TMPro.TextMeshPro labelTitle;
    public TMPro.TextMeshPro labelDesc;
    public TMPro.TextMeshPro labelBoosterTitle;
    public StandardButton btnCancel;

    [Header("Booster 1")]
    public TMPro.TextMeshPro labelBooster_1_1;
    public TMPro.TextMeshPro labelBooster_1_2;
    public PurchaseButton buttonBooster_1;

    [Header("Booster 2")]
    public TMPro.TextMeshPro labelBooster_2_1;
    public TMPro.TextMeshPro labelBooster_2_2;
    public PurchaseButton buttonBooster_2;

    /// <summary>
    /// Index of the booster waiting on a coin purchase, where -1 means none. Every store callback
    /// resets it to -1.
    /// </summary>
    int boosterLevelToPurchase = -1;

    private void Awake() {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    public void Init(GameController controller) {
        gameController = controller;

        var boosters = dataManager.bossBoosters;
        
        // Update UI
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE"));
        labelTitle.text          = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE_2");
        labelDesc.text           = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_DESC");
        labelBoosterTitle.text   = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_SELECT_BOOSTER");
        labelBooster_1_2.text         = labelBooster_2_2.text  = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/DAMAGE");

        buttonBooster_1.SetPrice(boosters[1].cost,boosters[1].coinType );
        buttonBooster_2.SetPrice(boosters[2].cost,boosters[2].coinType );
        btnCancel.text           = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_CANCEL_BUTTON");

        // RefreshLevel is named as a string, so it must keep matching a method on the controller's
        // object.
        popup.SetCloseCallBack(gameController.gameObject, "RefreshLevel");

        LogEvents("Open");
    }

    private void On_ButtonUp(Button button) {
        string btnName = button.buttonName;

        if (btnName.Contains("BoosterPurchase")) {
            // The booster index is the last character of the button name, so BoosterPurchase2
            // gives 2. Only single digits work, and a non-digit throws FormatException.
            int boosterLevel = int.Parse(btnName[btnName.Length-1].ToString());

            bool success = PurchaseBooster(boosterLevel);
            if (success) {
                popup.Close();
            } else {
                // Keep track on which level user is trying to purchase
                boosterLevelToPurchase = boosterLevel;

                // Open buy coin popup
                PurchaseBoosterViaCoinPopup();
            }
        } else if (btnName == "Cancel") {
            popup.Close();
            LogEvents("Cancel");
        }
    }

    /// <summary>
    /// Returns true when the booster was paid for or is free, and only then applies it to the
    /// controller. Soft cost is checked against the balance: cost 100 with 80 coins fails and
    /// nothing is deducted. A Hard coin type only logs a warning and fails, which On_ButtonUp then
    /// treats like too few coins.
    /// </summary>
    private bool PurchaseBooster(int boosterLevel) {
        bool success = false;

        var boosters    = dataManager.bossBoosters;
        int cost        = boosters[boosterLevel].cost;
        CoinType type   = boosters[boosterLevel].coinType;
        string key      = boosters[boosterLevel].key;

        // A cost of zero or below counts as free and skips the balance check.
        if (cost > 0) {
            if (type == CoinType.Soft) {
                if (cost <= dataManager.softCoin) {
                    gameAPI.BoughtBossHelpWithSoftCoins(key, cost);
                    dataManager.softCoin -= cost;
                    success = true;
                }
            } else if (type == CoinType.Hard) {
                Debug.LogWarning("User trying purchase Boss Bosster by Hard Coin!");
            }
        } else {
            success = true;
            LogEvents("Free", key);
        }

        if (success && gameController != null) {
            // If Init never set a controller, the purchase still reports success but no booster is
            // applied.
            gameController.SetBossBooster(boosterLevel);
        }

        return success;
    }

    
    private void PurchaseBoosterViaCoinPopup() {
        // Open soft coin purchase popup
        var popup = PopupManager.CreateStorePopup("BossBoosterPopup", StoreContent.TAB_COINS);

        // The store popup is queued as this popup's successor before this popup closes.
        this.popup.SetNextPopup(popup, true);
        this.popup.Close(false, false);
        LogEvents("CoinPopupOpen");
    }

    // Store content callback

    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        bool success = false;

        // The purchase is retried only if a booster was chosen before the store opened. A store
        // purchase started elsewhere leaves success false.
        if (boosterLevelToPurchase > -1) {
            success = PurchaseBooster(boosterLevelToPurchase);
        }

        if (success) {
            // On success this popup is destroyed instead of shown again. Otherwise it is chained
            // to reappear after the store's result popup.
            popup.Destroy();
        } else {
            // Set popup chain
            infoPopup.SetNextPopup(popup, false);
        }

        boosterLevelToPurchase = -1;
    }

    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        infoPopup.SetNextPopup(popup, false);

        boosterLevelToPurchase = -1;
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup) {
        coinPopup.SetNextPopup(popup, false);

        boosterLevelToPurchase = -1;
    }


    public override void OnButtonStatusChanged(bool enabled) {
        buttonBooster_1.isActive = enabled;
        buttonBooster_2.isActive = enabled;
        btnCancel.isActive = enabled;
    }


    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();

        LogEvents("Close");
    }

    void LogEvents(string eventName, string boosterName = null) {
        // A null booster name formats as empty, so LogEvents("Open") logs
        // Purchase:BossBooster:InGame:Open: with a trailing colon.
        AnalyticsManager.LogEvent(string.Format("Purchase:BossBooster:InGame:{0}:{1}", eventName, boosterName));
    }

    /// <summary>
    /// The store events are static, so handlers are attached only while enabled, and disabled or
    /// destroyed instances get no store results.
    /// </summary>
    private void OnEnable() {
        StoreContent.OnPurchaseCompleted    += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed       += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled     += OnCoinPurchaseCanceled;
    }

    private void OnDisable() {
        UnregisterEvents();
    }

    /// <summary>
    /// Removing the handlers again after OnDisable is harmless, since removing a delegate that is
    /// not subscribed has no effect.
    /// </summary>
    private void OnDestroy() {
        UnregisterEvents();
    }

    void UnregisterEvents() {
        StoreContent.OnPurchaseCompleted    -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed       -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled     -= OnCoinPurchaseCanceled;
    }
}
