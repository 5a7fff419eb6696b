/*
 * Manages the in-game booster buttons. Awake reads booster tuning values from the item settings
 * XML, GetBoosters decides which boosters a level shows and whether one is newly unlocked, and
 * button presses go through per-type handlers on the power-up controller. A successful use lowers
 * the stored item count, reports to the server, level stats and analytics, and raises a
 * booster-used event. Button enabled states are recomputed from game events that are subscribed in
 * OnEnable and removed in UnregisterEvents. Thunderbolt takes two steps: the press only starts a
 * selection and opens a confirm popup, and the item is charged when OK is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BoosterController : MonoBehaviour
{
    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    /// <summary>
    /// Shared by all instances. It is set from the obstacleFireBreakTime node of the DragonBreath
    /// item's extra XML, and stays at the float default of 0 when that item or node is missing.
    /// </summary>
    public static float dragonBreathObstacleFireBreakTime;
    /// <summary>
    /// The default of 3 stays unless the ExtraSlash item XML has an extraSlashCount node. Because
    /// the field is static, a value loaded by one instance remains for any later instance.
    /// </summary>
    public static int extraSlashCount = 3;
    /// <summary>
    /// Defaults to 0.05 and is replaced from the extraBambooPercent node of the ExtraBamboo item
    /// XML. The value is parsed with the invariant culture, so text like 0.1 reads the same under
    /// any device locale.
    /// </summary>
    public static float extraBambooPercent = 0.05f;

    private DataManager dataManager;
    private LevelStats levelStats;
    private GameAPI gameAPI;

    /// <summary>
    /// Set when the tracked booster's item changes. OnBuyItem clears it right after, and
    /// OnPopupLayerInvisible and OnReset also reset it.
    /// </summary>
    private bool willBoosterPurchaseOk = false;
    /// <summary>
    /// Booster the player tried to use with none left. BoosterButtonPressed stores it only when the
    /// button was enabled. OnInGameItemChanged compares it against the keys of changed items.
    /// </summary>
    private BoosterType willBoosterPurchase = BoosterType.None;

    /// <summary>
    /// These scene references are public and never assigned in this class, so they must be set
    /// before any event handler or button press runs.
    /// </summary>
    public GameController gameController;
    public PowerUpController powerUpController;
    public GameBoard gameBoard;

    // Cloud
    private bool isCloudOnScreen = false;
    private bool isWindTutorialCompleted = false;

    // Bomb
    private bool isSmokeBombTutorialCompleted = false;
    /// <summary>
    /// Counts successful bomb uses in the current level. It is compared with the settings cap and
    /// zeroed in OnReset.
    /// </summary>
    private int bombUseCountInLevel = 0;
    /// <summary>
    /// Copied from basic settings in Awake. Both checks require the cap to be positive, so a value
    /// of 0 or less means no cap.
    /// </summary>
    private int settingsMaxBombUseCountInLevel;
    /// <summary>
    /// Bomb stays disabled while the game controller's explodable star count is below this minimum.
    /// </summary>
    private int settingsBombNeededMinStarCount;

    // Dragon Breath
    private int burningFireObstacleCount = 0;

    // Shield
    private int settingsMaxShieldUseCountSameTime;
    
    private InGameItemCost inGameItemCost;
    private BoosterType boosterType;

    /// <summary>
    /// Dereferences the DataManager singleton and its basic settings immediately, so both must
    /// exist before this component wakes. InitBoosterSettings then overwrites the static tuning
    /// values.
    /// </summary>
    void Awake() 
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;

        settingsMaxBombUseCountInLevel = dataManager.basicSettings.bombBoosterMaxUseCountInLevel;
        settingsBombNeededMinStarCount = dataManager.basicSettings.bombBoosterNeededMinStarCount;
        settingsMaxShieldUseCountSameTime = dataManager.basicSettings.shieldBoosterMaxUseCountSameTime;
        isSmokeBombTutorialCompleted = dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_SMOKE_BOMB);

        InitBoosterSettings();
    }

    void Start() 
    {
        // Copied once. If the game controller later replaces its level stats, this field keeps the
        // old reference. While it is null, BoosterUsed logs a warning instead of recording stats.
        levelStats = gameController.levelStats;
    }

    /// <summary>
    /// Each of the three blocks looks up one booster item, scans only the direct children of its
    /// extra-data XML, and parses the matching node; if several children share the name, the last
    /// one wins. A missing item leaves the static default in place. A present item with null extra
    /// XML or unparsable text throws.
    /// </summary>
    void InitBoosterSettings()
    {
        InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.DragonBreath));
        if (inGameItem != null)
        {
            XmlNode xMLNode = inGameItem.settings.extraDataXML;
            foreach (XmlNode node in xMLNode.ChildNodes)
            {
                if (node.Name == "obstacleFireBreakTime")
                {
                    dragonBreathObstacleFireBreakTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash));
        if (inGameItem != null)
        {
            XmlNode xMLNode = inGameItem.settings.extraDataXML;
            foreach (XmlNode node in xMLNode.ChildNodes)
            {
                if (node.Name == "extraSlashCount")
                {
                    // Parsed without a culture argument; plain digit strings parse the same under
                    // any culture.
                    extraSlashCount = int.Parse(node.InnerText);
                }
            }
        }

        inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraBamboo));
        if (inGameItem != null)
        {
            XmlNode xMLNode = inGameItem.settings.extraDataXML;
            foreach (XmlNode node in xMLNode.ChildNodes)
            {
                if (node.Name == "extraBambooPercent")
                {
                    extraBambooPercent = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Builds the booster list for a level in display order. Unlocked boosters are always added.
    /// Among the locked ones, only the first whose unlock level is at or below this level is added
    /// and reported as nowUnlocked, so at most one unlocks per call. Example: Bomb unlocks at 5 and
    /// Shield at 8, both are locked, and the level is 10. Only whichever comes first in display
    /// order is added now; the other waits for a later call.
    /// </summary>
    public void GetBoosters(string levelSetName, int level, out List<BoosterType> boosters, out BoosterType nowUnlocked, bool unlock = true)
    {
        LevelData data = dataManager.GetLevelData(levelSetName, level);

        boosters = new List<BoosterType>();
        nowUnlocked = BoosterType.None;

        foreach (BoosterType key in GameBoard.boosterDisplayOrder)
        {
            if (dataManager.IsBoosterUnlocked(key))
            {
                boosters.Add(key);
            }
            else if (nowUnlocked == BoosterType.None && dataManager.GetBoosterUnlockLevel(key) <= level)
            {
                boosters.Add(key);
                nowUnlocked = key;
            }
        }

        // special booster check
        BoosterType specialBooster = GetSpecialBooster(data);
        if (specialBooster != BoosterType.None && dataManager.IsBoosterUnlocked(specialBooster))
        {
            boosters.Add(specialBooster);
        }
        else if (nowUnlocked == BoosterType.None && dataManager.GetBoosterUnlockLevel(specialBooster) <= level)
        {
            boosters.Add(specialBooster);
            nowUnlocked = specialBooster;
        }

        // With unlock false, the list and nowUnlocked are still filled but nothing is saved, so a
        // later call reports the same booster again.
        if (nowUnlocked != BoosterType.None && unlock)
        {
            dataManager.BoosterUnlocked(nowUnlocked);
        }
    }

    /// <summary>
    /// Returns Dragon Breath when the level has clouds, a Smoke or General boss, or any fire
    /// obstacle; otherwise returns None. levelData and its settings must be non-null.
    /// </summary>
    public BoosterType GetSpecialBooster(LevelData levelData)
    {
        if (levelData.settings.cloudEnabled || (levelData.boss != null && (levelData.boss.type == BossType.Smoke || levelData.boss.type == BossType.General)
            || LevelData.HasFireObstacle(levelData)))
        {
            return BoosterType.DragonBreath;
        }
        else
        {
            return BoosterType.None;
        }
    }

    /// <summary>
    /// Dispatches to the per-type handler. Types not in the switch, such as ExtraSlash or
    /// ExtraBamboo, leave canUseItem false, so nothing is charged or raised. On success outside
    /// tutorial mode the item is charged through BoosterUsed. In tutorial mode nothing is charged
    /// and only a first-use analytics event is sent.
    /// </summary>
    private bool UseBooster(BoosterType type, bool isTutorialMode = false)
    {
        bool canUseItem = false;
     
        switch (type)
        {
            case BoosterType.Shield:
                canUseItem = ShieldBoosterButtonPressed();
                break;
            case BoosterType.Bomb:
                canUseItem = BombBoosterButtonPressed();
                break;
            case BoosterType.Thunderbolt:
                canUseItem = ThunderboltBoosterButtonPressed(isTutorialMode);
                break;
            case BoosterType.PowerSlash:
                canUseItem = PowerSlashBoosterButtonPressed();
                break;
            case BoosterType.DragonBreath:
                canUseItem = DragonBreathBoosterButtonPressed();
                break;
        }

        if (canUseItem)
        {
            if (!isTutorialMode)
            {
                BoosterUsed(type);
            }
            else
            {
                switch (type)
                {
                    case BoosterType.Shield:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseShield");
                        break;
                    case BoosterType.Bomb:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseBomb");
                        break;
                    case BoosterType.Thunderbolt:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseThunderbolt");
                        break;
                    case BoosterType.PowerSlash:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUsePowerSlash");
                        break;
                    case BoosterType.DragonBreath:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseDragonrbeath");
                        break;
                    default:
                        break;
                }
            }

            // Raised for successful uses in both modes, after any charge.
            EventManager.BoosterUsed(type);
        }

        // The Thunderbolt handler always returns false, so that type is named here to let the
        // tutorial advance after its press.
        if (isTutorialMode && (canUseItem || type == BoosterType.Thunderbolt))
        {
            gameController.tutorialManager.CurrentActionCompleted();
        }

        return canUseItem;
    }

    private bool ShieldBoosterButtonPressed()
    {
        return powerUpController.AddShieldPowerUp();
    }

    /// <summary>
    /// Only successful uses count toward the per-level cap checked in UpdateBombButton and
    /// IsBoosterUseEnable.
    /// </summary>
    private bool BombBoosterButtonPressed()
    {
        bool canUseItem = powerUpController.UseBombPowerUp(false);
        if (canUseItem)
        {
            bombUseCountInLevel++;
        }

        return canUseItem;
    }

    /// <summary>
    /// Always returns false, so UseBooster never charges here. Outside tutorial mode a successful
    /// start opens the confirm popup, and OnConfirmPopupOkButtonPressed does the charging. The
    /// first-use tutorial event is sent here because the one in UseBooster never fires for this
    /// type.
    /// </summary>
    private bool ThunderboltBoosterButtonPressed(bool isTutorialMode = false)
    {
        if (isTutorialMode)
        {
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseThunderbolt");
        }

        bool canUseItem = powerUpController.UseThunderboltPowerUp();
        if (canUseItem && !isTutorialMode)
        {
            ShowThunderboltConfirmPopup();
        }

        return false; // Thunderbolt item usage will be confirmed in the confirm popup
    }

    /// <summary>
    /// Undoes the pending selection and closes the popup. Closing also removes the three handlers
    /// that ShowThunderboltConfirmPopup added.
    /// </summary>
    private void CancelThunderbolt()
    {
        powerUpController.CancelThunderboltPowerUp();
        CloseThunderboltConfirmPopup();
    }

    private bool PowerSlashBoosterButtonPressed()
    {
        return powerUpController.UsePowerSlashPowerUp(-1);
    }

    /// <summary>
    /// Turns the button off right after a successful use. Fire, boss smoke or reset handling turns
    /// it back on.
    /// </summary>
    private bool DragonBreathBoosterButtonPressed()
    {
        bool canUseItem = powerUpController.UseDragonBreathPowerUp();
        if (canUseItem)
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, false);
        }
        return canUseItem;
    }

    /// <summary>
    /// Overload for an in-game use with no counter position.
    /// </summary>
    private bool UseExtraSlashBooster()
    {
        return UseExtraSlashBooster(false, Vector3.zero);
    }

    public bool UseExtraSlashPreBooster(Vector3 slashCounterPosition)
    {
        return UseExtraSlashBooster(true, slashCounterPosition);
    }

    /// <summary>
    /// Charges through BoosterUsed only on success. Unlike UseBooster, it raises no booster-used
    /// event and has no tutorial branch.
    /// </summary>
    private bool UseExtraSlashBooster(bool isPreBooster, Vector3 slashCounterPosition)
    {
        bool canUseItem = powerUpController.UseExtraSlashPowerUp(isPreBooster, slashCounterPosition);

        if (canUseItem)
        {
            BoosterUsed(BoosterType.ExtraSlash);
        }

        return canUseItem;
    }

    /// <summary>
    /// This pre-booster does not call BoosterUsed, so it changes no item count or stats in this
    /// class.
    /// </summary>
    public void UseShieldPreBooster()
    {
        powerUpController.UsePreShieldPowerUp();
    }

    /// <summary>
    /// Uses the same power-up entry as the in-game Thunderbolt press, but opens no confirm popup
    /// and charges nothing.
    /// </summary>
    public void UseThunderPreBooster()
    {
        powerUpController.UseThunderboltPowerUp();
    }

    /// <summary>
    /// Charges the ExtraBamboo item only when the power-up controller accepts the use.
    /// </summary>
    public bool UseExtraBambooPreBooster(Vector3 ribbonPosition)
    {
        bool canUseItem = powerUpController.UseExtraBambooPowerUp(ribbonPosition);
        if (canUseItem)
        {
            BoosterUsed(BoosterType.ExtraBamboo);
        }

        return canUseItem;
    }

    /// <summary>
    /// The handlers are subscribed for as long as the popup is open: slicing a shape, completing
    /// the level or game over all cancel the selection. Each show must be paired with
    /// CloseThunderboltConfirmPopup. Showing twice without closing subscribes each handler twice,
    /// and one close removes only one of each.
    /// </summary>
    private void ShowThunderboltConfirmPopup(bool isTutorialMode = false)
    {
        gameBoard.ShowConfirmPopup(BoosterType.Thunderbolt, isTutorialMode);
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnLevelComplete += CancelThunderbolt;
        EventManager.OnGameOver += CancelThunderbolt;
    }

    private void CloseThunderboltConfirmPopup()
    {
        gameBoard.CloseConfirmPopup();
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnLevelComplete -= CancelThunderbolt;
        EventManager.OnGameOver -= CancelThunderbolt;
    }

    private void ShowPurchasePopup(BoosterType type)
    {
        bool showGoMarket = true;
        Popup popup = PopupManager.CreateBoosterBuyPopup(type, false, false, showGoMarket);
        popup.Show();
    }

    /// <summary>
    /// Adapter matching the server callback signature; the result is ignored.
    /// </summary>
    private void OnPurchaseSucceed(GameAPI.HTResult result, BoosterType type)
    {
        OnPurchaseSucceed(type);
    }

    /// <summary>
    /// After a purchase, the booster is used immediately in non-tutorial mode, and so charged at
    /// once, but only if IsBoosterUseEnable still allows it.
    /// </summary>
    private void OnPurchaseSucceed(BoosterType type, bool isPreBooster = false)
    {
        if (IsBoosterUseEnable(type))
        {
            UseBooster(type);
        }
    }

    /// <summary>
    /// Shows a generic error popup; nothing from the result is displayed.
    /// </summary>
    private void OnPurchaseFailed(GameAPI.HTResult result, BoosterType type)
    {
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    private void OnPurchaseFailed()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    /// <summary>
    /// Central charge path. It lowers the stored count by amount, clamped at 0 (count 2 with amount
    /// 1 gives 1; count 0 stays 0 rather than -1), then saves it, reports the full amount to the
    /// server, and records level stats and analytics. An amount of 0 returns before any of this.
    /// The item for the type must exist.
    /// </summary>
    private void BoosterUsed(BoosterType type, int amount = 1)
    {
        if (amount == 0) return;

        Yodo1SDK.EventUseItem(type.ToString(),1,0);
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        int count = item.count;
        count -= amount;
        if (count < 0) count = 0;
        dataManager.ChangeInGameItemCount(item, count);
        gameAPI.BoosterUsed(type.ToString(), amount);
        if (levelStats != null)
        {
            levelStats.BoosterUsed(type);
        }
        else
        {
            Debug.LogWarning("null");
        }
        dataManager.BoosterUsed(type);

        // Only the five button boosters send a custom event; ExtraSlash and ExtraBamboo send none.
        switch (type)
        {
            case BoosterType.Shield:
                Yodo1SDK.CustomEvent("Use_Shield");
                break;
            case BoosterType.Bomb:
                Yodo1SDK.CustomEvent("Use_Bomb");
                break;
            case BoosterType.Thunderbolt:
                Yodo1SDK.CustomEvent("Use_Thunderbolt");
                break;
            case BoosterType.PowerSlash:
                Yodo1SDK.CustomEvent("Use_PowerSlash");
                break;
            case BoosterType.DragonBreath:
                Yodo1SDK.CustomEvent("Use_Dragonrbeath");
                break;
        }

        DPEventUseQuiktItemSetting(type);
    }

    /// <summary>
    /// Disabled when the per-level cap is positive and reached, or when there are fewer explodable
    /// stars than the minimum. Example: with a cap of 2, two uses disable it whatever the star
    /// count. With a cap of 0, only the star check applies. Must stay in step with the Bomb case of
    /// IsBoosterUseEnable.
    /// </summary>
    private void UpdateBombButton()
    {
        bool isBoosterEnable = true;

        if (settingsMaxBombUseCountInLevel > 0 && bombUseCountInLevel >= settingsMaxBombUseCountInLevel)
        {
            isBoosterEnable = false;
        }
        else if (gameController.explodableStarCount < settingsBombNeededMinStarCount)
        {
            isBoosterEnable = false;
        }
        
        gameBoard.SetBoosterButtonEnabled(BoosterType.Bomb, isBoosterEnable);
    }

    /// <summary>
    /// Enabled only while the game controller's iron object count is positive.
    /// </summary>
    private void UpdateThunderboltButton()
    {
        if (gameController.ironObjectCount > 0)
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, true);
        }
        else
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, false);
        }
    }

    /// <summary>
    /// Same iron-object rule as Thunderbolt, and also disabled while Power Slash is already the
    /// active booster.
    /// </summary>
    private void UpdatePowerSlashButton()
    {
        if (gameController.ironObjectCount > 0 && powerUpController.activeBooster != BoosterType.PowerSlash)
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, true);
        }
        else
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
        }
    }

    /// <summary>
    /// The cap is compared with the controller's current shieldCount, not with a use count. With a
    /// cap of 3 and shieldCount 3 the button disables, and it re-enables when OnShieldCountChanged
    /// reports fewer.
    /// </summary>
    private void UpdateShieldButton()
    {
        bool isBoosterEnable = true;

        if (settingsMaxShieldUseCountSameTime > 0 && powerUpController.shieldCount >= settingsMaxShieldUseCountSameTime)
        {
            isBoosterEnable = false;
        }

        gameBoard.SetBoosterButtonEnabled(BoosterType.Shield, isBoosterEnable);
    }

    /// <summary>
    /// Acts only when the extra booster slot holds Dragon Breath. Fire obstacles in the level data
    /// enable it outright. Otherwise a cloud level enables it only while isCloudOnScreen is true,
    /// and any other level disables it.
    /// </summary>
    private void UpdateDragonBreathButton()
    {
        BoosterButton boosterButton = gameBoard.extraBoosterButton;

        if (boosterButton.boosterType == BoosterType.DragonBreath)
        {
            LevelData levelData = gameController.levelData;
            if (LevelData.HasFireObstacle(levelData))
            {
                boosterButton.SetBoosterEnabled(true);
            }
            else if (levelData.settings.cloudEnabled)
            {
                boosterButton.SetBoosterEnabled(isCloudOnScreen);
            }
            else
            {
                boosterButton.SetBoosterEnabled(false);
            }
        }
    }

    /// <summary>
    /// Called on game ready and on reset, so every button reflects the new level state.
    /// </summary>
    private void UpdateButtonsStatus()
    {
        UpdateBombButton();
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
        UpdateShieldButton();
        UpdateDragonBreathButton();
    }

    /// <summary>
    /// Applies the same rules as the button updates but returns a value instead of changing the UI;
    /// the purchase path uses it. Types other than the five button boosters return false, so
    /// ExtraSlash and ExtraBamboo are never used automatically after a purchase.
    /// </summary>
    public bool IsBoosterUseEnable(BoosterType type)
    {
        bool isEnabled = true;
        switch (type)
        {
            case BoosterType.Shield:
                if (settingsMaxShieldUseCountSameTime > 0 && powerUpController.shieldCount >= settingsMaxShieldUseCountSameTime)
                {
                    isEnabled = false;
                }
                break;
            case BoosterType.Bomb:
                if (settingsMaxBombUseCountInLevel > 0 && bombUseCountInLevel >= settingsMaxBombUseCountInLevel)
                {
                    isEnabled = false;
                }
                else if (gameController.explodableStarCount < settingsBombNeededMinStarCount)
                {
                    isEnabled = false;
                }
                break;
            case BoosterType.Thunderbolt:
                isEnabled = (gameController.ironObjectCount > 0) ? true : false;
                break;
            case BoosterType.PowerSlash:
                isEnabled = (gameController.ironObjectCount > 0 && powerUpController.activeBooster != BoosterType.PowerSlash) ? true : false;
                break;
            case BoosterType.DragonBreath:
                isEnabled = (LevelData.HasFireObstacle(gameController.levelData) || isCloudOnScreen) ? true : false;
                break;
            default:
                return false;
        }

        return isEnabled;
    }

    private void SetDragonBreathEnabled(bool enabled)
    {
        gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, enabled);
    }

    #region Event Handlers and Button Events

    /// <summary>
    /// Outside tutorial mode, with no items left, the buy popup opens instead of a use. The booster
    /// is remembered for the purchase only if its button is enabled. Otherwise the booster is used
    /// only when the button is enabled, so a disabled button with items does nothing. The item for
    /// the type must exist.
    /// </summary>
    public void BoosterButtonPressed(BoosterButton button, bool isTutorialMode = false)
    {
        BoosterType type = button.boosterType;
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

        int count = item.count;
        if (count <= 0 && !isTutorialMode)
        {
            ShowPurchasePopup(type);
            willBoosterPurchase = button.isBoosterEnabled ? type : BoosterType.None;
        }
        else if (button.isBoosterEnabled)
        {
            UseBooster(type, isTutorialMode);
        }
    }

    /// <summary>
    /// Charges the original price unless isDiscount selects the settings cost. Example:
    /// costOriginal 50, cost 40, discount on and 45 hard coins, so 45 &lt; 40 fails and the buy
    /// goes ahead at 40. Too few coins opens the hard-coin shop tab. The buy analytics count rises
    /// when the request is sent, before any result.
    /// </summary>
    private void BuyQuickItem(BoosterType type, bool isDiscount = false)
    {
        QuickItem quickItem = dataManager.GetQuickItem(type);
        int cost = quickItem.settings.costOriginal;
        if (isDiscount)
        {
            cost = quickItem.settings.cost;
        }
        if (dataManager.hardCoin < cost)
        {
            Popup popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);
            popup.Show();
        }
        else
        {
            gameAPI.BuyBoosterWithHardCoins(type, quickItem.settings.amount, cost, OnPurchaseSucceed, OnPurchaseFailed);
            DPEventBuyQuiktItemSetting(type);
        }
    }

    /// <summary>
    /// Only Thunderbolt has a confirm flow. The selection is confirmed first, the item is charged
    /// outside tutorial mode, and then the popup closes and drops its handlers.
    /// </summary>
    public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode)
    {
        if (boosterType == BoosterType.Thunderbolt)
        {
            powerUpController.ConfirmThunderboltPowerUpSelection();

            if (!isTutorialMode)
            {
                BoosterUsed(BoosterType.Thunderbolt);
            }

            CloseThunderboltConfirmPopup();
        }
    }

    public void OnConfirmPopupCancelButtonPressed(BoosterType type)
    {
        CancelConfirmPopup(type);
    }

    /// <summary>
    /// Shared by the cancel button and outside callers; types other than Thunderbolt do nothing.
    /// </summary>
    public void CancelConfirmPopup(BoosterType type)
    {
        if (type == BoosterType.Thunderbolt)
        {
            CancelThunderbolt();
        }
    }

    private void OnGameReady()
    {
        UpdateButtonsStatus();
    }

    private void OnExplodableStarCountChanged()
    {
        UpdateBombButton();
    }

    private void OnIronObjectCountChanged()
    {
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
    }

    /// <summary>
    /// With no tutorial manager, or none active, Dragon Breath is enabled at once. If the Dragon
    /// Breath tutorial is current, enabling waits for OnTutorialStart. Any other active tutorial
    /// leaves the button as it is.
    /// </summary>
    private void OnBossSmokeStart()
    {
        TutorialManager tutorialManager = (TutorialManager)FindObjectOfType(typeof(TutorialManager));
        if (tutorialManager != null)
        {
            if (tutorialManager.hasActiveTutorial)
            {
                if (tutorialManager.currentTutorialName == Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER)
                {
                    EventManager.OnTutorialStart += OnTutorialStart;
                }
            }
            else
            {
                SetDragonBreathEnabled(true);
            }
        }
        else
        {
            SetDragonBreathEnabled(true);
        }
    }

    /// <summary>
    /// Enables Dragon Breath at once; OnTutorialStart calls it.
    /// </summary>
    private void DelaySetDragonBreathEnabled()
    {
        SetDragonBreathEnabled(true);
    }

    private void OnBossSmokeEnd()
    {
        SetDragonBreathEnabled(false);
    }

    /// <summary>
    /// Enables Dragon Breath on the change from zero burning obstacles to one; later ignitions only
    /// raise the count. Going out lowers the count but never disables the button here. Example: 0→1
    /// enables, while 1→2, 2→1 and 1→0 leave the button as it is.
    /// </summary>
    private void OnObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus)
    {
        if (fireStatus && burningFireObstacleCount == 0)
        {
            SetDragonBreathEnabled(true);
        }

        burningFireObstacleCount += fireStatus ? 1 : -1;
    }

    /// <summary>
    /// Keeps the Power Slash button off while its power-up runs; OnPowerSlashPowerUpDidFinished
    /// turns it back on.
    /// </summary>
    public void OnPowerSlashPowerUpStart()
    {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
    }

    public void OnPowerSlashPowerUpDidFinished()
    {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, true);
    }

    /// <summary>
    /// Subscribed only while the Thunderbolt popup is shown, so any slice during that time cancels
    /// the selection.
    /// </summary>
    private void OnShapeSliced(float slicePercentage)
    {
        CancelThunderbolt();
    }

    /// <summary>
    /// Matches by booster key, so any change event for that item completes the pending purchase
    /// through OnBuyItem.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item)
    {
        if (willBoosterPurchase != BoosterType.None && InGameItemKeys.GetBoosterKey(willBoosterPurchase) == item.settings.key)
        {
            willBoosterPurchaseOk = true;
            Debug.Log("---OnInGameItemChanged");
            OnBuyItem();
        }
    }

    private void OnShieldCountChanged(int count)
    {
        UpdateShieldButton();
    }

    /// <summary>
    /// Clears the pending purchase when the popup layer hides, but only if it was already marked
    /// ok.
    /// </summary>
    private void OnPopupLayerInvisible()
    {
        if (willBoosterPurchaseOk && willBoosterPurchase != BoosterType.None)
        {
            willBoosterPurchaseOk = false;
            willBoosterPurchase = BoosterType.None;
        }
    }

    /// <summary>
    /// Clears the pending purchase and unlocks the screen. The bought booster is not used here.
    /// </summary>
    private void OnBuyItem()
    {
        BoosterType type = willBoosterPurchase;
        willBoosterPurchase = BoosterType.None;
        if (willBoosterPurchaseOk && type != BoosterType.None)
        {
            willBoosterPurchaseOk = false;
        }
        GSEventManager.ScreenUnlock();
    }


    /// <summary>
    /// Records completion flags for the cloud and smoke bomb tutorials; other names are ignored.
    /// </summary>
    private void OnTutorialComplete(string tutorialName)
    {
        if (tutorialName == Tutorial.TUTORIAL_CLOUD)
        {
            isWindTutorialCompleted = true;
        }
        else if (tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB)
        {
            isSmokeBombTutorialCompleted = true;
        }
    }

    /// <summary>
    /// In tutorial mode this action, not the button press, opens the Thunderbolt popup, and it
    /// still subscribes the cancel handlers.
    /// </summary>
    private void OnTutorialActionReady(TutorialAction action)
    {
        if (action.name == "ThunderboltConfirm")
        {
            ShowThunderboltConfirmPopup(true);
        }
    }

    /// <summary>
    /// Runs on the late reset event. It zeroes the per-level counters, closes any confirm popup,
    /// refreshes every button and drops any pending purchase.
    /// </summary>
    private void OnReset()
    {
        bombUseCountInLevel = 0;
        burningFireObstacleCount = 0;

        gameBoard.CloseConfirmPopup();
        UpdateButtonsStatus();
        willBoosterPurchase = BoosterType.None;
        willBoosterPurchaseOk = false;
    }

    /// <summary>
    /// Added by OnBossSmokeStart and removed on the first tutorial start of any name. If a
    /// different tutorial starts first, the wait ends without enabling Dragon Breath.
    /// </summary>
    private void OnTutorialStart(string tutorialName)
    {
        if (tutorialName == Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER)
        {
            DelaySetDragonBreathEnabled();
        }

        EventManager.OnTutorialStart -= OnTutorialStart;
    }

    /// <summary>
    /// Paired with UnregisterEvents, which runs from both OnDisable and OnDestroy. Removing a
    /// handler that is not subscribed has no effect, so the second removal changes nothing.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnGameReady += OnGameReady;
        EventManager.OnGameLateReset += OnReset;
        EventManager.OnExplodableStarCountChanged += OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged += OnIronObjectCountChanged;
        EventManager.OnBossSmokeStart += OnBossSmokeStart;
        EventManager.OnBossSmokeEnd += OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged += OnObstacleFireStatusChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnShieldCountChanged += OnShieldCountChanged;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnTutorialComplete += OnTutorialComplete;
        EventManager.OnTutorialActionReady += OnTutorialActionReady;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }


    void UnregisterEvents()
    {
        EventManager.OnGameReady -= OnGameReady;
        EventManager.OnGameLateReset -= OnReset;
        EventManager.OnExplodableStarCountChanged -= OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged -= OnIronObjectCountChanged;
        EventManager.OnBossSmokeStart -= OnBossSmokeStart;
        EventManager.OnBossSmokeEnd -= OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged -= OnObstacleFireStatusChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnShieldCountChanged -= OnShieldCountChanged;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
        EventManager.OnTutorialActionReady -= OnTutorialActionReady;
    }

    #endregion
    //dp log event setting
    private void DisPost()
    {
        this.gameController = null;
        this.powerUpController = null;
        this.gameBoard = null;
        
    }
    /// <summary>
    /// Raises the session counter for the used booster and saves it as a tracking event. Types
    /// other than the five button boosters are not counted.
    /// </summary>
    private void DPEventUseQuiktItemSetting(BoosterType type)//使用道具
    {
        switch (type)
        {

            case BoosterType.Bomb:
                DPlusData.Instance.playGameVO.use_bomb++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.use_bomb, DPlusData.Instance.playGameVO.use_bomb);
                
                break;
            case BoosterType.PowerSlash:
                DPlusData.Instance.playGameVO.use_powerslash++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.use_powerslash, DPlusData.Instance.playGameVO.use_powerslash);
                break;
            case BoosterType.Shield:
                DPlusData.Instance.playGameVO.use_sheild++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.use_sheild, DPlusData.Instance.playGameVO.use_sheild);
                break;
            case BoosterType.Thunderbolt:
                DPlusData.Instance.playGameVO.use_thunderbolt++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.use_thunderbolt, DPlusData.Instance.playGameVO.use_thunderbolt);
                break;
            case BoosterType.DragonBreath:
                DPlusData.Instance.playGameVO.use_dragonbreath++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.use_dragonbreath, DPlusData.Instance.playGameVO.use_dragonbreath);

                break;

        }
    }
    /// <summary>
    /// Same counting as the use tracker, for buys. It is called when the buy request is sent, not
    /// when it succeeds.
    /// </summary>
    private void DPEventBuyQuiktItemSetting(BoosterType type)//购买道具
    {
        switch (type)
        {

            case BoosterType.Bomb:
                DPlusData.Instance.playGameVO.buy_bomb++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.buy_bomb, DPlusData.Instance.playGameVO.buy_bomb);

                break;
            case BoosterType.PowerSlash:
                DPlusData.Instance.playGameVO.buy_powerslash++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.buy_powerslash, DPlusData.Instance.playGameVO.buy_powerslash);
                break;
            case BoosterType.Shield:
                DPlusData.Instance.playGameVO.buy_sheild++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.buy_sheild, DPlusData.Instance.playGameVO.buy_sheild);
                break;
            case BoosterType.Thunderbolt:
                DPlusData.Instance.playGameVO.buy_thunderbolt++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.buy_thunderbolt, DPlusData.Instance.playGameVO.buy_thunderbolt);
                break;
            case BoosterType.DragonBreath:
                DPlusData.Instance.playGameVO.buy_dragonbreath++;
                DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.buy_dragonbreath, DPlusData.Instance.playGameVO.buy_dragonbreath);

                break;


        }
    }
}
