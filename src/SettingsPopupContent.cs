/*
 * Drives the settings popup. Init loads the current sound, music, language and quality values into
 * the buttons and records them. It then lays out the button rows, fills the localized labels and
 * chooses which of two button panels to show, based on the channel and login state. Every press
 * arrives in On_ButtonUp, which dispatches on the button's name string to toggle a stored setting,
 * open another popup, redeem a CD key or log out. Language, login and logout events received while
 * the component is enabled re-run the label or panel logic. On exit, each setting whose value
 * differs from the one recorded in Init is sent to analytics.
 */
using UnityEngine;

using I2.Loc;
using TMPro;

public class SettingsPopupContent : PopupContent
{
    private DataManager dataManager;
    private GameAPI gameAPI;

    // Initial Values for analytics usage
    private bool initialSoundSet;
    private bool initialMusicSet;
    private bool initialNotificationSet;
    private string initialLangCodeSet;
    private QualityManager.QualityPreset initialQualityPresetSet;

    [Header("Button Containers")]
    public Transform soundButtonContainer;
    public Transform musicButtonContainer;
    public Transform qualityButtonContainer;
    public Transform batterySaveButtonContainer;
    public Transform languageButtonContainer;
    public Transform achievementButtonContainer;
    public Transform faqButtonContainer;
    public Transform aboutButtonContainer;
    public Transform helpContainer;

    [Header("Buttons")]
    public CircleButton buttonSound;
    public CircleButton buttonMusic;
    public CircleButton buttonQuality;
    public CircleButton buttonBatterySaveMode;
    public CircleButton buttonLangugage;
    public CircleButton buttonAchievements;
    public FacebookButton buttonFacebook;

    [Header("Labels")]
    public TextMeshPro labelSound;
    public TextMeshPro labelMusic;
    public TextMeshPro labelLanguage;
    public TextMeshPro labelAchievements;
    public TextMeshPro labelQuality;
    public TextMeshPro labelBatterySaveMode;
    public TextMesh labelUserID;

    public UnityEngine.UI.InputField inputField;

    [Header("Others")]
    public Transform settingsConatiner;
    public StandardButton CDKeyButton;

    public Tip tip;

    [Header("WeiXin Channel Settings")]
    public GameObject weiXinSettings;
    public GameObject otherSettings;

    [Header("WeiXin Settings")]
    public CircleButton weiXinSettingsButtonAbout;
    public CircleButton weiXinSettingsButtonHelp;
    public CircleButton weiXinSettingsFAQButton;
    public CircleButton weiXinSettingsButtonExit;
    public TextMeshPro weiXinSettingsLabelAbout;
    public TextMeshPro weiXinSettingsLabelHelp;
    public TextMeshPro weiXinSettingsFAQLabel;
    public TextMeshPro weiXinSettingsLabelExit;

    [Header("Other Settings")]
    public CircleButton otherSettingsButtonAbout;
    public CircleButton otherSettingsButtonHelp;
    public CircleButton otherSettingsFAQButton;
    public TextMeshPro otherSettingsLabelAbout;
    public TextMeshPro otherSettingsLabelHelp;
    public TextMeshPro otherSettingsFAQLabel;

    public GameObject CdKeyCanvasObj;
    public GameObject CdkeyButtonObj;

    #region Init

    /// <summary>
    /// Must run before the popup is used. It caches the DataManager instance that the button
    /// callbacks and OnExitScreen dereference. It also records the initial values that OnExitScreen
    /// compares against. refererInfo only ends up in the open event, e.g. "Home" gives
    /// "UI:Settings:Open:Home".
    /// </summary>
    public void Init(string refererInfo)
    {
        Yodo1SDK.CustomEvent("CDKey_Content_Show");
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;

        // Set button
        bool soundEnabled = dataManager.isSoundEnabled;
        buttonSound.isOn = soundEnabled;
        initialSoundSet = soundEnabled;

        bool musicEnabled = dataManager.isMusicEnabled;
        buttonMusic.isOn = musicEnabled;
        initialMusicSet = musicEnabled;

        initialLangCodeSet = LocalizationManager.CurrentLanguageCode;
        buttonLangugage.SetSelectedItem(initialLangCodeSet);

        // Quality
        QualityManager.QualityPreset qualityPreset = QualityManager.selectedQualityPreset;
        initialQualityPresetSet = qualityPreset;

        // On every open the battery-save row is hidden, and the FAQ button is shown with Help
        // hidden.
        batterySaveButtonContainer.gameObject.SetActive(false);
        SetFAQAndHelpButtonEnabel(true);

        // The quality button goes to x = 1.5 at 90% scale. Together with sound moved to -1.5 and
        // music to 0 below, the three toggles share one row spaced 1.5 apart.
        Vector3 position = qualityButtonContainer.localPosition;
        position.x = 1.5f;
        qualityButtonContainer.localPosition = position;
        qualityButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);
        qualityButtonContainer.gameObject.SetActive(true);

        buttonQuality.SetSelectedItem(qualityPreset.ToString());

        // The CD key input and its button follow the login flag only on the channel build;
        // elsewhere they keep the state the scene gives them.
        if (CNUIShowHelper.isWeiXinChannel)
        {
            CdKeyCanvasObj.SetActive(CNAccountManager.isLogin);
            CdkeyButtonObj.SetActive(CNAccountManager.isLogin);
        }

        // Move buttons if battery or quality buttons are visible
        if (batterySaveButtonContainer.gameObject.activeSelf || qualityButtonContainer.gameObject.activeSelf)
        {
            position = soundButtonContainer.localPosition;
            position.x = -1.5f;
            soundButtonContainer.localPosition = position;
            soundButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);

            position = musicButtonContainer.localPosition;
            position.x = 0f;
            musicButtonContainer.localPosition = position;
            musicButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);

            position = languageButtonContainer.localPosition;
            position.y += 0.125f;
            languageButtonContainer.localPosition = position;

            position = achievementButtonContainer.localPosition;
            position.y += 0.125f;
            achievementButtonContainer.localPosition = position;

            position = faqButtonContainer.localPosition;
            position.y += 0.125f;
            faqButtonContainer.localPosition = position;

            position = aboutButtonContainer.localPosition;
            position.y += 0.125f;
            aboutButtonContainer.localPosition = position;

            position = helpContainer.localPosition;
            position.y += 0.125f;
            helpContainer.localPosition = position;
        }

        labelUserID.gameObject.SetActive(false);

        UpdateTexts();

        SetWeiXinComponentSettings();

        // The cheat manager's code is reset on every open; the Sound, Music and About presses in
        // On_ButtonUp then feed it.
        if (CheatManager.Instance != null)
        {
            CheatManager.Instance.ResetCMDCode();
        }

        // log analytics
        AnalyticsManager.LogEvent("UI:Settings:Open:" + refererInfo);
    }

    /// <summary>
    /// Keeps FAQ and Help mutually exclusive: true shows FAQ and hides Help, false does the
    /// reverse.
    /// </summary>
    private void SetFAQAndHelpButtonEnabel(bool enable)
    {
        FAQEnabled = enable;
        HelpEnabled = !enable;
    }

    /// <summary>
    /// The setter toggles the FAQ button and label in both panels. The getter reads only the
    /// other-settings button through activeInHierarchy, so it returns false while the otherSettings
    /// panel is inactive, even right after setting true.
    /// </summary>
    public bool FAQEnabled
    {
        get
        {
            return otherSettingsFAQButton.gameObject.activeInHierarchy;
        }
        set
        {
            weiXinSettingsFAQButton.gameObject.SetActive(value);
            weiXinSettingsFAQLabel.gameObject.SetActive(value);

            otherSettingsFAQButton.gameObject.SetActive(value);
            otherSettingsFAQLabel.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Works like FAQEnabled: it writes to both panels, but the getter reads only the
    /// other-settings Help button.
    /// </summary>
    public bool HelpEnabled
    {
        get
        {
            return otherSettingsButtonHelp.gameObject.activeInHierarchy;
        }
        set
        {
            weiXinSettingsButtonHelp.gameObject.SetActive(value);
            weiXinSettingsLabelHelp.gameObject.SetActive(value);

            otherSettingsButtonHelp.gameObject.SetActive(value);
            otherSettingsLabelHelp.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Rewrites every localized label from the current language. It is called from Init and again
    /// from OnLanguageChanged, so an open popup follows a language switch.
    /// </summary>
    private void UpdateTexts()
    {
        popup.titleText = LocalizationManager.GetTermTranslation("SETTINGS/TITLE");
        labelSound.text = LocalizationManager.GetTermTranslation("SETTINGS/SOUND");
        labelMusic.text = LocalizationManager.GetTermTranslation("SETTINGS/MUSIC");
        labelLanguage.text = LocalizationManager.GetTermTranslation("SETTINGS/LANGUAGE");
        labelAchievements.text = LocalizationManager.GetTermTranslation("SETTINGS/ACHIEVEMENTS");

        WeiXinLabelSettings();
        // Expects the input field's placeholder to carry a UI Text component; if it does not,
        // GetComponent returns null and this assignment throws.
        inputField.placeholder.transform.GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.GetTermTranslation("CDKEY/INPUT_KEY");
        CDKeyButton.text = LocalizationManager.GetTermTranslation("CDKEY/CONFIRM_KEY");
        labelQuality.text = LocalizationManager.GetTermTranslation("SETTINGS/QUALITY");
    }
    /// <summary>
    /// The Help labels show the SETTINGS/FAQ term and the FAQ labels show SETTINGS/CONTACT_US. This
    /// matches On_ButtonUp, where the button named FAQ opens the contact-us popup.
    /// </summary>
    private void WeiXinLabelSettings()
    {
        weiXinSettingsLabelAbout.text = LocalizationManager.GetTermTranslation("SETTINGS/ABOUT");
        weiXinSettingsLabelHelp.text = LocalizationManager.GetTermTranslation("SETTINGS/FAQ");
        weiXinSettingsFAQLabel.text = LocalizationManager.GetTermTranslation("SETTINGS/CONTACT_US");

        otherSettingsLabelAbout.text = LocalizationManager.GetTermTranslation("SETTINGS/ABOUT");
        otherSettingsLabelHelp.text = LocalizationManager.GetTermTranslation("SETTINGS/FAQ");
        otherSettingsFAQLabel.text = LocalizationManager.GetTermTranslation("SETTINGS/CONTACT_US");

        SetWeiXinExitLabel();
    }

    #endregion

    #region User

    /// <summary>
    /// Does nothing while the label is hidden. Otherwise it writes two lines: version 1.4, build
    /// 27, settings version 3 and level data version 5 give "version 1.4.27 (3,5)", followed by the
    /// current player id.
    /// </summary>
    private void UpdateUserLabel()
    {
        if(!labelUserID.gameObject.activeSelf)
        {
            return;
        }

        labelUserID.text = "version " + BundleInfo.version + "." + BundleInfo.buildNumber + " (" + dataManager.settingsVersion + "," + dataManager.levelDataVersion + ")" + System.Environment.NewLine + dataManager.currentPlayerId;
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// One handler serves every button, choosing its branch by the buttonName string. A renamed
    /// button or an unknown name matches no branch and does nothing, and a null button is ignored.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        if (button == null)
        {
            return;
        }

        string name = button.buttonName;
        if (name == "Sound")
        {
            // Sound and Music flip the stored flag directly. OnExitScreen later compares the final
            // flag with the value recorded in Init.
            dataManager.isSoundEnabled = !dataManager.isSoundEnabled;

            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.SetCMDCodeB();
            }
        }
        else if (name == "Music")
        {
            dataManager.isMusicEnabled = !dataManager.isMusicEnabled;

            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.SetCMDCodeA();
            }
        }
        else if (name == "Language")
        {
            // The cast requires the Language button to be a CircleButton; its current item name is
            // used as the language code.
            ChangeLanguage(((CircleButton)button).currentItemName);
        }
        else if (name == "Achievements")
        {
            AchievementManager.ShowAchievementsViewController();
            AnalyticsManager.LogEvent("UI:Settings:Achievements");
        }
        else if (name == "FAQ")
        {
            Popup contactUsPopup = PopupManager.CreateContactUs();
            contactUsPopup.Show();
            AnalyticsManager.LogEvent("UI:Settings:FAQ");
        }
        else if (name == "About")
        {
            Popup aboutPopup = PopupManager.CreateAbout();
            aboutPopup.Show();
            AnalyticsManager.LogEvent("UI:Settings:About");

            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.SetCMDCodeC();
            }
        }
        else if (name == "Quality")
        {
            QualityButtonPressed();
        }
        else if (name == "BatterySave")
        {
            BatterySaveButtonPressed();
        }
        else if (name == "Help")
        {
            Popup helpPopup = PopupManager.CreateHelp();
            helpPopup.Show();
        }
        else if (name == "Exit")
        {
            // Exit is ignored outside the channel build. Otherwise the popup closes and the
            // account is logged out.
            if (!CNUIShowHelper.isWeiXinChannel)
            {
                return;
            }
            popup.Close(true, false);
            CNAccountManager.UserLogout();
            return;
        }
        else if(name == "CDKey")
        {
            Yodo1SDK.CustomEvent("CDKey_Click_Submit");
            // An empty input skips the SDK request and goes straight to the failure path, because
            // "0" does not contain the success marker.
            if (!string.IsNullOrEmpty(inputField.text))
            {
                Yodo1SDK.Instance.AskCDKey(inputField.text, CDKeyCallBack);
            }
            else
            {
                CDKeyCallBack("0");
            }
        }
    }

    /// <summary>
    /// Success is detected by the substring "code":1 in the raw response, and the whole response is
    /// passed to the reward popup. Any other response shows the wrong-key tip and logs a failure
    /// event.
    /// </summary>
    private void CDKeyCallBack(string backMsg)
    {
        if (backMsg.Contains("\"code\":1"))
        {
            Popup CDKeyRewardPopup = PopupManager.CreateCDKeyReward(backMsg);
            CDKeyRewardPopup.Show();
        }
        else
        {
            tip.ChangeTipText(LocalizationManager.GetTermTranslation("CDKEY/WRONG_KEY"));
            Yodo1SDK.CustomEvent("CDKey_Get_Failure");
        }
    }

    /// <summary>
    /// The code is set before the event is raised, so listeners such as OnLanguageChanged reread
    /// translations in the new language.
    /// </summary>
    private void ChangeLanguage(string languageCode)
    {
        LocalizationManager.CurrentLanguageCode = languageCode;
        EventManager.LanguageChanged();
    }

    private void ContactUs()
    {
    }

    /// <summary>
    /// The button's current item name must match a preset name, since Init selects it with
    /// QualityPreset.ToString(). Choosing High also shows a reminder popup with no popup title.
    /// </summary>
    private void QualityButtonPressed()
    {
        string name = buttonQuality.currentItemName;
        QualityManager.SetQuality(name);

        if (name == QualityManager.QualityPreset.High.ToString())
        {
            ShowTextInfoPopup(null, LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TITLE"), LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TEXT"), LocalizationManager.GetTermTranslation("BUTTON/OK"));
        }
    }

    /// <summary>
    /// The battery button's item names are boolean strings. The mode is on only when the selected
    /// item equals the string form of true from the same converter.
    /// </summary>
    private void BatterySaveButtonPressed()
    {
        QualityManager.SetBatterySaveMode(buttonBatterySaveMode.currentItemName == Ixtefen.Utils.ConvertToString(true));
    }

    private void OnUserChanged(string playerId, UserData userData)
    {
        UpdateUserLabel();
    }

    private void OnLanguageChanged()
    {
        UpdateTexts();
    }

    private void ShowTextInfoPopup(string popupTitle, string textTitle, string text, string buttonText)
    {
        Popup textInfoPopup = PopupManager.CreateTextInfo(popupTitle, textTitle, text, buttonText);
        textInfoPopup.Show();
    }

    /// <summary>
    /// Enables or disables all the interactive buttons together, including the buttons of both
    /// panels, so the hidden panel stays in step with the visible one.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonSound.isActive = enabled;
        buttonMusic.isActive = enabled;
        buttonLangugage.isActive = enabled;
        buttonAchievements.isActive = enabled;
        buttonFacebook.isActive = enabled;
        buttonQuality.isActive = enabled;
        SetWeiXinSettingsButtons(enabled);

        CDKeyButton.isActive = enabled;
    }

    private void SetWeiXinSettingsButtons(bool enabled)
    {
        otherSettingsButtonAbout.isActive = enabled;
        otherSettingsButtonHelp.isActive = enabled;
        otherSettingsFAQButton.isActive = enabled;

        weiXinSettingsButtonAbout.isActive = enabled;
        weiXinSettingsButtonHelp.isActive = enabled;
        weiXinSettingsFAQButton.isActive = enabled;
        weiXinSettingsButtonExit.isActive = enabled;
    }

    public override void OnEnterScreen()
    {        
        base.OnEnterScreen();
        SetLabelUserIDActive(true);
        UpdateUserLabel();
    }

    public override void OnWillExitScreen()
    {        
        base.OnWillExitScreen();
        SetLabelUserIDActive(false);
    }

    private void SetLabelUserIDActive(bool index)
    {
        labelUserID.gameObject.SetActive(false);
    }

    /// <summary>
    /// Logs one analytics event per setting whose final value differs from the one recorded in
    /// Init. Toggling sound off and back on logs nothing; a quality change to High logs
    /// "UI:Settings:Quality:High".
    /// </summary>
    public override void OnExitScreen()
    {
        base.OnExitScreen();

        // Sound usage
        bool soundEnabled = dataManager.isSoundEnabled;
        if (initialSoundSet != soundEnabled)
        {
            AnalyticsManager.LogEvent("UI:Settings:Sound:" + Ixtefen.Utils.ConvertToString(soundEnabled));
        }

        // Music usage
        bool musicEnabled = dataManager.isMusicEnabled;
        if (initialMusicSet != musicEnabled)
        {
            AnalyticsManager.LogEvent("UI:Settings:Music:" + Ixtefen.Utils.ConvertToString(musicEnabled));
        }

        // Language
        string currentLangCode = LocalizationManager.CurrentLanguageCode;
        if (initialLangCodeSet != currentLangCode)
        {
            AnalyticsManager.LogEvent("UI:Settings:Language:" + currentLangCode);
        }

        // Quality
        QualityManager.QualityPreset qualityPreset = QualityManager.selectedQualityPreset;
        if (initialQualityPresetSet != qualityPreset)
        {
            AnalyticsManager.LogEvent("UI:Settings:Quality:" + qualityPreset.ToString());
        }
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();

        // log analytics
        AnalyticsManager.LogEvent("UI:Settings:Close");
    }

    #endregion

    #region Events

    /// <summary>
    /// Handlers are added on each enable and removed on each disable, so they only run while the
    /// component is active.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnUserChanged += new EventManager.UserChangeAction(OnUserChanged);
        EventManager.OnLanguageChanged += new EventManager.SimpleAction(OnLanguageChanged);
        EventManager.OnUserLogin += new EventManager.WeiXinAccountManagerSetting(OnUserLogin);
        EventManager.OnUserLogout += new EventManager.WeiXinAccountManagerSetting(OnUserLogout);
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Unregistering a second time, after OnDisable, is harmless: removing a delegate that is no
    /// longer subscribed leaves the event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnUserChanged -= new EventManager.UserChangeAction(OnUserChanged);
        EventManager.OnLanguageChanged -= new EventManager.SimpleAction(OnLanguageChanged);
        EventManager.OnUserLogin -= new EventManager.WeiXinAccountManagerSetting(OnUserLogin);
        EventManager.OnUserLogout -= new EventManager.WeiXinAccountManagerSetting(OnUserLogout);
    }

    #endregion


    #region Weixin 
    /// <summary>
    /// Exactly one panel is active afterwards: true shows the channel panel, false shows the other
    /// panel.
    /// </summary>
    void ShowWeiXinSettings(bool enabled)
    {
        weiXinSettings.SetActive(enabled);
        otherSettings.SetActive(!enabled);
    }
    void ShowOtherSettings()
    {
        Debug.LogWarning("1q84 ShowOtherSettings");
        weiXinSettings.SetActive(false);
        otherSettings.SetActive(true);
    }
    /// <summary>
    /// Leaves the exit label untouched when nobody is logged in. Offline and any login type not
    /// listed clear the text.
    /// </summary>
    void SetWeiXinExitLabel()
    {
        if (!CNAccountManager.isLogin)
        {
            return;
        }
        AndroidLogStates.LoginType type = CNAccountManager.currentPlayerLoginType;
        switch (type)
        {
            case AndroidLogStates.LoginType.QQ:
                weiXinSettingsLabelExit.text = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_STATE_QQ");
                break;
            case AndroidLogStates.LoginType.WeiXin:
                weiXinSettingsLabelExit.text = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_STATE_WEIXIN");
                break;
            case AndroidLogStates.LoginType.Guest:
                weiXinSettingsLabelExit.text = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_STATE_GUEST");
                break;
            case AndroidLogStates.LoginType.Offline:
            default:
                weiXinSettingsLabelExit.text = string.Empty;
                break;
        }
    }

    /// <summary>
    /// The channel panel appears only when the channel flag is set, the user is not offline and the
    /// user is logged in; every other case ends with the other panel shown. It re-runs on login and
    /// logout so the panel follows the account state.
    /// </summary>
    void SetWeiXinComponentSettings()
    {
        Debug.LogWarning("1q84 SetWeiXinComponentSettings>>>>>>>>>> 001");
        if (!CNUIShowHelper.isWeiXinChannel)
        {
            Debug.LogWarning("1q84 SetWeiXinComponentSettings>>>>>>>>>> 002");
            ShowOtherSettings();
            return;
        }

        if (CNAccountManager.isUserOffline)
        {
            Debug.LogWarning("1q84 SetWeiXinComponentSettings>>>>>>>>>> 003");
            ShowOtherSettings();
            return;
        }

        if (CNAccountManager.isLogin)
        {
            Debug.LogWarning("1q84 SetWeiXinComponentSettings>>>>>>>>>> 004");
            ShowWeiXinSettings(true);
            SetWeiXinExitLabel();
        }
        else
        {
            Debug.LogWarning("1q84 SetWeiXinComponentSettings>>>>>>>>>> 005");
            ShowWeiXinSettings(false);
        }
    }

    void OnUserLogin()
    {
        Debug.LogWarning("1q84 OnUserLogin");
        SetWeiXinComponentSettings();
    }

    void OnUserLogout()
    {
        SetWeiXinComponentSettings();
    }
    #endregion
}
