/*
 * Runs the in-game pause popup. Init labels the buttons and copies the sound and music settings
 * into both the toggle buttons and a snapshot. Button presses resume play, restart the level
 * through the map, give up, or flip the stored audio settings. Giving up goes straight to the map
 * in tutorials and otherwise goes through the quit-level popup. On exit the snapshot is compared
 * with the current settings, so only settings that actually changed are logged.
 */
using UnityEngine;
using I2.Loc;

public class CNPausePopupContent : PopupContent
{
    GameController gameController;

	DataManager dataManager;

    bool firstSoundSet; // 第一次打开弹框音效开关初始值
    bool firstMusicSet; // 第一次打开弹框音乐开关初始值

    public CircleButton btnMusic;
	public CircleButton btnSound;
    public StandardButton btnRestart;
	public StandardButton btnResume;
	public StandardButton btnEndGame;
	public TMPro.TextMeshPro scoreLabel;


    public CNPausePopupContent()
    {
    }

    public void Init(int level, GameController controller)
	{
		Yodo1SDK.CustomEvent ("Playing_Click_Pause", null);
        gameController = controller;
		dataManager = DataManager.Instance;

        popup.titleText = string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level);	

		btnRestart.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART");
		btnResume.text = LocalizationManager.GetTermTranslation("BUTTON/RESUME");
		btnEndGame.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");

        // The chained assignment sets the toggle and the snapshot from the same stored value, and
        // OnExitScreen later compares against that snapshot.
        firstSoundSet = btnSound.isOn = dataManager.isSoundEnabled;
        firstMusicSet = btnMusic.isOn = dataManager.isMusicEnabled;
    }

	void On_ButtonUp(Button button)
	{
		if (button == null)
		{
			return;
		}

		string buttonName = button.buttonName;

		if (buttonName == "Restart")
		{
			Yodo1SDK.CustomEvent ("Pause_Click_Restart", null);
			DPlusEventManager.Instance.DPEventFinishLoseRetrySetting ();

			RestartLevel ();
		}
		else if (buttonName == "Resume")
		{
			Yodo1SDK.CustomEvent ("Pause_Click_Returngame", null);
			popup.Close(true, true);
			// 继续关卡
			// 由于此弹框事件开始的时候没有停止Ingame的事件,此处不需要作任何改动
			LogEvent("Resume");

		}
		else if (buttonName == "End Game")
		{
			Yodo1SDK.CustomEvent ("Pause_Click_Giveup", null);
			EndGame();
		}
		else if (buttonName == "Sound")
		{
			// Only the stored setting is flipped here; this method does not touch the toggle's own
			// state.
			dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
		}
		else if (buttonName == "Music")
		{
			dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
		}
	}
	
	public override void OnButtonStatusChanged(bool enabled)
	{
		btnMusic.isActive = enabled;
		btnSound.isActive = enabled;
		btnRestart.isActive = enabled;
		btnResume.isActive = enabled;
		btnEndGame.isActive = enabled;
	}

	public override void OnExitScreen()
	{
		base.OnExitScreen();
		
		bool soundEnabled = dataManager.isSoundEnabled;
		// Toggling sound twice leaves it equal to the snapshot, so nothing is logged for it.
		if (firstSoundSet != soundEnabled)
		{
			LogEvent("Sound:" + Ixtefen.Utils.ConvertToString(soundEnabled));
		}
		
		bool musicEnabled = dataManager.isMusicEnabled;
		if (firstMusicSet != musicEnabled)
		{
			LogEvent("Music:" + Ixtefen.Utils.ConvertToString(musicEnabled));
		}
	}
	
	void CreateRestartLevel()
	{
		//开启回退弹窗
		Popup next = PopupManager.CreateQuitLevelPopup(gameController, RestartLevel);
		popup.SetNextPopup(next, true);
        popup.Close(true, true);
	}
	
	void RestartLevel(bool restart = true)
	{
		if (restart)
		{
            //重新玩此关
            int level = gameController.level;
			// The retry level is stored before leaving. The ReStartGame callback is registered
			// before Close, so closing the popup triggers it on the controller's object.
			dataManager.userRetryLevel = level;
            
			gameController.GoBackToMap(level, true, false);
			popup.SetCloseCallBack(gameController.gameObject, "ReStartGame");
            popup.Close(true, true);

            LogEvent("Restart");
		}
	}

	void EndGame()
	{
		if (gameController.isTutorialEnabled)
		{
			gameController.GoBackToMap(false);
			LogEvent("EndGame");
		}
		else
		{
            // The quit popup is registered as the next popup before this one closes. The null
            // argument passes no restart callback, unlike CreateRestartLevel, which passes
            // RestartLevel.
            Popup next = PopupManager.CreateQuitLevelPopup(gameController, null);
			popup.SetNextPopup(next, true);
            popup.Close(true, true);
		}
	}
	
    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
		Yodo1SDK.CustomEvent ("Pause_Click_Close", null);
        LogEvent("Close");
    }

    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("UI:Pause:" + eventName);
    }
}
