/*
 * Runs the settings popup: sound and music toggles, language and quality pickers, and links to
 * achievements, contact, about, help and code-redeem popups. Init snapshots the current sound,
 * music, language and quality values, lays out the buttons and localizes the labels. On_ButtonUp
 * dispatches presses by buttonName, and OnExitScreen compares the live values with the snapshot,
 * logging only what changed. Language changes raise EventManager.LanguageChanged, which comes back
 * through OnLanguageChanged to refresh every label while the popup is enabled.
 */
using UnityEngine;
using I2.Loc;

public class CNSettingsPopupContent : PopupContent
{
	[Header("Button Container")]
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
	public CircleButton buttonLangugage;
	public CircleButton buttonAchievements;
	public CircleButton buttonFAQ;
	public CircleButton buttonAbout;
	public CircleButton buttonQuality;
	public CircleButton buttonBatterySaveMode;
	public CircleButton buttonHelp;
	public FacebookButton buttonFacebook;

	[Header("Labels")]
	public TMPro.TextMeshPro labelSound;
	public TMPro.TextMeshPro labelMusic;
	public TMPro.TextMeshPro labelLanguage;
	public TMPro.TextMeshPro labelAchievements;
	public TMPro.TextMeshPro labelFAQ;
	public TMPro.TextMeshPro labelAbout;
	public TMPro.TextMeshPro labelQuality;
	public TMPro.TextMeshPro labelBatterySaveMode;
	public TextMesh labelUserID;
    public TMPro.TextMeshPro labelHelp;

	[Header("Others")]
	public Transform settingsConatiner;

	private DataManager dataManager;
	private GameAPI gameAPI;

	/// <summary>
	/// Values captured in Init that OnExitScreen compares against, so Init must run before the
	/// popup exits.
	/// </summary>
	private bool initialSoundSet = false;
	private bool initialMusicSet = false;

	private string initialLangCodeSet;
	private QualityManager.QualityPreset initialQualityPresetSet;

	/// <summary>
	/// Reads activeInHierarchy, so it returns false whenever a parent is inactive, even right after
	/// being set to true.
	/// </summary>
	public bool FAQEnabled {
		get {
			return buttonFAQ.gameObject.activeInHierarchy;
		}
		set {
			buttonFAQ.gameObject.SetActive(value);
			labelFAQ.gameObject.SetActive(value);
		}
	}

	public bool HelpEnabled {
		get {
			return buttonHelp.gameObject.activeInHierarchy;
		}
		set 
		{
			buttonHelp.gameObject.SetActive(value);
			labelHelp.gameObject.SetActive(value);
		}
	}

	public void Init(string refererInfo)
	{
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;

        initialSoundSet = dataManager.isSoundEnabled;
        buttonSound.isOn = initialSoundSet;

        initialMusicSet = dataManager.isMusicEnabled;
        buttonMusic.isOn = initialMusicSet;

		initialLangCodeSet = LocalizationManager.CurrentLanguageCode;
		buttonLangugage.SetSelectedItem (initialLangCodeSet);

		QualityManager.QualityPreset tQualityPreset = QualityManager.selectedQualityPreset;
		initialQualityPresetSet = tQualityPreset;

		batterySaveButtonContainer.gameObject.SetActive (false);

		FAQEnabled = true;
		// Help is shown only when FAQ reads as not active; with the popup active in the hierarchy,
		// FAQ is shown and Help is hidden.
		HelpEnabled = !FAQEnabled;
		
		// Quality goes to the right at x = 1.5 with a 0.9 scale; battery save stays hidden.
		Vector3 tNewButtonPosition = qualityButtonContainer.localPosition;
		tNewButtonPosition.x = 1.5f;
		qualityButtonContainer.localPosition = tNewButtonPosition;
		qualityButtonContainer.localScale = new Vector3 (0.9f, 0.9f, 1f);
		qualityButtonContainer.gameObject.SetActive (true);
		buttonQuality.SetSelectedItem (tQualityPreset.ToString ());
		
		// qualityButtonContainer was just activated, so this branch runs. Sound moves to x = -1.5
		// and music to 0, forming a row of three with quality, and each lower container shifts up
		// by 0.125.
		if (batterySaveButtonContainer.gameObject.activeSelf || qualityButtonContainer.gameObject.activeSelf) 
		{
			tNewButtonPosition = soundButtonContainer.localPosition;
			tNewButtonPosition.x = -1.5f;
			soundButtonContainer.localPosition = tNewButtonPosition;
			soundButtonContainer.localScale = new Vector3 (0.9f, 0.9f, 1f);

			tNewButtonPosition = musicButtonContainer.localPosition;
			tNewButtonPosition.x = 0.0f;
			musicButtonContainer.localPosition = tNewButtonPosition;
			musicButtonContainer.localScale = new Vector3 (0.9f, 0.9f, 1f);

			tNewButtonPosition = languageButtonContainer.localPosition;
			tNewButtonPosition.y += 0.125f;
			languageButtonContainer.localPosition = tNewButtonPosition;

			tNewButtonPosition = achievementButtonContainer.localPosition;
			tNewButtonPosition.y += 0.125f;
			achievementButtonContainer.localPosition = tNewButtonPosition;

			tNewButtonPosition = faqButtonContainer.localPosition;
			tNewButtonPosition.y += 0.125f;
			faqButtonContainer.localPosition = tNewButtonPosition;

			tNewButtonPosition = aboutButtonContainer.localPosition;
			tNewButtonPosition.y += 0.125f;
			aboutButtonContainer.localPosition = tNewButtonPosition;


            tNewButtonPosition = helpContainer.localPosition;
            tNewButtonPosition.y += 0.125f;
            helpContainer.localPosition = tNewButtonPosition;
		}
        
        // The user-ID label starts hidden; UpdateUserLabel fills it only while it is active.
        labelUserID.gameObject.SetActive(false);

		UpdateTexts ();

		AnalyticsManager.LogEvent ("UI:Settings:Open:" + refererInfo);
        // CheatManager may be absent, so every call to it is guarded.
        if (CheatManager.Instance != null)
        {
            CheatManager.Instance.ResetCMDCode();
        }
	}

	void UpdateTexts()
	{
		popup.titleText = LocalizationManager.GetTermTranslation ("SETTINGS/TITLE");
		labelSound.text = LocalizationManager.GetTermTranslation ("SETTINGS/SOUND");
		labelMusic.text = LocalizationManager.GetTermTranslation ("SETTINGS/MUSIC");
		labelLanguage.text = LocalizationManager.GetTermTranslation ("SETTINGS/LANGUAGE");
		labelAchievements.text = LocalizationManager.GetTermTranslation ("SETTINGS/ACHIEVEMENTS");
		labelFAQ.text = LocalizationManager.GetTermTranslation ("SETTINGS/CONTACT_US");
		labelAbout.text = LocalizationManager.GetTermTranslation ("SETTINGS/ABOUT");
        labelHelp.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/FAQ");
		labelQuality.text = LocalizationManager.GetTermTranslation ("SETTINGS/QUALITY");
	}

	/// <summary>
	/// Does nothing while the label is hidden. Otherwise it writes the bundle version and build
	/// number, the settings and level-data versions in parentheses, and the player id on a second
	/// line.
	/// </summary>
	void UpdateUserLabel()
	{
		if (!labelUserID.gameObject.activeSelf)
		{
			return;
		}
        labelUserID.text = "version " + BundleInfo.version + "." + BundleInfo.buildNumber + " (" + dataManager.settingsVersion + "," + dataManager.levelDataVersion + ")" + System.Environment.NewLine + dataManager.currentPlayerId;
	}

	/// <summary>
	/// The nested name checks act as a dispatch: each known buttonName leads to one action, and
	/// unknown names do nothing. Sound and Music flip the stored flag rather than reading the
	/// button state. Both also feed the CheatManager code sequence when it exists, as About does.
	/// </summary>
	void On_ButtonUp(Button button) {
		if (button == null) {
			return;
		}
		string buttonName = button.buttonName;
		if (!(buttonName == "Sound")) {
			if (!(buttonName == "Music")) {
				if (!(buttonName == "Language")) {
					if (!(buttonName == "Achievements")) {
						if (!(buttonName == "FAQ")) {
							if (!(buttonName == "About")) {
								if (!(buttonName == "Quality"))
								{
									if(!(buttonName == "BatterySave"))
									{
                                        if (!(buttonName == "Help"))
                                        {
                                            if (!(buttonName == "CDKey"))
                                            {

                                            }
                                            else
                                            {
                                                // The code-redeem popup opens with an empty message.
                                                this.CDKeyCallBack(string.Empty);
                                            }
                                        }
                                        else
                                        {
                                            Popup popup = PopupManager.CreateHelp();
                                            popup.Show(true, true);
                                        }
									}
									else{
										BatterySaveButtonPressed ();
									}
									
								}
								else
								{
									QualityButtonPressed();
								}
								
							
							} else {
								Popup about = PopupManager.CreateAbout ();
								about.Show (true, true);

								AnalyticsManager.LogEvent ("UI:Settings:About");
								if (CheatManager.Instance != null)
								{
									CheatManager.Instance.SetCMDCodeC ();
								}
							}
						} else {
							Popup Contact = PopupManager.CreateContactUs ();
							Contact.Show(true, true);
							AnalyticsManager.LogEvent ("UI:Settings:FAQ");
						}
					} else {
						AchievementManager.ShowAchievementsViewController ();
						AnalyticsManager.LogEvent ("UI:Settings:Achievements");
					}
				} else {
					// The language picker's current item name is used directly as the language
					// code.
					ChangeLanguage (((CircleButton)button).currentItemName);
				}
			} else {
                this.dataManager.isMusicEnabled = !this.dataManager.isMusicEnabled;
                if (CheatManager.Instance != null)
                {
                    CheatManager.Instance.SetCMDCodeA ();
                }
			}
		} else {
            this.dataManager.isSoundEnabled = !this.dataManager.isSoundEnabled;
            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.SetCMDCodeB ();
            }
		}
	}

    private void CDKeyCallBack (string backMsg)
    {
        Popup popup = PopupManager.CreateCDKeyReward(backMsg);
        popup.Show(true, true);
    }

	/// <summary>
	/// The code is set first, so listeners of LanguageChanged, including OnLanguageChanged here,
	/// translate with the new language.
	/// </summary>
	void ChangeLanguage (string languageCode) {
		LocalizationManager.CurrentLanguageCode = languageCode;
		EventManager.LanguageChanged ();
	}

	void ContactUs () {
		
	}

	/// <summary>
	/// Applies the chosen preset by name; picking High also opens a reminder popup with no popup
	/// title.
	/// </summary>
	void QualityButtonPressed() {
		string selectedOption = buttonQuality.currentItemName;
		QualityManager.SetQuality (selectedOption);

		if (selectedOption == QualityManager.QualityPreset.High.ToString ()) {
			string title = LocalizationManager.GetTermTranslation ("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TITLE");
			string content = LocalizationManager.GetTermTranslation ("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TEXT");
			string btnName = LocalizationManager.GetTermTranslation ("BUTTON/OK");
			
			ShowTextInfoPopup (null, title, content, btnName);
		}
	}

	void BatterySaveButtonPressed() {
		string selectedOption = buttonBatterySaveMode.currentItemName;
		// The option counts as on only when its name equals the string that
		// Ixtefen.Utils.ConvertToString produces for true.
		bool batterySaveMode = (selectedOption == Ixtefen.Utils.ConvertToString (true));

		QualityManager.SetBatterySaveMode (batterySaveMode, true);
	}

	void OnUserChanged(string playerId, UserData userData) {
		UpdateUserLabel ();
	}

	void OnLanguageChanged() {
		UpdateTexts ();
	}

	void ShowTextInfoPopup(string popupTitle, string textTitle, string text, string buttonText)
	{
		Popup popup = PopupManager.CreateTextInfo (popupTitle, textTitle, text, buttonText, true);
		popup.Show (true, true);
	}

	/// <summary>
	/// buttonBatterySaveMode is not touched here; its container is hidden in Init.
	/// </summary>
	public override void OnButtonStatusChanged(bool enabled) {
		buttonSound.isActive = enabled;
		buttonMusic.isActive = enabled;
		buttonLangugage.isActive = enabled;
		buttonAchievements.isActive = enabled;
		buttonFAQ.isActive = enabled;
		buttonAbout.isActive = enabled;
		buttonFacebook.isActive = enabled;
		buttonQuality.isActive = enabled;
        buttonHelp.isActive = enabled;
	}

	/// <summary>
	/// On entry the label is hidden again through SetLabelUserIDActive, so UpdateUserLabel returns
	/// without writing.
	/// </summary>
	public override void OnEnterScreen() {
		base.OnEnterScreen ();
		SetLabelUserIDActive (true);
		UpdateUserLabel ();
	}

	public override void OnWillExitScreen() {
		base.OnWillExitScreen ();
		SetLabelUserIDActive (false);
	}

    private void SetLabelUserIDActive(bool index)
    {
        labelUserID.gameObject.SetActive(false);
    }

	/// <summary>
	/// Logs one event for each setting that differs from the Init snapshot. For example, sound on
	/// at Init and off at exit logs UI:Settings:Sound: plus the converted false value. Toggling a
	/// setting twice, back to where it started, logs nothing.
	/// </summary>
	public override void OnExitScreen() {
		base.OnExitScreen ();

		bool isSoundEnabled = dataManager.isSoundEnabled;
		if (initialSoundSet != isSoundEnabled) {
			AnalyticsManager.LogEvent ("UI:Settings:Sound:" + Ixtefen.Utils.ConvertToString (isSoundEnabled));
		}

		bool isMusicEnabled = dataManager.isMusicEnabled;
		if (initialMusicSet != isMusicEnabled) {
			AnalyticsManager.LogEvent ("UI:Settings:Music:" + Ixtefen.Utils.ConvertToString (isMusicEnabled));
		}

		string newLangCode = LocalizationManager.CurrentLanguageCode;
		if (initialLangCodeSet != newLangCode) {
			AnalyticsManager.LogEvent ("UI:Settings:Language:" + newLangCode);
		}

		QualityManager.QualityPreset tNewQualityPreset = QualityManager.selectedQualityPreset;
		if (initialQualityPresetSet != tNewQualityPreset) {
			AnalyticsManager.LogEvent ("UI:Settings:Quality:" + tNewQualityPreset.ToString());
		}
	}

	public override void OnCloseButtonPressed ()
	{
		base.OnCloseButtonPressed ();

		AnalyticsManager.LogEvent ("UI:Settings:Close");
	}

	/// <summary>
	/// Subscribing on enable and removing on disable keeps one handler pair per enabled period, so
	/// re-enabling does not double the callbacks.
	/// </summary>
	void OnEnable() {
		EventManager.OnUserChanged += new EventManager.UserChangeAction (OnUserChanged);
		EventManager.OnLanguageChanged += new EventManager.SimpleAction (OnLanguageChanged);
	}

	void OnDisable() {
		UnregisterEvents ();
	}

	/// <summary>
	/// Removing a handler that is not subscribed has no effect on C# events, so this second
	/// unregistration after OnDisable changes nothing.
	/// </summary>
	void OnDestroy() {
		UnregisterEvents ();
	}

	void UnregisterEvents() {
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnLanguageChanged -= OnLanguageChanged;
	}

}
