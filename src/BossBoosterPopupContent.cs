/*
 * Shows a boss level's avatar and description before the level starts and lets the player pick one
 * of three boss boosters, indices 0 to 2 of DataManager.bossBoosters. A successful pick loads the
 * game with that booster index. Soft-coin purchases must leave room for pre-level boosters already
 * chosen, and a shortfall opens a coin-buy popup while this one stays open. On level 39, until the
 * user-data key SlashPowerTutorial is set, the third booster is made free, the other choices and
 * the close button are hidden, and a tutorial overlay points at it.
 */
using UnityEngine;

public class BossBoosterPopupContent : PopupContent {
    // Cached
    DataManager dataManager;
    GameAPI     gameAPI;
    AssetManager    assetManager;

    /// <summary>
    /// Popup to chain back to when this one is closed, set by Init.
    /// </summary>
    Popup levelStartPopup;
    string levelSetName;
    int level;

    // Linked Objects
    [Header("Boss")]
    public SpriteRenderer avatar;
    public TMPro.TextMeshPro titleLabel;
    public TMPro.TextMeshPro descLabel;
    public TMPro.TextMeshPro descLabel2;
    public TMPro.TextMeshPro cnDesclabel;

    [Header("Booster 1")]
    public TMPro.TextMeshPro boosterLabel1_1;
    public TMPro.TextMeshPro boosterLabel1_2;
    public PurchaseButton boosterButton1;
    
    [Header("Booster 2")]
    public TMPro.TextMeshPro boosterLabel2_1;
    public TMPro.TextMeshPro boosterLabel2_2;
    public PurchaseButton boosterButton2;

	[Header("Booster 3")]
	public TMPro.TextMeshPro boosterLabel3_1;
	public TMPro.TextMeshPro boosterLabel3_2;
	public PurchaseButton boosterButton3;

    [Header("LinkObj")]
    public SpriteRenderer bg;
    private void Awake() {
        dataManager = DataManager.Instance;
        gameAPI     = GameAPI.Instance;
        // Found by a scene search, so Init's sprite lookup needs an AssetManager present in the
        // scene.
        assetManager = FindObjectOfType(typeof(AssetManager)) as AssetManager;
    }

    public void Init(string aLevelSetName, int aLevel, Popup aLevelStartPopup) {
        levelSetName            = aLevelSetName;
        level                   = aLevel;
        levelStartPopup         = aLevelStartPopup;
        
        // Get Level Data
        LevelData levelData     = dataManager.GetLevelData(aLevelSetName, aLevel);
        var boosters            = dataManager.bossBoosters;
        BossType bossType       = levelData.boss.type;
        
        // Update UI
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("BOSS/TITLE"));
		// The sprite name is built from the boss type's enum name, so avatar asset names must
		// match the enum values.
		avatar.sprite           = assetManager.GetSprite("Boss Avatar - " + bossType);
		titleLabel.text         = Boss.GetLocalizedName(bossType);
		descLabel.text          = Boss.GetLocalizedInfo(bossType);
        descLabel2.text         = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NEED_EXTRA");
		cnDesclabel.text         = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/TITLE");
		boosterLabel1_1.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_1");
		boosterLabel1_2.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_2");
        boosterLabel2_1.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_3");
        boosterLabel2_2.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_4");
		boosterLabel3_1.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_5");
		boosterLabel3_2.text    = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_6");
		boosterButton1.SetPrice( boosters[0].cost,boosters[0].coinType );
		boosterButton2.SetPrice( boosters[1].cost,boosters[1].coinType );
		boosterButton3.SetPrice( boosters[2].cost,boosters[2].coinType );
        LogUIEvents("Open");
		UnityEngine.Debug.Log( "OnButtonStatusChanged");
        if( IsTutorial() )
        {
            // The tutorial setup runs one second after Init through Invoke, which finds the method
            // by its name string.
            Invoke("SlashPowerTutorial", (1));
        }
    }
    /// <summary>
    /// True only on level 39 while the SlashPowerTutorial user-data value is null or empty. The
    /// free tutorial pick writes that value, so this turns false afterwards.
    /// </summary>
    bool IsTutorial()
    {
        if( (string.IsNullOrEmpty(dataManager.userData.GetString("SlashPowerTutorial"))) && level == 39)
            return true;
        else
            return false;
    }
    void SlashPowerTutorial()
    {
       
        // This only shows the button as free and re-centres its label. The zero cost actually
        // charged comes from IsTutorial in On_ButtonUp.
        boosterButton3.SetPrice(0,CoinType.Soft);
        boosterButton3.priceLabel.transform.localPosition = Vector3.zero;
        boosterButton3.SetUseFreeText(true);
        boosterButton1.SetActive(false);
        boosterButton2.SetActive(false);
        popup.buttonClose.SetActive(false);
        TutorialBossSlashPower tutorial = Instantiate(assetManager.GetGameObject(
            "Tutorial Slash Power")).GetComponent<TutorialBossSlashPower>();
        // The overlay gets the third button's and the background's world positions plus the main
        // camera.
        tutorial.Init(boosterButton3.transform.position,bg.transform.position,Camera.main);
        
    }
    private void On_ButtonUp(PurchaseButton button)
    {
        string btnName = button.buttonName;

        if (btnName.Contains("BoosterPurchase")) {
            bool success = false;

            // The index comes from the last character of the button name, so BoosterPurchase0
            // gives 0. The same index picks the booster data, the analytics event and the level
            // load.
            int boosterLevel = int.Parse(btnName[btnName.Length-1].ToString());

            BossBoosterData booster = dataManager.bossBoosters[boosterLevel];
            int cost        = booster.cost;
            CoinType type   = booster.coinType;
            string boosterKey = booster.key;
            if(IsTutorial() )
            {
                // During the tutorial any booster button costs nothing.
                cost = 0;
            }
            if (cost > 0) {
                if (type == CoinType.Soft) {
                    // The check adds the cost of pre-level boosters already chosen. With 500 coins
                    // and 300 committed, a 250 booster fails even though the balance alone would
                    // cover it. Only the booster's own cost is then deducted.
                    if (cost + dataManager.PreBoosterAllCost() <= dataManager.softCoin) {
                        gameAPI.BoughtBossHelpWithSoftCoins(boosterKey, cost);
                        dataManager.softCoin -= cost;
                        LogPurchaseEvents("PurchaseComplete", boosterKey);

                        AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.SoftCoin, cost,
                                                      AnalyticsManager.ResourceItemType.BossBooster, boosterKey);

                        success = true;
                    } else {
                        // On a shortfall a coin-buy popup opens on top and no level loads.
                        Popup popup = PopupManager.CreateCNSoftCoinBuyPopup();
                        popup.Show(true, true);
                        LogPurchaseEvents("CoinPopupOpen", boosterKey);
                    }
                    
                } else if (type == CoinType.Hard) {
                    // Hard-coin boosters are refused: only a warning is logged and nothing loads.
                    Debug.LogWarning("User trying purchase Boss Bosster by Hard Coin!");
                }


            } else {
                success = true;
                
                if(IsTutorial() )
                {
                    // Marks the tutorial done, so later boss popups on level 39 show normal
                    // prices.
                    dataManager.userData.SetString("SlashPowerTutorial","show",false);
                }
                LogPurchaseEvents("Free", boosterKey);
            }

            if (success) {

                // Index 0 sends no custom event, while indices 1 and 2 each send their own.
                switch (boosterLevel) {
                    case 0: 
                        break;
                    case 1: 
                        Yodo1SDK.CustomEvent("Choose_BossKatana1", null);	
                        break;
                    case 2: 
                        Yodo1SDK.CustomEvent("Choose_BossKatana2", null);
                        break;
                }
                DPEventUseBossterPurchaseSetting( boosterLevel );

                // The game loads only after payment or a free pick, with the booster index passed
                // alongside the level.
                LoadLevel(boosterLevel);
            }
        }
    }

    /// <summary>
    /// Shows the spendable balance on the dashboard, so 500 coins with 300 committed to pre-level
    /// boosters displays 200.
    /// </summary>
    private void ReFreshPopup() {
        Dashboard.Instance.softCoinCell.SetContent((dataManager.softCoin - dataManager.PreBoosterAllCost()).ToString());
    }

    /// <summary>
    /// A different popup passed in is told to lead back to this one, and this popup itself is
    /// ignored.
    /// </summary>
    private void OnDragContent(Popup argPopup) {
        if (argPopup != popup) {
            argPopup.SetNextPopup(popup);
        }
    }

    private void LoadLevel(int boosterLevel) {
        SceneController.LoadGame(level, boosterLevel);
    }
    /// <summary>
    /// Whatever the store outcome, its result popup leads back here. No purchase is retried, so the
    /// player must press the booster again.
    /// </summary>
    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        infoPopup.SetNextPopup(popup, false);
    }
    
    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        infoPopup.SetNextPopup(popup, false);
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup) {
        coinPopup.SetNextPopup(popup, false);
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        boosterButton1.isActive = enabled;
        boosterButton2.isActive = enabled;
        boosterButton3.isActive = enabled;
        // In the tutorial, the other two boosters and the close button are hidden again on every
        // status change, leaving only the free booster usable.
        if( IsTutorial() )
        {
            boosterButton1.SetActive( false );
            boosterButton2.SetActive( false );
            popup.buttonClose.SetActive(false);
        }
		
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        // Closing chains back to the level start popup given to Init.
        popup.SetNextPopup(levelStartPopup);

        LogUIEvents("Close");
    }

    void LogUIEvents(string eventName) {
        // The level is zero-padded to four digits, so level 39 logs as Level0039.
        AnalyticsManager.LogEvent(string.Format("UI:BossBooster:{0}:Level{1:d4}:{2}", dataManager.currentLevelMode, level, eventName));
    }

    void LogPurchaseEvents(string eventName, string boosterName = null) {
        AnalyticsManager.LogEvent(string.Format("Purchase:BossBooster:{0}:Level{1:d4}:{2}:{3}", dataManager.currentLevelMode, level, eventName, boosterName));
    }

    private void OnEnable() {
        StoreContent.OnPurchaseCompleted    += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed       += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled     += OnCoinPurchaseCanceled;
    }

    private void OnDisable() {
        UnregisterEvents();
    }

    private void OnDestroy() {
        UnregisterEvents();
    }

    void UnregisterEvents() {
        StoreContent.OnPurchaseCompleted    -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed       -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled     -= OnCoinPurchaseCanceled;
    }

    /// <summary>
    /// Records the chosen booster index in the shared playGameVO flags. Indices outside 0 to 2 set
    /// nothing.
    /// </summary>
    void DPEventUseBossterPurchaseSetting (int boosterLevel)
    {
        switch (boosterLevel)
        {
            case 0:
                DPlusData.Instance.playGameVO.boss_atk_1 = true;
                break;
            case 1:
                DPlusData.Instance.playGameVO.boss_atk_2 = true;
                break;
            case 2:
                DPlusData.Instance.playGameVO.boss_atk_3 = true;
                break;
        }
    }
}
