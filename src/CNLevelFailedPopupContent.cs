/*
 * Shows the quit-level popup during a level. Init records the loss with the SDK and tracking
 * managers, fills the localized title, text and button labels, picks a mode-specific character
 * sprite, and hides the close button. The button handler then either restarts the same level after
 * a short delay or returns to the map. Each path reports the choice to analytics.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using I2.Loc;
using System.Collections.Generic;

public class CNLevelFailedPopupContent : PopupContent
{
	GameController gameController;

	[Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TextMeshPro descLabel;
	public SpriteRenderer master;
	public StandardButton buttonOk;
	public StandardButton buttonCancel;

    public CNLevelFailedPopupContent()
    {
    }

    public void Init(GameController controller)
	{
		// The level key is built as "L_<level>_S_0", so level 12 gives "L_12_S_0". Both mode
		// branches below send this same dictionary and differ only in event names.
		var dict = new Dictionary<string, string>();
		dict.Add("level", "L_" + controller.level + "_S_" + 0);
		if (controller.levelMode == LevelMode.Adventure) {
			Yodo1SDK.EventFinishLevel("Panda_Level_" + controller.level + "_starts" + 0);
			Yodo1SDK.CustomEvent ("Panda_Level_Completed", dict);
		} else {
			Yodo1SDK.EventFinishLevel("Master_Level_" + controller.level + "_starts" + 0);
			Yodo1SDK.CustomEvent ("Master_Level_Completed", dict);
		}


		gameController = controller;

		var dataManager = DataManager.Instance;
		var assetManager = gameController.assetManager;

		titleLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE");
        descLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT");

        // Adventure mode shows the "Master Quit" sprite and every other mode shows "Ninja Quit".
        // This choice reads DataManager's current mode, not the controller's levelMode used above.
        master.sprite = dataManager.currentLevelMode == LevelMode.Adventure ?
            assetManager.GetSprite("Master Quit") :
            assetManager.GetSprite("Ninja Quit");

		buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
		buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART");

        popup.SetTitleText(LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE"));
		popup.ShowCloseButton(false);
        LogEvent("Open");

        DPEventFinishLoseCountSetting ();
    }

	void On_ButtonUp(StandardButton button)
	{
		string buttonName = button.buttonName;
		if (buttonName == "Ok") {
            // The restart is deferred by 0.5 s through RestartGame, so the analytics and retry
            // tracking below are sent before the level actually restarts.
            StartCoroutine(RestartGame(0.5f));
            LogEvent("Ok");

			Yodo1SDK.CustomEvent ("Exit_Click_Restart", null);
			DPlusEventManager.Instance.DPEventFinishLoseRetrySetting ();
		} else if (buttonName == "Cancel") {
			popup.Close(true, true);

			gameController.GoBackToMap(false);
			Yodo1SDK.CustomEvent ("Exit_Click_Giveup", null);

			DPEventFinishLoseQuitSetting ();

            LogEvent("Cancel");
		}
	}

    private IEnumerator RestartGame(float delay)
    {
		// The wait goes through a utility coroutine, and the steps below run only after it
		// finishes.
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
        gameController.GoBackToMap(gameController.level, true, false);
        // The close callback is registered before Close, so closing the popup invokes ReStartGame
        // on the controller's object after the map transition has been requested.
        popup.SetCloseCallBack(gameController.gameObject, "ReStartGame");
        popup.Close(true, true);
    }

	public override void OnButtonStatusChanged(bool enabled)
	{
		buttonOk.isActive = enabled;
		buttonCancel.isActive = enabled;
	}

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("UI:Quit:" + eventName);
    }

    private void DPEventFinishLoseCountSetting()
    {
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.result, DPGamePlayResult.lose);
    }

    private void DPEventFinishLoseQuitSetting()
    {
        DPlusEventManager.Instance.DPEventFinishSoftCoinArgSetting();
        DPlusEventManager.Instance.DPPlayGameEventSubmitTrack();
    }
}
