/*
 * Shows a confirmation popup for leaving the current level, as a plain quit when Init gets no
 * callback or as a restart prompt when it does. Init must run first, since it stores the
 * controller and callback that the button handlers use; it fills the labels from localization
 * terms and picks the character sprite from the level mode. Confirming returns to the map, reports
 * the level as lost to the tracking manager and, in restart mode, passes true to the callback.
 * Cancelling or closing passes false instead.
 */
using UnityEngine;
using System;
using TMPro;

public class CNQuitLevelPopupContent : PopupContent
{
    private GameController gameController;

    [Header("Linked Objects")]
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public SpriteRenderer master;
    public StandardButton buttonOk;
    public StandardButton buttonCancel;

    //是不是关卡重启
    private bool isReStart=false;
    /// <summary>
    /// Null in plain quit mode; each of the Ok, Cancel and close handlers invokes it at most once,
    /// with the player's choice.
    /// </summary>
    private Action<bool> reStartCallBack;

    public void Init (GameController controller, Action<bool> reStartCallBack = null)
    {
      this.reStartCallBack=reStartCallBack;
        // The mode flag follows the callback alone, so any non-null callback turns the popup into
        // a restart prompt.
        if(reStartCallBack!=null)
        {
            isReStart=true;
        }else{
            isReStart=false;
        }
        gameController = controller;

        DataManager dataManager = DataManager.Instance;
        AssetManager assetManager = gameController.assetManager;
        if(!isReStart)
        {
        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE");
        descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT");

        // Normal levels show the "Master Quit" sprite; every other level mode gets "Ninja Quit".
        master.sprite = (dataManager.currentLevelMode == LevelMode.Normal) ? assetManager.GetSprite("Master Quit") : assetManager.GetSprite("Ninja Quit");

        buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
        buttonCancel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON");
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE"));

        LogEvent("Open");
        }
        else
        {
        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/RESTART");
        descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT");

        master.sprite = (dataManager.currentLevelMode == LevelMode.Normal) ? assetManager.GetSprite("Master Quit") : assetManager.GetSprite("Ninja Quit");

        buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/RESTART");
        buttonCancel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON");
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/RESTART"));
        LogEvent("Open");
        }
    }

    void On_ButtonUp (StandardButton button)
    {
        string buttonName = button.buttonName;
        // Buttons are matched by their buttonName string; any other name does nothing.
        if (buttonName == "Ok") {
            // In both modes Ok leaves for the map before the callback runs.
            gameController.GoBackToMap(false);
            if(reStartCallBack!=null)
            {
                reStartCallBack(true);
            }
            DPEventFinishLoseQuitSetting();
            LogEvent("Ok");
        } else if (buttonName == "Cancel") {
            popup.Close(true, true);
            if(reStartCallBack!=null)
            {
                reStartCallBack(false);
            }
            LogEvent("Cancel");
        }
    }

    /// <summary>
    /// Mirrors the popup's button lock onto both buttons so neither reacts while the popup has
    /// buttons disabled.
    /// </summary>
    public override void OnButtonStatusChanged (bool enabled)
    {
        buttonOk.isActive = enabled;
        buttonCancel.isActive = enabled;
    }

    public override void OnCloseButtonPressed ()
    {
        // Base handling runs first, then the callback gets false just as it does for Cancel.
        base.OnCloseButtonPressed ();
        if(reStartCallBack!=null)
        {
            reStartCallBack(false);
        }
        LogEvent("Close");
    }

    /// <summary>
    /// Event names come out as "UI:Quit:Open", "UI:Quit:Ok", "UI:Quit:Cancel" or "UI:Quit:Close".
    /// </summary>
    private void LogEvent(string eventName) {
        AnalyticsManager.LogEvent("UI:Quit:" + eventName);
    }


    #region DataPlus事件
    /// <summary>
    /// 放弃关卡-失败-逃跑 事件发送
    /// </summary>
    private void DPEventFinishLoseCountSetting()
    {
        DPlusEventManager.onSaveTrack(DPlusData.playGame,DPEvent.result, DPGamePlayResult.lose);
    }
    /// <summary>
    /// 失败放弃关卡事件发送
    /// </summary>
    private void DPEventFinishLoseQuitSetting()
    {
        // Order: the lose result is saved first, then the soft coin arguments are set, and the
        // play-game track is submitted last.
        DPEventFinishLoseCountSetting();
        DPlusEventManager.Instance.DPEventFinishSoftCoinArgSetting();
        DPlusEventManager.Instance.DPPlayGameEventSubmitTrack();
    }
    #endregion
}
