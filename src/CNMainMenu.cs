/*
 * Runs the main menu scene. Init, called by a MenuController, lays out and labels the buttons,
 * hides the Facebook button at once, picks the login layout for the channel and sets the logo for
 * the current language. On the WeiXin channel the menu switches between a login panel and the Play
 * button; OnEnable makes WeiXinLoginDelegate and WeiXinLogoutDelegate CNAccountManager's login and
 * logout delegates. The isAutoLogin flag tells the login callback whether it is answering the
 * automatic login started here or a login the user pressed. Popup and screen-lock events share two
 * flags, so input comes back only when neither is holding it off.
 */
using UnityEngine;
using I2.Loc;
using AndroidLogStates;
using Holoville.HOTween;
using iSlash;

public class CNMainMenu : MonoBehaviour
{
	/// <summary>
	/// Set by Init. PlayGame uses it to open the map, so Init must run before Play can be pressed.
	/// </summary>
	private MenuController menuController;

	private float ax;
	/// <summary>
	/// The popup and lock handlers call SetInputEnabled(true) only when both flags are false. Each
	/// handler clears only its own flag.
	/// </summary>
	private bool isPopupLayerVisible;
	private bool isScreenLocked;

	/// <summary>
	/// Running HOTween sequence for the Facebook button's scale, or null. It is killed before a new
	/// one starts and in KillTweens, and the completion callbacks clear it.
	/// </summary>
	private Sequence facebookBtnSeq;

	#region Linked Objects
	[Header("Linked Objects")]
    public StandardButton btnPlay;
    public StandardButton btnExit;
    public FacebookButton btnFacebook;

	public Button btnMoreGame;
	public Button btnSettings;
	public Button btnAbout;
	public Button btnHelp;
	public Button btnGooglePlay;

	public SpriteRenderer logo;

	public CNMiscSpriteLib spriteLib;
	public GameObject UIRoot;

	[Header("WeiXin Component")]
	public GameObject weiXinUIComponent;
	public StandardButton buttonWeiXinLogin;
	public StandardButton buttonQQLogin;
	public StandardButton buttonGuestLogin;
	#endregion

    /// <summary>
    /// Mirrors the buttons' isActive state. SetInputEnabled returns early when asked for the value
    /// it already holds.
    /// </summary>
    private bool inputEnabled = true;
    /// <summary>
    /// Starts true so the HideFacebookButton(false) call in Init gets past its early return and
    /// really hides the button.
    /// </summary>
    private bool facebookButtonVisible = true;

	/// <summary>
	/// Set by MainMenuAutoLogin and cleared after the next login callback. While it is set, that
	/// callback goes to AutoLoginUpdate instead of NormalLoginUpdate.
	/// </summary>
	private bool isAutoLogin = false;

	#region Settings
	[Header("Settings")]
    public float accelerationLimit = 0.5f;
    public float accelerometerFilteringFactor = 0.3f;
	/// <summary>
	/// Seconds SetCoverOnIOS waits before it invokes PlayGame.
	/// </summary>
	private float coverStayTime = 5;
	#endregion

	#region Unity lifecycle
	private void Awake()
    {
		
	}

	#endregion

	#region Public
    public void Init(MenuController aMenuController)
    {
        // Must be assigned before any button press can reach PlayGame.
        menuController = aMenuController;

		InitScene();
	
		HideFacebookButton(false);

		MainMenuButtonAndLoginEntry();

		// 设置 Logo 图标
		SetLogoWithCurrentLanguage();

		SceneController.sceneArguments = null;
	}
	#endregion

	#region Setup Cover on iOS 5sec for show company logo.
	private void SetCoverOnIOS()
	{
		// Hides the whole menu UI. Invoke finds PlayGame by its method name string, so renaming
		// PlayGame would break this call.
		UIRoot.SetActive(false);
		Invoke("PlayGame",coverStayTime);
	}
	#endregion

	#region Setup main menu
    private void InitScene()
    {
		float cameraWidth = Device.orthoScreenWidth;
		float padX = cameraWidth * 0.5f;

		// Applies the current quality settings once here; later changes arrive through
		// OnQualitySettingsChanged.
		SetQuality(QualityManager.qualitySettings);
    	btnFacebook.SetAsConnectButton();

		// 设定每个按钮的位置
		UpdateButtons();
		// 设置每个按钮的文本信息
		UpdateTexts();
		// 显示游戏公告
		ShowGameNotice();
	}

	private void ShowGameNotice()
	{
		// The notice shows only on the WeiXin channel and only while DataManager reports it is
		// due. AddUserLaunchTime then records the launch.
		if (!CNUIShowHelper.isWeiXinChannel) return;
		if (!DataManager.Instance.isWeiXinNoticeNeedShow) return;

		Popup popup = PopupManager.CreateWeiXinNotice();
		popup.Show(true, true);
		
		// 更改第一次统计状态
		DataManager.Instance.AddUserLaunchTime();
	}

    private void SetLogoWithCurrentLanguage()
	{
		string lang = LocalizationManager.CurrentLanguage;
		
		// Compares exact language names from the localization manager. Both Chinese names get the
		// simplified logo and Chinese (Traditional) gets its own. Any other name, including an
		// unknown one, falls back to the English logo.
		if(lang == "Chinese (Simplified)" || lang == "Chinese")
		{
			logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo CN");
		}
		else if(lang == "Chinese (Traditional)")
		{
			logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo CN TW");
		}
		else
		{
			logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo EN");
		}
	}

	private void UpdateButtons()
	{
		// Half the orthographic width minus the margin gives the x of the usable edge. Each button
		// is then moved so its outer side touches that edge; only x changes. Example: width 10 and
		// margin 0.5 give outerEdgeX 4.5, so a button 1 wide sits at x -4.0 on the left or 4.0 on
		// the right.
		float outerEdgeX = Device.orthoScreenWidth * 0.5f - Config.uiContentMargin;
		
		//Help Button
		Vector3 buttonPos = btnHelp.transform.position;
		buttonPos.x = -outerEdgeX + btnHelp.size.x*0.5f;
		btnHelp.transform.position = buttonPos;

		// Setting Button
		buttonPos = btnSettings.transform.position;
		buttonPos.x = outerEdgeX - btnSettings.size.x*0.5f;
		btnSettings.transform.position = buttonPos;

		// About Button
		buttonPos = btnAbout.transform.position;
		buttonPos.x = -outerEdgeX + btnAbout.size.x*0.5f;
		btnAbout.transform.position = buttonPos;

		// More Game Button
		buttonPos = btnMoreGame.transform.position;
		buttonPos.x = outerEdgeX - btnMoreGame.size.x*0.5f;
		btnMoreGame.transform.position = buttonPos;

		//GooglePlay GameServiceLoginButton
		btnGooglePlay.gameObject.SetActive(false);
	}

	private void UpdateTexts()
	{
		btnPlay.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY");
    	btnExit.text = LocalizationManager.GetTermTranslation("BUTTON/QUIT");

		// Login button texts are set only on the WeiXin channel. This method also runs again
		// whenever the language changes.
		if(!CNUIShowHelper.isWeiXinChannel) return;

		buttonWeiXinLogin.text 	= LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_WITH_WEICHAT");
		buttonQQLogin.text 		= LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_WITH_QQ");
		buttonGuestLogin.text 	= LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/LOGIN_WITH_GUEST");
	}
	#endregion

	#region Process user action when button was pressed
	/// <summary>
	/// Calls the methods bellow when buttons are pressed.
	/// </summary>
	private void On_ButtonUp(Button button)
    {
		// A null button keeps the name None, which matches no case, so nothing happens. Any other
		// unmatched name is ignored the same way.
		string buttonName = "None";

		if(button != null)
		{	
			buttonName = button.buttonName;
		}

        // Buttons are told apart by their buttonName string, not by reference, so a renamed button
        // in the scene must be renamed here too.
        if (buttonName == "Play")
        {
            PlayGame();
            return;
        }

        if (buttonName == "Exit")
        {
            ExitGame();
            return;
        }

        if (buttonName == "Settings")
        {
            ShowSettings();
            return;
        }

        if (buttonName == "MoreGame")
        {
            ShowMoreGame();
            return;
        }

        if (buttonName == "Help")
        {
            ShowHelp();
            return;
        }

        if (buttonName == "About")
        {
            ShowAbout();
            return;
        }

        if (buttonName == "Facebook")
        {
            LoginFacebook();
            return;
        }

        if (buttonName == "GooglePlay")
        {
        	LoginGooglePlay();
            return;
        }

		// 微信登录 UI-Button
		if(buttonName == "WeiXin Login")
		{
			// Starts a login of the chosen type. OnEnable set loginDelegate to
			// WeiXinLoginDelegate; unless an automatic login is still pending, that path goes to
			// NormalLoginUpdate.
			CNAccountManager.UserLogin(LoginType.WeiXin);
			return;
		}

		if(buttonName == "QQ Login")
		{
			CNAccountManager.UserLogin(LoginType.QQ);
			return;
		}

		if(buttonName == "Guest Login")
		{
			CNAccountManager.UserLogin(LoginType.Guest);
			return;
		}
	}
	#endregion

	#region Main Menu UI - Entry in WeChat Channel
	// 设置输入使用性
	private void SetInputEnabled(bool enabled)
	{
		// Returning on an unchanged value avoids rewriting every button's isActive on repeated
		// popup or lock events.
		if(inputEnabled == enabled) { return; }

		inputEnabled = enabled;

		btnPlay.isActive 		= enabled;
		btnExit.isActive 		= enabled;
		btnSettings.isActive 	= enabled;
		btnFacebook.isActive 	= enabled;

		// Only the button group shown for the current channel is toggled. More Game is toggled
		// only when isShowBtnMoreGame allows it to be shown.
		if(!CNUIShowHelper.isWeiXinChannel)
		{
			if(isShowBtnMoreGame) btnMoreGame.isActive = enabled;
			btnAbout.isActive 	= enabled;
			btnHelp.isActive 	= enabled;
		}
		else
		{
			buttonWeiXinLogin.isActive  = enabled;	
			buttonQQLogin.isActive 		= enabled;
			buttonGuestLogin.isActive 	= enabled;
		}
	}

	// 设置 主游戏页面的 登录样式与登录组件设定对象：WeiXin、YiXin、MZ、DownJoy、QQ、Fake
	private void MainMenuButtonAndLoginEntry()
	{
		// 主游戏界面数据组件设定入口
		WeixinComponentAndLoginEntry();

		// The WeiXin channel hides More Game, About and Help. Other channels show More Game
		// according to isShowBtnMoreGame. Settings is shown in both cases.
		if(!CNUIShowHelper.isWeiXinChannel)
		{
			// 一般游戏渠道
			btnMoreGame.gameObject.SetActive(isShowBtnMoreGame);
			btnSettings.gameObject.SetActive(true);
		}
		else
		{
			btnMoreGame.gameObject.SetActive(false);
			btnAbout.gameObject.SetActive(false);
			btnHelp.gameObject.SetActive(false);
			btnSettings.gameObject.SetActive(true);
		}
	}

	private void WeixinComponentAndLoginEntry()
	{
		// If an automatic login already happened, or the channel is not WeiXin, the layout follows
		// the current account state. Otherwise an automatic login is started here.
		if(CNAccountManager.hadAutoLogin || !CNUIShowHelper.isWeiXinChannel)
		{
			// 非微信渠道（vivo、huawei）
			SetWeixinComponentEntry();
			// 在自动登录的情况下，不确定玩家是否完成激活，需要设置登录组件和财产入口的不可见
			// 版本更新，应用启动后，已经自动登录了
		}
		else
		{
			MainMenuAutoLogin();
		}
	}

	private void MainMenuAutoLogin()
	{
		if(!CNUIShowHelper.isWeiXinChannel) { return; }

		// 已经登录不需要自动登录了，微信安装渠道
		isAutoLogin = true;
		// Play, Exit and the login panel are hidden while AutoLogin runs. A false return shows the
		// login panel at once. A true return leaves the layout to the login callback, which sees
		// isAutoLogin and calls AutoLoginUpdate.
		ShowWeiXinBeforeAutoLogin();
		bool autoLoginStatus = CNAccountManager.AutoLogin();
		if(!autoLoginStatus)
		{ 
			ShowWeiXinWithLogout();
		}
	}

	// 微信登录 UI-Component
	private void SetWeixinComponentEntry()
	{
		if(!CNUIShowHelper.isWeiXinChannel) 
		{
			weiXinUIComponent.SetActive(false);
			return;
		}
		
		// An offline user gets the login panel before isLogin is even checked.
		if(CNAccountManager.isUserOffline)
		{
			ShowWeiXinWithLogout();
			return;
		}

		if(CNAccountManager.isLogin)
		{
			ShowWeiXinWithLogin();
		}
		else
		{
			ShowWeiXinWithLogout();
		}
	}

	/// <summary>
	/// One of the three layouts used by the login flow, along with ShowWeiXinWithLogout and
	/// ShowWeiXinWithLogin. This one hides everything while auto login runs; logout shows only the
	/// login panel; login shows only Play. Exit stays hidden in all three.
	/// </summary>
	private void ShowWeiXinBeforeAutoLogin()
	{
		SetObjActive(UIType.weiXinUIComponent,false);
		SetObjActive(UIType.btnPlay,false);
		SetObjActive(UIType.btnExit,false);
	}

	private void ShowWeiXinWithLogout()
	{
		SetObjActive(UIType.weiXinUIComponent,true);
		SetObjActive(UIType.btnPlay,false);
		SetObjActive(UIType.btnExit,false);
	}

	private void ShowWeiXinWithLogin()
	{
		SetObjActive(UIType.weiXinUIComponent,false);
		SetObjActive(UIType.btnPlay,true);
		SetObjActive(UIType.btnExit,false);
	}

	private enum UIType{ weiXinUIComponent, btnPlay, btnExit }
	/// <summary>
	/// The null checks let this run even when a linked object is not assigned. showIndex is the
	/// active state to apply.
	/// </summary>
	private void SetObjActive(UIType type, bool showIndex)
	{
		switch (type)
		{
			case UIType.weiXinUIComponent:	if(weiXinUIComponent != null)weiXinUIComponent.SetActive(showIndex); break;
			case UIType.btnPlay:			if(btnPlay != null)	btnPlay.gameObject.SetActive(showIndex);		 break;
			case UIType.btnExit:			if(btnExit != null)	btnExit.gameObject.SetActive(showIndex);		 break;
			default: break;
		}
	}

	private void WeiXinLoginDelegate(LoginStates state, GameUserVO user)
	{	
		Debug.LogWarning("1q84 WeiXinLoginDelegate 001 state>>>>" + state + "<<<<<\nuser>>>>" + user + "<<<<\nuser.playedId>>>>" + user.playedId + "<<<<<<<<<<");

		UpdateUserAndUI(state, user);
	}

	// 更新玩家对象数据和 UI 状态 WeiXin
	private void UpdateUserAndUI(LoginStates state, GameUserVO user)
	{
		// The login type is updated for every state, success or failure, before the UI branches.
		CNAccountManager.UpdateLoginType(state);

		// isAutoLogin is cleared after its first callback, so any later callback goes to
		// NormalLoginUpdate.
		if(isAutoLogin) 	// 处理自动登录
		{
			AutoLoginUpdate(state, user);
			isAutoLogin = false;
		}
		else				// 处理用户登录 || 界面激活式登录
		{
			NormalLoginUpdate(state, user);
		}
	}

	// 自动登录更新
	private void AutoLoginUpdate(LoginStates state, GameUserVO user)
	{
		// 设置微信游戏区域的样式, 根据登录状态切换登录样式与财产展示样式
		SetWeixinComponentEntry();

		// The layout is refreshed for any state. Player data is switched and the login event
		// raised only on success.
		if(state != LoginStates.Success) { return; }

		// 这里激活属于用户的数据
		CNAccountManager.Instance.SwitchLocalPlayer(user.playedId);

		EventManager.WeiXinAccountUserLogin();
	}

	// 普通激活登录的回调处理更新
	private void NormalLoginUpdate(LoginStates state, GameUserVO user)
	{
		// A failed manual login leaves the layout as it is, so the login panel stays visible.
		if(state != LoginStates.Success) 
		{ 
			return;
		}

		// Unlike AutoLoginUpdate, the login event is raised before SwitchLocalPlayer, and the
		// layout changes last.
		EventManager.WeiXinAccountUserLogin();

		// 切换玩家数据到用户，（用户参与预玩，需要将玩家预玩的数据激活为用户数据）
		CNAccountManager.Instance.SwitchLocalPlayer(user.playedId);

		// 显示微信登录效果后的界面表现组件
		ShowWeiXinWithLogin();
	}

	// 更新本地玩家对象数据和 UI 状态 WeiXin
	private void WeiXinLogoutDelegate(LogoutStates state)
	{
		// The logout state is not checked; every logout result shows the login panel.
		ShowWeiXinWithLogout();
	}
	#endregion

	#region Application Exit & Back
	private void PlayGame()
	{
		// 检查是否是老玩家数据格式升级
		DataManager.Instance.CheckAndUpdateGameData();
	  	// The data check runs first, so the map opens on data that has already gone through
	  	// CheckAndUpdateGameData.
	  	menuController.ShowMap(-1, false, MapMenu.ShowReason.PlayerStartsGame);
	}

	private void ExitGame()
	{
		MainController.OnExitGame();
	}
	#endregion

	#region Other Buttons
	private void ShowSettings()
	{
		Popup popup = PopupManager.CreateSettings("Home");
		popup.Show(true, true);
	}

	private void ShowMoreGame()
	{
		// 增加社会化推广链接按钮
		Yodo1SDK.ShowMoreGames();
	}

	private void ShowHelp()
	{
		Popup popup = PopupManager.CreateHelp();
		popup.Show(true, true);
	}

	private void ShowAbout()
	{
		Popup popup = PopupManager.CreateAbout();
		popup.Show(true, true);
	}

	#endregion

	#region Game Service callbacks
	private void LoginFacebook()
	{
		AnalyticsManager.LogEvent("Social:Facebook:Connect:Home");
	}

	private void LoginGooglePlay()
	{
		// When the service later raises OnGameServiceLoggedIn, OnGameServiceLoggedIn re-runs
		// UpdateButtons.
		AchievementManager.GooglePlayLogin();
		AnalyticsManager.LogEvent("Social:GooglePlay:Connect:Home");
	}

	private void ShowFacebookButton(bool withAnimation = true)
	{
		// The early return when already visible stops repeated calls from restarting the
		// animation.
		if(facebookButtonVisible == true)
		{
			return;
		}

		facebookButtonVisible = true;
		btnFacebook.isActive = true;
		btnFacebook.gameObject.SetActive(true);

		// Any running show or hide sequence is killed first, so the two animations never drive the
		// scale at the same time.
		if(facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}

		Transform target = btnFacebook.transform;

		if(withAnimation == true)
		{
			// Starts at zero, grows to 1.2 in 0.25 s, then settles to 1 in another 0.25 s, 0.5 s
			// in total. The tweens are appended so they run one after the other.
			target.localScale = Vector3.zero;

			Tweener tw1 = HOTween.To(target, 0.25f, new TweenParms()
				.Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f))
				.Ease(EaseType.Linear));

			Tweener tw2 = HOTween.To(target, 0.25f, new TweenParms()
				.Prop("localScale", Vector3.one)
				.Ease(EaseType.Linear));

			facebookBtnSeq = new Sequence(new SequenceParms()
				.OnComplete(OnFacebookShowAnimDidFinish));

			facebookBtnSeq.Append(tw1);
			facebookBtnSeq.Append(tw2);

			facebookBtnSeq.Play();
		}
		else
		{
			target.localScale = Vector3.one;
		}
	}

	private void OnFacebookShowAnimDidFinish()
	{
		// Clearing the handle lets KillTweens and later show or hide calls see that nothing is
		// running.
		facebookBtnSeq = null;
	}

	private void HideFacebookButton(bool withAnimation = true)
	{
		if(facebookButtonVisible == false)
		{
			return;
		}

		// The flag flips at once, so a ShowFacebookButton call during the hide animation is not
		// skipped and kills this sequence.
		facebookButtonVisible = false;

		if(facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}

		if(withAnimation == true)
		{
			// Input is turned off before the shrink starts. The object is deactivated only in
			// OnFacebookHideAnimDidFinish, after the scale reaches zero.
			btnFacebook.isActive = false;
			Transform target = btnFacebook.transform;

			Tweener tw1 = HOTween.To(target, 0.25f, new TweenParms()
				.Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f))
				.Ease(EaseType.Linear));

			Tweener tw2 = HOTween.To(target, 0.25f, new TweenParms()
				.Prop("localScale", Vector3.zero)
				.Ease(EaseType.Linear));

			facebookBtnSeq = new Sequence(new SequenceParms()
				.OnComplete(OnFacebookHideAnimDidFinish));

			facebookBtnSeq.Append(tw1);
			facebookBtnSeq.Append(tw2);

			facebookBtnSeq.Play();
		}
		else
		{
			// Without animation the object is deactivated at once and its scale is left unchanged.
			btnFacebook.gameObject.SetActive(false);
		}
	}

	private void OnFacebookHideAnimDidFinish()
	{
		// Runs when the hide sequence completes. It clears the handle, then deactivates the button
		// now that it has shrunk to zero.
		facebookBtnSeq = null;

		btnFacebook.gameObject.SetActive(false);
	}

	private void OnFacebookStatusChange(bool status)
	{
		// Both Facebook events lead here and hide the button whatever the status value is.
		HideFacebookButton(true);
	}
	#endregion

	#region Event handlers
	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;

		SetInputEnabled(false);
	}

	private void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;

        // Input comes back only if the screen lock is not also holding it off. ScreenUnlock
        // applies the same rule with the popup flag.
        if (isScreenLocked == false)
        {
    		SetInputEnabled(true);
        }
    }

    private void ScreenLock()
    {
        isScreenLocked = true;

        SetInputEnabled(false);
    }
    
    private void ScreenUnlock()
    {
        isScreenLocked = false;

        // Mirror of OnPopupLayerInvisible: unlocking alone does not re-enable input while a popup
        // is still open.
        if (isPopupLayerVisible == false)
        {
            SetInputEnabled(true);
        }
    }
		
	private void OnQualitySettingsChanged(QualityManager.QualityLevelSettings settings)
	{
        SetQuality(settings);
	}
    
    private void SetQuality(QualityManager.QualityLevelSettings qualitySettings)
    {
        QualityManager.QualityLevel particleQuality = qualitySettings.particleQuality;

        switch (particleQuality)
        {
            case QualityManager.QualityLevel.Low:
                break;
                
            case QualityManager.QualityLevel.Medium:
                break;

            case QualityManager.QualityLevel.High:
                break;
        }
    }

	#endregion

	#region Application lifecycle
	private void KillTweens()
	{
		// Stops the Facebook sequence so no tween keeps driving the button's transform once the
		// menu is disabled or destroyed.
		if(facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}
	}

    private void OnLanguageChanged()
    {
    	// Only the Play, Exit and login texts are refreshed; the logo keeps the sprite chosen in
    	// Init.
    	UpdateTexts();
    }

    private void OnPhysicalBackButtonPressed()
    {
		// While a popup is visible this handler ignores the back button; otherwise it exits the
		// game.
		if(isPopupLayerVisible)return;

		ExitGame();
    }

	private void OnGameServiceLoggedIn()
	{
		// Button positions are recomputed after a game service login.
		UpdateButtons();
	}
	#endregion

	#region MonoBehaviour lifecycle

	private void OnEnable()
	{
		// UnregisterEvents mirrors these subscriptions and runs on both disable and destroy.
		// Removing a handler that is not subscribed does nothing, so the second call has no
		// effect.
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnQualitySettingsChanged += OnQualitySettingsChanged;
    	EventManager.OnLanguageChanged += OnLanguageChanged;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		
		GSEventManager.OnScreenLock += ScreenLock;
		GSEventManager.OnScreenUnlock += ScreenUnlock;
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
		
		AchievementManager.OnGameServiceLoggedIn += OnGameServiceLoggedIn;

		// 微信登录组件数据与 View 设定
		CNAccountManager.loginDelegate	 = WeiXinLoginDelegate;
		CNAccountManager.logoutDelegate	 = WeiXinLogoutDelegate;
		
		EventManager.OnUserLogout += OnUserLogout;
	}
	
	private void OnDisable()
	{
		KillTweens();
		UnregisterEvents();
	}

	private void OnDestroy()
	{
		KillTweens();
		UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnQualitySettingsChanged -= OnQualitySettingsChanged;
    	EventManager.OnLanguageChanged -= OnLanguageChanged;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		
		GSEventManager.OnScreenLock -= ScreenLock;
		GSEventManager.OnScreenUnlock -= ScreenUnlock;
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
		
		AchievementManager.OnGameServiceLoggedIn -= OnGameServiceLoggedIn;

		EventManager.OnUserLogout -= OnUserLogout;
	}

	private void OnUserLogout() 
	{
		ShowWeiXinWithLogout();
	}

	private bool isShowBtnMoreGame { get{ 
		// Off Android, More Game is always shown. On Android it is shown only for the main
		// channel, and never when the publish channel code is CU.
		if(!CNUIShowHelper.IsAndroidPlatform) return true;

		bool getValue = CNUIShowHelper.IsAndroidMainChannel;
		// 如果是中国联通的计费渠道则不 展示 更多游戏按钮
		if(Yodo1SDK.publishChannelCode == PublishChannelCode.CU) 
		{
			getValue = false;
		}

		return getValue;
	}}
	
	#endregion
	
}
