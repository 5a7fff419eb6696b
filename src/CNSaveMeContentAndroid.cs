/*
 * Shows an Android revive popup that offers an owned SaveMe item instead of a purchase. Init
 * stores the controller, looks up the item by key, draws either the bamboo bar or the hit-point
 * bar, fills the localized texts and logs the open. The Save and Cancel buttons then report use or
 * dismissal to gameController, adjust the dismiss counter and close the popup.
 */
using TMPro;
using System;
using UnityEngine;

public class CNSaveMeContentAndroid : PopupContent
{

	[Header("Linked Objects")]
	public SpriteRenderer icon;

	private GameController gameController;

	private DataManager dataManager;

	public TargetPercentShowcase percentShowcase;
	public SpriteRenderer targetTextIcon;

	public StandardButton CancelButton;

	public StandardButton SaveButton;

	[Header("多语言")]
	public TextMeshPro title;
	public TextMeshPro hasItemCount;
	public TextMeshPro targetText;

	const string SAVEME_ITEM_NAME = "SaveMe";

	InGameItem item;

	public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason)
	{
		gameController = gameCtrl;
		dataManager = DataManager.Instance;

		CancelButton.enabled = true;
		SaveButton.enabled = true;

		// Looked up by the SaveMe key; its count is shown in the label and printed on use.
		item = dataManager.userData.inGameItems [SAVEME_ITEM_NAME];

		// Bamboo levels show shape progress against the target percent; every other mode shows the
		// remaining percent as a hit-point bar.
		if (gameCtrl.gameMode == LevelGameMode.Bamboo)
		{
			percentShowcase.InitBambooBar(gameCtrl.shapePercent, gameCtrl.targetPercent);
		}
		else
		{
			percentShowcase.InitHitPointBar(gameCtrl.leftPercent);
		}

        I2SetLableInit();

        Yodo1SDK.CustomEvent("Revive_Open", null);
        if (dataManager.currentLevelMode == LevelMode.Classic)
        {
           Yodo1SDK.CustomEvent("Revive_Open_Panda", null);
        }
        else
        {
            Yodo1SDK.CustomEvent("Revive_Open_Master", null);
        }
	}

	public void I2SetLableInit()
	{
        title.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME"); 
		if (dataManager.currentLevelMode == LevelMode.Classic)
		{
            targetText.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SAVE_PANDA");
		}
		else
		{
            targetText.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SAVE_MASTER");
		}

        // The translated term is used as a format string, with item.count as its first argument.
        hasItemCount.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SAVEME_ITEM_COUNT"), item.count); 
        SaveButton.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/USE_ITEM");
        CancelButton.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/CANCAL"); 
	}

	void On_ButtonUp(Button button)
	{
		Debug.Log(button.buttonName);

		// Buttons are told apart by exact buttonName; any other name does nothing.
		if(string.Equals(button.buttonName,"SaveButton"))
		{
			UseSaveMeItem();
		}
		else if(string.Equals(button.buttonName, "CancelButton"))
		{
			SaveMeCancel();
		}
	}

	void UseSaveMeItem()
	{
		print (item.count);

		gameController.OnSaveMeUsedOnHelperPopup ( popup );
		// Using the item resets the dismiss-after-use counter to 0, as a purchase does in the
		// other revive popup.
		dataManager.userData.SaveMeOfferDismissCountAfterUse (0, false);

		popup.Close(true, true);
	}

	void SaveMeCancel()
	{
		gameController.OnSaveMeDismissedOnHelperPopup( popup );
		UserData userData = dataManager.userData;
		// Cancelling adds one to the counter before closing, then logs the cancel events.
		userData.SaveMeOfferDismissCountAfterUse (userData.saveMeOfferDismissCountAfterUse + 1, false);
		popup.Close (true, true);
        Yodo1SDK.CustomEvent("Revive_Cancel", null);
        if (dataManager.currentLevelMode == LevelMode.Classic)
        {
            Yodo1SDK.CustomEvent("Revive_Cancel_Panda", null);
        }
        else
        {
            Yodo1SDK.CustomEvent("Revive_Cancel_Master", null);
        }
	}
}
