/*
 * Fills a popup announcing a newly unlocked booster, and on Collect marks that booster unlocked in
 * DataManager and closes. Init must run before the button is pressed, because it stores the
 * booster that On_ButtonUp later hands on. Both steps also send one-time analytics events chosen
 * by booster type.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterUnlockPopupContent : PopupContent {

    // Cached objects
    DataManager dataManager;
    /// <summary>
    /// Booster to grant on Collect, stored by Init.
    /// </summary>
    BoosterType newUnlockedBooster;

    // Linked objects
    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public StandardButton buttonCollect;
    public List<BoosterSpriteItem> boosterSprites;

	public BoosterType bType;
    void Awake() {
        dataManager = DataManager.Instance;
    }

    public void Init(BoosterType type) {
		var dataManager = DataManager.Instance;
		SendAnalyzeInit( bType);
		newUnlockedBooster = type;
        
        // Cache data
        
        InGameItem inGameItem   = dataManager.GetInGameItem( InGameItemKeys.GetBoosterKey(type) );
        
        // Update UI
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("POWERUP/NEW_POWER_UP"));
        descLabel.text          = string.Format(  I2.Loc.LocalizationManager.GetTermTranslation("POWERUP/UNLOCKED_TEXT"),  
                                                Booster.GetLocalizedName(type, false)  );

        icon.SetIcon(BoosterSpriteItem.GetSprite(boosterSprites, type));
        // The badge shows the item's configured settings.firstStartAmount, not its current count.
        icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, inGameItem.settings.firstStartAmount));

        buttonCollect.text      = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }
    
    public virtual void On_ButtonUp(Button button) {
        if (button.buttonName == "Collect") {
            // Collect new unlocked booster
            if (newUnlockedBooster != BoosterType.None) {
                dataManager.BoosterUnlocked(newUnlockedBooster, true);
            }
			SendAnalyzeClick( bType);
            popup.Close();
        }
    }


    public override void OnButtonStatusChanged(bool enabled) {
        buttonCollect.isActive = enabled;
    }
	/// <summary>
	/// Maps each of the five booster types to its own event name, and any other value such as None
	/// sends nothing. The limit argument of 1 is passed with every event.
	/// </summary>
	public void SendAnalyzeClick ( BoosterType type)
	{
		switch (type )
		{
		case BoosterType.Shield:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_RewardShield",(1));
			break;
		case BoosterType.Bomb:

			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_RewardBomb",(1));
			break;
		case BoosterType.Thunderbolt:

			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_RewardThunderbolt",(1));
			break;
		case BoosterType.PowerSlash:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_RewardPowerSlash",(1));
			break;
		case BoosterType.DragonBreath:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_RewardDragonrbeath",(1));
			break;
		}
	}

	/// <summary>
	/// Same mapping as SendAnalyzeClick, but with the event names sent when the popup opens.
	/// </summary>
	public void SendAnalyzeInit ( BoosterType type)
	{
		switch (type )
		{
		case BoosterType.Shield:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_NewProp_Shield",(1));
			break;
		case BoosterType.Bomb:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_NewProp_Bomb",(1));
			break;
		case BoosterType.Thunderbolt:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_NewProp_Thunderbolt",(1));
			break;
		case BoosterType.PowerSlash:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_NewProp_PowerSlash",(1));
			break;
		case BoosterType.DragonBreath:
			AnalyzeManager.SendAnalyzeWithLimitTimes(
				"Tutorial_NewProp_Dragonrbeath",(1));
			break;
		}
	}
}
