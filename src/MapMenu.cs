/*
 * Drives the level-selection map screen. Each public ShowMap call decides whether the ninja-unlock
 * popup, a just-unlocked special event or a news popup takes priority, lays out the corner
 * buttons, and shows either the main map or a special-event map instantiated from a prefab. It
 * then requests an ad for the show reason. The private ShowMap overload picks the map, records the
 * selected level set and mode in DataManager, and ends in OnMapReady, which either fires a pending
 * news popup or re-enables input. Input is switched through SetInputEnabled by the show flow,
 * popup-layer events and map-action events, and global events are only handled between OnEnable
 * and OnDisable.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;

public class MapMenu : MonoBehaviour 
{
	/// <summary>
	/// The order None &lt; WillOpen &lt; Fired matters: OnNewsDataUpdated tests status &gt;=
	/// WillOpen to treat both a pending and a fired news popup as busy.
	/// </summary>
	private enum PopupOpenStatus { None, WillOpen, Fired };
	/// <summary>
	/// OnLevelCompleted and OnLevelFailed share the underlying values of PlayerCompleteLevel and
	/// PlayerQuitLevel, so a comparison against either name matches the same show reason.
	/// </summary>
	public enum ShowReason { PlayerStartsGame, PlayerCompleteLevel, PlayerQuitLevel, OnLevelCompleted = PlayerCompleteLevel, OnLevelFailed = PlayerQuitLevel };

	private DataManager dataManager;
	/// <summary>
	/// Cleared at the start of each public ShowMap and set in OnMapReady; OnNewsDataUpdated uses it
	/// to choose between opening news now and deferring it to OnMapReady.
	/// </summary>
	private bool isMapReady = false;
	/// <summary>
	/// Guards mainMap.InitMap so it runs once per component lifetime; later shows only call SetMap
	/// or ChangeLevelMode.
	/// </summary>
	private bool isMainMapInited = false;
	/// <summary>
	/// At most one special-event map instance is kept, parented under this object; ShowMap destroys
	/// it when a different event set is requested.
	/// </summary>
	private EventMap eventMap = null;
	private TutorialMapNinjaMode ninjaModeTutorial = null;
	private TutorialMapFirstLevel firstLevelTutorial = null;
	/// <summary>
	/// Set when the ninja-unlock flow or the first-level tutorial starts. While true, OnMapReady
	/// leaves input disabled, news is not queued and the ninja mode button is created locked.
	/// </summary>
	private bool _isTutorialModeEnabled = false;

	public bool isTutorialModeEnabled { get { return _isTutorialModeEnabled; } }

	
	/// <summary>
	/// Mirrors the last value passed to SetInputEnabled; the physical back button is ignored while
	/// it is false.
	/// </summary>
	private  bool isInputEnabled = true;
	
	
	/// <summary>
	/// Prevents CheckCollectedEnergy from starting a second animation while one is running; cleared
	/// by the animation's finish callback.
	/// </summary>
	private bool isCollectedEnergyAnimPlaying = false;
	
	private bool isPopupLayerVisible = false;
	private PopupOpenStatus starterPackPopupOpenStatus = PopupOpenStatus.None;
	private PopupOpenStatus newsPopupOpenStatus = PopupOpenStatus.None;
	/// <summary>
	/// Only ever set to true, so once news has been shown, OnNewsDataUpdated opens no further news
	/// popup during this component's lifetime.
	/// </summary>
	private bool isAnyNewsShowed = false;
	/// <summary>
	/// Set to the inverse of the final allowPopupAtStart, so late news updates may open a popup
	/// only on shows where the map itself was not allowed to open one at start.
	/// </summary>
	private bool canOpensNewsPopupInIdle = false;
	
	/// <summary>
	/// The set and mode currently on screen. ShowMap compares against them to skip a full rebuild,
	/// and OnLevelModeButtonUp uses them to ignore taps on the mode already shown.
	/// </summary>
	private string selectedLevelSetName;
	private LevelMode selectedLevelMode;
	
	[Header("Linked Objects")]
	public AssetManager assetManager;
	public Dashboard dashboard;
	public MenuController menuController;
	public Map mainMap;	
	public Button btnSettings;
	public LevelModeButtonController levelModeButtonCtrl;
	public CNSideButtonController sideButtonCtrl;
	
	[Header("Sprites")]
	public Sprite spriteCasualLevelButtonOn;
	public Sprite spriteCasualLevelButtonOff;
	public Sprite spriteNinjaLevelButtonOn;
	public Sprite spriteNinjaLevelButtonOff;
	
	[Header("Prefab")]
	public GameObject eventMapPrefab;
	public Button btnHome;
	public Button btnShop;
	public Button btnStarterPack;
    public Button btnAdVideo;
    public Button btnGMG;
    public FriendInviteButton btnSNS;

	public CNStarterPackButton cnStarterPackButton;
	public CNShopButton        cnShopButton;
	public CNButtonAdVideo     cnButtonAdVideo;
    /// <summary>
    /// Names of active events whose minLevel equals the just-unlocked main level, recomputed on
    /// every public ShowMap; null or empty when none apply.
    /// </summary>
    private List<string>               unlockedSpecialEvents = null;

    public Tip tip3;

    static private bool welcomeSocialPopupCheckedAtThisSession = false;

	/// <summary>
	/// Runs once when the component loads. It optionally reloads game data, registers OnMapReady as
	/// the main map's ready callback, reports the current level of both modes, and performs a
	/// one-time roadblock check.
	/// </summary>
	private void Awake()//Map menu 第一次出现的时候加载的内容 
	{
		dataManager = DataManager.Instance;
		// The reload happens only in player builds, and only when the config flag asks for data
		// stored in documents.
		if (iSlash.Config.LOAD_DATA_FROM_DOCUMENTS && !Application.isEditor)
		{
			dataManager.UpdateGameData();
		}
		
		// The main map receives this object and the method name OnMapReady as its ready callback,
		// so renaming OnMapReady would break the link silently.
		mainMap.SetMapReadyCallback(gameObject, "OnMapReady");


		Yodo1SDK.EventUserLevelId(dataManager.GetCurrentLevel(Level.mainLevelSetName,LevelMode.Casual));
		//熊猫的
        Dictionary<string, string> eventParameters = new Dictionary<string, string>();
        eventParameters.Add("Panda", dataManager.GetCurrentLevel(Level.mainLevelSetName,LevelMode.Casual).ToString());
        AnalyzeManager.SendAnalyzeWithEachDay("User_Level_Panda", eventParameters);
        //功夫的
        eventParameters.Clear();
        eventParameters.Add("Master", dataManager.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Ninja).ToString());
        AnalyzeManager.SendAnalyzeWithEachDay("User_Level_Master", eventParameters);

		btnGMG.gameObject.SetActive(false);

		// GetInt returns 0 for a missing key, so this block runs once per install and then stores
		// 1. It relocks roadblock R1 in casual mode only if the player is below both thresholds.
		// Example: with R1 needing 30 stars at level 20, a player with 25 stars at level 15 is
		// relocked, but one with 25 stars at level 22 is not.
		int hasSetPlayerData = PlayerPrefs.GetInt ("1.1.0");
		if (hasSetPlayerData == 0) {
			PlayerPrefs.SetInt ("1.1.0" , 1);
			Debug.LogError(dataManager.GetStarsAmount(LevelMode.Casual) + " " + dataManager.GetRoadblockSettings("R1").stars);
			if ((dataManager.GetStarsAmount (LevelMode.Casual) < dataManager.GetRoadblockSettings ("R1").stars) && (dataManager.GetCurrentLevel (Level.mainLevelSetName, LevelMode.Casual) < dataManager.GetRoadblockSettings ("R1").level)) {
				dataManager.userData.ReLockRoadblock (LevelMode.Casual, "R1", true);
			}
		}
        StartGameCustome();

        DPlusEventManager.Instance.SetOpenTime();
	}

    /// <summary>
    /// Runs its body only on the first menu entry, tracked by a DataManager flag. It reports the
    /// time since startup, bucketed into 10-second ranges. Example: Time.time 37.4 gives time = 3
    /// and the label "Time_30-40".
    /// </summary>
    void StartGameCustome()
    {
        if (!dataManager.isFirstTimeInMenu)
        {
            dataManager.isFirstTimeInMenu = true;
            Debug.LogWarning("Time.time= "+ Time.time);
            System.Collections.Generic.Dictionary<string, string> eventParameters = new System.Collections.Generic.Dictionary<string, string>();
            int time = (int)(Time.time / 10);
            eventParameters.Add("Time", "Time_" + (time * 10) + "-" + ((time + 1) * 10));
            Debug.LogWarning("Time_" + (time * 10) + "-" + ((time + 1) * 10));
            Yodo1SDK.CustomEvent("State_Cost_Time", eventParameters);

        }
    }

	/// <summary>
	/// Entry point for showing the map. The checks run in priority order: ninja-unlock popup, then
	/// just-unlocked special events, then news. Each one that applies suppresses the map's own
	/// start popup, and tutorial mode or a special event also blocks news.
	/// </summary>
	public void ShowMap(int levelToShow, bool allowPopupAtStart, ShowReason showReason)
	{
		isMapReady = false;
		_isTutorialModeEnabled = false;
		unlockedSpecialEvents = GetJustUnlockedSpecialEvents();

		string levelSetName = dataManager.currentLevelSetName;
		LevelMode levelMode = dataManager.currentLevelMode;
		bool needToOpenSpeicalEvent = false;

		SetInputEnabled(false);

		// The ninja-unlock popup appears in casual mode once ninja mode is available and its
		// tutorial flag is unset. The coroutine disables input at once and opens the popup after
		// 0.5 s.
		if (levelMode == LevelMode.Casual && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja) && dataManager.isNinjaLevelsTutorialShowed == false)
		{
			StartCoroutine(ShowLevelModeUnlockedPopup(LevelMode.Ninja, 0.5f));
			_isTutorialModeEnabled = true;
			allowPopupAtStart = false;
		}

		if(unlockedSpecialEvents != null && unlockedSpecialEvents.Count > 0)
		{
			needToOpenSpeicalEvent = true;
			allowPopupAtStart = false;
		}

		if (_isTutorialModeEnabled == false && needToOpenSpeicalEvent == false)
		{
			// News is considered only when the game starts or a level is quit. Marking it WillOpen
			// defers the actual popup to OnMapReady.
			if(showReason == ShowReason.PlayerStartsGame || showReason == ShowReason.PlayerQuitLevel)
			{
				if(NewsManager.Instance.ShouldShowNews())
				{
					newsPopupOpenStatus = PopupOpenStatus.WillOpen;
					allowPopupAtStart = false;
				}
			}
		}
		
		CheckCollectedEnergy();
		ShowUI(showReason, _isTutorialModeEnabled);
		
		
		// forceInit is true so the selected map is rebuilt even when the same level set is already
		// selected.
		ShowMap(levelSetName, levelMode, levelToShow, allowPopupAtStart, true);
		// This uses allowPopupAtStart after the overrides above; the private overload receives a
		// copy and cannot change it.
		canOpensNewsPopupInIdle = !allowPopupAtStart;
		
		AdManager adManager = AdManager.Instance;
		
		// Each show reason maps to one ad location, and an ad appears only if the ad manager
		// agrees for that location.
		if (showReason == ShowReason.PlayerStartsGame)
		{
			if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.Map))
			{
				adManager.ShowAdInLocation(AdManager.AdLocation.Map);
			}
		}
		else if (showReason == ShowReason.PlayerCompleteLevel)
		{
			if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelComplete))
			{
				adManager.ShowAdInLocation(AdManager.AdLocation.LevelComplete);
			}
		}
		else if (showReason == ShowReason.PlayerQuitLevel)
		{
			if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelQuit))
			{
				adManager.ShowAdInLocation(AdManager.AdLocation.LevelQuit);
			}
		}
		
		// Buttons animate in only when coming from game start; other reasons place them
		// immediately.
		UpdateLevelModeButtons(showReason == ShowReason.PlayerStartsGame);
		
		// This runs after ShowUI, whose layout deactivates the SNS button, so this line decides
		// the button's final visibility.
		btnSNS.gameObject.SetActive(KTManager.IsKTEnabled);
		
		//弹出新手引导
		if (dataManager.playLevelOneFirstCount == 0 && !dataManager.IsLevelFinished(Level.mainLevelSetName,LevelMode.Casual, 1) ) {
			StartFirstLevelTutorial ();
		}
		
	}//主地图开始
	
	//初始化传入的levelmode 初始化地图
	/// <summary>
	/// Shows the map.
	/// </summary>
	/// <returns><c>true</c>, if map was shown, <c>false</c> otherwise.</returns>
	/// <param name="levelSetName">Level set name.</param>
	/// <param name="levelMode">Level mode.</param>
	/// <param name="levelToShow">Level to show.</param>
	/// <param name="allowPopupAtStart">If set to <c>true</c> allow popup at start.</param>
	/// <param name="forceInit">If set to <c>true</c> force init.</param>
	private bool ShowMap(string levelSetName, LevelMode levelMode, int levelToShow, bool allowPopupAtStart, bool forceInit = false)
	{
		// openNewLevel becomes true when the requested event map could not be created. In that
		// case the selection is not written back and the method returns false.
		bool openNewLevel = false;
		
		// A full rebuild runs when forced or when the level set changes; otherwise only the mode
		// of the current map is switched below.
		if(forceInit || selectedLevelSetName != levelSetName)
		{
			if(levelSetName != Level.mainLevelSetName)
			{
				// An event map built for a different set is destroyed before a new one is created,
				// keeping at most one instance.
				if(eventMap != null && eventMap.levelSetName != levelSetName)
				{
					Destroy(eventMap.gameObject);
					eventMap = null;
				}
				
				if(eventMap == null)
				{
					eventMap = CreateSpecialEventMap(levelSetName, levelMode);
				}
				else
				{
					eventMap.gameObject.SetActive(true);
				}
				
				if(eventMap != null )
				{
					mainMap.gameObject.SetActive(false);
					eventMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
				}
				else
				{
					// If the event map cannot be built, the code falls through to the main map
					// block below in casual mode.
					levelSetName = Level.mainLevelSetName;
					levelMode = LevelMode.Casual;
					openNewLevel = true;
				}
			}
			
			if(levelSetName == Level.mainLevelSetName)
			{
				if(eventMap != null)
				{
					eventMap.gameObject.SetActive(false);
				}
				
				mainMap.gameObject.SetActive(true);
				
				// The main map is initialised once, with this menu and the asset manager; later
				// calls only reposition it with SetMap.
				if(isMainMapInited == false)
				{
					mainMap.InitMap(levelSetName, levelMode, assetManager, this);
					isMainMapInited = true;
				}
				
				mainMap.SetMap(levelMode, levelToShow, allowPopupAtStart);	
			}
		}
		else
		{
			// The level set is unchanged, so only the mode changes. For event sets, a missing map
			// is created first, and failure marks openNewLevel.
			if(levelSetName == Level.mainLevelSetName)
			{
				mainMap.ChangeLevelMode(levelMode);
			}
			else
			{
				if(eventMap == null)
				{
					eventMap = CreateSpecialEventMap(levelSetName, levelMode);
					if(eventMap == null)
					{
						openNewLevel = true;
					}
				}
				else
				{
					eventMap.ChangeLevelMode(levelMode);
				}
			}
		}
		
		if(openNewLevel == false)
		{
			// The chained assignments keep DataManager's current set and mode equal to the local
			// selection fields.
			dataManager.currentLevelSetName = selectedLevelSetName = levelSetName;
			dataManager.currentLevelMode = selectedLevelMode = levelMode;
		}
		
		// Also called synchronously here, besides being the maps' ready callback, so OnMapReady
		// can run more than once per show.
		OnMapReady();
		
		return openNewLevel == false;
	}//加载特殊活动的地图的时候也会调用
	
	/// <summary>
	/// Returns null when DataManager has no event by that name or when EventMap.Init fails; a
	/// failed instance is destroyed first.
	/// </summary>
	private EventMap CreateSpecialEventMap(string eventName, LevelMode levelMode)
	{
		SpecialEventData eventData = dataManager.GetSpecialEvent(eventName);
		
		if(eventData != null)
		{
			EventMap eventMap = Instantiate(eventMapPrefab).GetComponent<EventMap>();
			eventMap.name = "Map " + eventData.eventName;

			eventMap.transform.parent = transform;
			eventMap.transform.position = Vector3.zero;
			// The event map reports readiness to the same OnMapReady callback as the main map.
			eventMap.SetMapReadyCallback(gameObject, "OnMapReady");
			
			// The event map also receives the gradient ramp component from the main camera.
			bool success = eventMap.Init(eventData, levelMode, assetManager, this, Camera.main.GetComponent<CC_GradientRamp>());
			if(success)
			{
				return eventMap;
			}
			else
			{
				Destroy(eventMap.gameObject);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Reads the level-popup flag from the main map. If the main map is about to open a level
	/// popup, input stays disabled; in tutorial mode input is left as it is.
	/// </summary>
	private void OnMapReady()
	{
		
		bool willOpenLevelPopup = mainMap._willOpenLevelPopup;
		
		isMapReady = true;
		
		if(newsPopupOpenStatus == PopupOpenStatus.WillOpen)
		{
			// Setting Fired before the delayed coroutine stops a second OnMapReady from starting
			// another news popup; ShowNewsPopup later resets the status to None.
			newsPopupOpenStatus = PopupOpenStatus.Fired;
			StartCoroutine(ShowNewsPopup(0.5f));
			
			Debug.Log("PopupOpenStatus.WillOpen");
		}
		else if(_isTutorialModeEnabled == false)
		{
			SetInputEnabled(!willOpenLevelPopup);
			
		}

		Debug.LogWarning("OnMapReady:  " + _isTutorialModeEnabled + "openNewLevel:  " + willOpenLevelPopup);
	}
	
	#region UI
	
	private bool CanShowWelcomeSocialPopup()
	{
		return false;
	}
	
	/// <summary>
	/// Positions the level-mode control and the settings button from the orthographic screen width,
	/// hooks popup callbacks, and applies the corner-button layout.
	/// </summary>
	private void ShowUI(ShowReason reason, bool isNinjaTutorialEnabled)
	{
		bool fromMainMenu = reason == ShowReason.PlayerStartsGame;
		
		float halfScreenWidth = Device.orthoScreenWidth * 0.5f;
		float right = halfScreenWidth - iSlash.Config.uiContentMargin;
		


		Vector3 levelModeControlPos = levelModeButtonCtrl.transform.position;
		levelModeControlPos.x = halfScreenWidth;
		levelModeButtonCtrl.transform.position = levelModeControlPos;
		
		Vector3 btnSettingsPos = btnSettings.transform.position;
		// SetCNMapMenuLayout below moves btnSettings again, so its final position comes from that
		// layout.
		btnSettingsPos.x = right + btnSettings.size.x * 0.5f;
		btnSettings.transform.position = btnSettingsPos;

		// Popups opened from the dashboard or the side buttons are forwarded to PopupOpenedOnMap.
		dashboard.onPopupOpened = OnDashBoardOpenNewPopup;
		sideButtonCtrl.onPopupOpened = OnSideButtonOpenNewPopup;

		SetCNMapMenuLayout(fromMainMenu);

        UpdateSocialButtons();
	}


	
	
	/// <summary>
	/// Keeps the level-mode bar in sync. It ensures the casual and ninja buttons exist, removes
	/// event buttons whose event is no longer listed, adds buttons for active events, and finally
	/// highlights the current selection. The !withAnimation argument makes buttons appear
	/// immediately when no animation is wanted.
	/// </summary>
	private void UpdateLevelModeButtons(bool withAnimation = true)
	{
		LevelModeButton casualButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Casual);
		if(casualButton == null)
		{
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Casual, true, !withAnimation, spriteCasualLevelButtonOn, spriteCasualLevelButtonOff);
		}
		
		LevelModeButton ninjaButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja);
		if(ninjaButton == null)
		{
			// During tutorial mode the ninja button is created or kept locked even if the mode is
			// available.
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Ninja, !isTutorialModeEnabled && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja), !withAnimation, spriteNinjaLevelButtonOn, spriteNinjaLevelButtonOff);
		}
		else
		{
			ninjaButton.Unlocked(!isTutorialModeEnabled && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja));
		}
		
		List<SpecialEventData> specialEvents = dataManager.specialEvents;
		
		List<LevelModeButton> buttons = levelModeButtonCtrl.buttons;
		for(int i=0; i<buttons.Count; ++i)
		{
			LevelModeButton btn = buttons[i];
			string levelSetName = btn.levelSetName;
			// Event buttons are keyed by set name with Casual mode, which is how they are removed
			// and looked up here.
			if(levelSetName != Level.mainLevelSetName)
			{
				if(specialEvents == null || 
				   specialEvents.Find(x=>x.eventName == levelSetName) == null)
				{
					levelModeButtonCtrl.RemoveButton(levelSetName, LevelMode.Casual);
				}				
			}
		}
		if(specialEvents != null)
		{
			foreach(SpecialEventData specialEvent in specialEvents)
			{
				if (specialEvent.isActive)
				{
					string levelSetName = specialEvent.eventName;
					LevelMode levelMode = LevelMode.Casual;
					
					LevelModeButton button = levelModeButtonCtrl.GetButton(levelSetName, LevelMode.Casual);
					if(button == null) 
					{
						AssetBundle assetBundle = specialEvent.assetBundle;
						
						if(assetBundle != null)
						{
							// A button is added only if the event's asset bundle is loaded and
							// contains the "map_tab" sprite; otherwise none is added now.
							// OnSpecialEventAssetChanged reruns this method.
							Sprite spriteOn = assetBundle.LoadAsset<Sprite>("map_tab");
							
							if(spriteOn)
							{
								// The button is created locked, and needs the "map_tab_off"
								// sprite, when the event is not yet available or was just unlocked
								// on this show. Otherwise it is created unlocked and uses the on
								// sprite for both states.
								if(dataManager.IsLevelModeAvailable(levelSetName, LevelMode.Casual) == false
								   || (unlockedSpecialEvents != null && unlockedSpecialEvents.Contains(levelSetName)))
								{
									Sprite spriteOff = assetBundle.LoadAsset<Sprite>("map_tab_off");
									
									if (spriteOff)
									{
										button = levelModeButtonCtrl.AddButton(levelSetName, levelMode, 
										                                       false, !withAnimation, spriteOn, spriteOff);
									}
								}
								else
								{
									button = levelModeButtonCtrl.AddButton(levelSetName, levelMode,
									                                       true, !withAnimation, spriteOn, spriteOn);
								}
								
								if (button != null)
								{
									// The button carries the event's end time and a "new" badge
									// until the event's set has been played.
									button.SetEndTime(specialEvent.endTime);
									button.SetNewBadgeVisible(!dataManager.userData.IsLevelSetPlayed(levelSetName, levelMode));
								}
								
							}
						}
					}
				}
            }
            
        }

        levelModeButtonCtrl.SetButtonSelected(selectedLevelSetName, selectedLevelMode, withAnimation, false);
		
		if(withAnimation)
		{
			levelModeButtonCtrl.ShowButtons(true);
		}
	}
	
	/// <summary>
	/// Returns events unlocked by the level just reached, but only when the main set is current and
	/// its current level was just unlocked. Example: with current level 12 just unlocked, active
	/// events with minLevel 12 are returned. It returns an empty list when events exist but none
	/// match.
	/// </summary>
	private List<string> GetJustUnlockedSpecialEvents()
	{
		LevelMode levelMode = dataManager.currentLevelMode;
		
		if(dataManager.currentLevelSetName != Level.mainLevelSetName ||
		   dataManager.IsCurrentLevelJustUnlocked(Level.mainLevelSetName, levelMode) == false)
		{
			return null;
		}
		
		List<SpecialEventData> specialEvents = dataManager.specialEvents;
		if(specialEvents != null && specialEvents.Count > 0)
		{
			int currentLevel = dataManager.GetCurrentLevel(Level.mainLevelSetName, levelMode);
			List<string> list = new List<string>();
			
			foreach(SpecialEventData eventData in specialEvents)
			{
				if(eventData.isActive && eventData.minLevel == currentLevel)
				{
					list.Add(eventData.eventName);
				}
			}
			return list;
		}
		return null;
	}
	
	private void UpdateSocialButtons()
	{
	}
	
	#endregion
	
	
	
	#region Tutorial
	
	/// <summary>
	/// Raises the tutorial flag before the coroutine runs, so OnMapReady and UpdateLevelModeButtons
	/// already see tutorial mode.
	/// </summary>
	private void StartNinjaModeTutorial()
	{
		_isTutorialModeEnabled = true;
		StartCoroutine(StartNinjaModeTutorial(0f));
	}
	
	private IEnumerator StartNinjaModeTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		
		dashboard.SetActive(false);
		
		// All buttons were disabled just above, so this re-enables and unlocks only the ninja
		// button for the tutorial to point at.
		levelModeButtonCtrl.SetButtonActive(Level.mainLevelSetName, LevelMode.Ninja, true);
		levelModeButtonCtrl.UnlockButton(Level.mainLevelSetName, LevelMode.Ninja);
		StartCoroutine(StarterNinjaModeTutorailAction(1));
	}

	IEnumerator StarterNinjaModeTutorailAction(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The flag is set before the tutorial is built, so ShowMap will not offer the unlock popup
		// again.
		dataManager.isNinjaLevelsTutorialShowed = true;
		ninjaModeTutorial = Instantiate(assetManager.GetGameObject("Tutorial Ninja Mode")).GetComponent<TutorialMapNinjaMode>();
		ninjaModeTutorial.Init(levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja).transform.position, Camera.main);
		// If ninja mode is already current, the tutorial is stopped right away, since the player
		// has already switched.
		if(dataManager.currentLevelMode == LevelMode.Ninja)
		{
			StopNinjaModeTutorial();
		}
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
	}
	
	/// <summary>
	/// Does nothing when no ninja tutorial exists; otherwise it clears tutorial mode and hides the
	/// tutorial object.
	/// </summary>
	private void StopNinjaModeTutorial()
	{
		if(ninjaModeTutorial == null)
		{
			return;
		}
		
		_isTutorialModeEnabled = false;
		ninjaModeTutorial.Hide();
		ninjaModeTutorial = null;
		
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
	}
	
	#endregion
	#region Popup
	private void ShowLevelModeRequirementsPopup(string levelSetName, LevelMode levelMode)
	{
		Popup popup = PopupManager.CreateLevelModeRequiretments(levelSetName, levelMode);
		popup.Show();
		
		OnLevelModeOpenNewPopup (popup);
		
		
		AnalyticsManager.LogEvent("UI:Map:LevelMode:NinjaRequirementPopup");
	}
	
	/// <summary>
	/// Input is disabled before the wait so nothing can be tapped during the delay.
	/// </summary>
	private IEnumerator ShowLevelModeUnlockedPopup(LevelMode mode, float delay)
	{
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		yield return new WaitForSeconds(delay);
		
		ShowLevelModeUnlockedPopup(mode);
	}
	
	private void ShowLevelModeUnlockedPopup(LevelMode mode)
	{
		Popup popup = PopupManager.CreateLevelModeUnlocked(this, mode);
		popup.Show();
	}
	
	private void ShowMessagesPopup()
	{
	}
	
	/// <summary>
	/// Marks news as shown for the rest of this component's life and returns the status to None.
	/// </summary>
	private void ShowNewsPopup()
	{
		isAnyNewsShowed = true;
		NewsManager.Instance.ShowCurrentNews();
		newsPopupOpenStatus = PopupOpenStatus.None;
	}
	
	/// <summary>
	/// Input is disabled before the delay so nothing can be tapped while waiting for the news
	/// popup.
	/// </summary>
	private IEnumerator ShowNewsPopup(float delay)
	{
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		yield return new WaitForSeconds(delay);
		ShowNewsPopup();
	}
	

	
	private void ShowSettingsPopup()
	{
		Popup popup = PopupManager.CreateSettings("Map");
		popup.Show();

        PopupOpenedOnMap(popup);
	}
	
	private void ShowFriendInvitePopup()
	{
	}


	
	private void ShowStoreOfferPopup()
	{
		Popup popup = PopupManager.CreateStorePopup("Map", "Offers");
		popup.Show();
	}
	#endregion
	
	/// <summary>
	/// Pushes one enabled state to the level-mode buttons, every corner button, the dashboard and
	/// the main map. The event map is not included here.
	/// </summary>
	private void SetInputEnabled(bool enabled)
	{
		isInputEnabled = enabled;

		levelModeButtonCtrl.SetAllButtonsActive(enabled);

		btnSettings.isActive = btnHome.isActive = btnStarterPack.isActive = btnShop.isActive = btnAdVideo.isActive = btnGMG.isActive = btnSNS.isActive = enabled;
		dashboard.isActive = enabled;
		mainMap.SetInputEnabled(enabled);
		levelModeButtonCtrl.SetAllButtonsActive(enabled);
	}
	
	/// <summary>
	/// Dispatches on the button's name string; names not listed are ignored.
	/// </summary>
	private void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;
		if (buttonName == "Home")
		{
			ShowHomeMenu();
		}
		else if (buttonName == "Settings")
		{
			ShowSettingsPopup();
			Yodo1SDK.CustomEvent("Menu_Click_Setting",null);
		}
		else if (buttonName == "Messages")
		{
			ShowMessagesPopup();
		}
		else if (buttonName == "StoreOfferPack")
		{
			ShowStoreOfferPopup();
		} 
		else if (buttonName == "FriendInvite")
		{
			Yodo1SDK.CustomEvent("Menu_Click_KT",null);
			// The friend-invite panel opens only on iOS or Android device runtimes, and more-games
			// only on iOS; the analytics event is sent either way.
			if(KTManager.IsIOSAndroidDeviceRuntime)
			{
				KTPlay.Show();
			}
		}
		else if (buttonName == "MoreGame")
		{
			Yodo1SDK.CustomEvent("Menu_Click_GMG",null);
			if(KTManager.IsIOSDeviceRuntime)
			{
				Yodo1SDK.ShowMoreGames();
			}
		}
		
	}
	
	/// <summary>
	/// Tapping the current set and mode does nothing. An available mode clears the scene arguments
	/// and switches the map without a start popup; a locked mode opens the requirements popup
	/// instead.
	/// </summary>
	public void OnLevelModeButtonUp(string levelSetName, LevelMode levelMode)
	{
		if(selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
		{
			return;
		}
		
		if (dataManager.IsLevelModeAvailable(levelSetName, levelMode))
		{
			EventManager.LevelModeButtonUp();
			
			SceneController.sceneArguments = null;

			bool show = ShowMap(levelSetName, levelMode, -1, false);
			// Analytics, tutorial stop and button highlight happen only if the switch succeeded,
			// meaning the event map could be built.
			if(show)
			{
				if(levelMode == LevelMode.Ninja)
				{
					Yodo1SDK.CustomEvent("Menu_Master_Mode",null);
				}
				else if(levelMode == LevelMode.Casual)
				{
					Yodo1SDK.CustomEvent("Menu_Panda_Mode",null);
				}
				
				// Choosing ninja mode during the ninja tutorial completes it.
				if(_isTutorialModeEnabled && levelMode == LevelMode.Ninja)
				{
					StopNinjaModeTutorial();
				}
				
				levelModeButtonCtrl.SetButtonSelected(levelSetName, levelMode, true, true);
				
				AnalyticsManager.LogEvent("UI:Map:" + levelSetName + ":LevelMode:" + levelMode.ToString());
			}
		}
		else
		{
			ShowLevelModeRequirementsPopup(levelSetName, levelMode);
		}
	}
	
	public void OnPlayerInfoButtonUp()
	{
	}
	
	private void ShowHomeMenu()
	{
		menuController.ShowMainMenu();		
		AnalyticsManager.LogEvent("UI:Map:Home");
	}
	#region CollectedEnergy
	/// <summary>
	/// Starts the collected-energy animation only when none is playing, the energy item count is 0,
	/// collected energy is non-zero and the user lacks infinite energy.
	/// </summary>
	private void CheckCollectedEnergy ()
	{
		if (!isCollectedEnergyAnimPlaying && dataManager.energyItem.count == 0 && dataManager.collectedEnergyCount != 0 && !dataManager.userData.hasInfiniteEnergy) 
		{
			StartCoroutine (UseCollectedEnergy (0.5f));
		}
	}
	
	private IEnumerator UseCollectedEnergy (float delay)
	{
		isCollectedEnergyAnimPlaying = true;
		yield return new WaitForSeconds (delay);
		
		CollectedEnergyUse collectedEnergyUse = Instantiate (assetManager.GetGameObject ("Collected Energy Use")).GetComponent<CollectedEnergyUse> ();
		// The effect starts 1.25 units below the dashboard's energy cell and travels to the cell's
		// icon over 0.8 s, reporting back through OnCollectedEnergyAnimDidFinish.
		Vector3 startPosition = dashboard.energyCell.transform.position;
		startPosition.y -= 1.25f;
		Vector3 endPosition = dashboard.energyCell.icon.transform.position;
		collectedEnergyUse.Init (startPosition, endPosition, 0.8f, 101, gameObject, null, "OnCollectedEnergyAnimDidFinish");
	}

	private void OnCollectedEnergyAnimDidFinish ()
	{
		isCollectedEnergyAnimPlaying = false;
	}
	
	#endregion
	#region Events
	
	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		SetInputEnabled(false);
	}
	
	/// <summary>
	/// When the popup layer closes, input is restored and collected energy is checked again, since
	/// a popup may have changed energy.
	/// </summary>
	private void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;
		SetInputEnabled(true);
		CheckCollectedEnergy();
	}
	
	private void OnMapActionStart()
	{
		SetInputEnabled(false);
		dashboard.isActive = false;
	}
	
	private void OnMapActionDidFinish()
	{
		SetInputEnabled(true);
		dashboard.isActive = true;
	}
	
	public void OnSpeicalOfferExpired(string offerId)
	{
	}
	
	private void OnStoreOffersChanged()
	{
	}
	
	/// <summary>
	/// Re-shows the new user's saved set and mode without forcing a rebuild, so if the set matches,
	/// only the mode changes.
	/// </summary>
	private void OnUserChanged(string playerId, UserData userData)
	{
		ShowMap(userData.currentLevelSetName, userData.currentLevelMode, -1, false);
	}
	
	private void OnAnyOfUserLevelStatusChanged() 
	{
		UpdateLevelModeButtons();
	}
	
	private void OnLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
	{
		Debug.LogWarning("OnLevelStatusChanged");
	}
	
	private void OnSpecialEventAssetChanged(string eventName) 
	{
		UpdateLevelModeButtons();
	}
	
	private void OnFacebookStatusChange(bool status) 
	{
		UpdateSocialButtons();
	}
	
	/// <summary>
	/// Ignores updates once news has been shown, while a news popup is pending or fired, while a
	/// popup layer is visible, or when this show allowed a start popup.
	/// </summary>
	private void OnNewsDataUpdated()
	{
		if(isAnyNewsShowed  
		   || newsPopupOpenStatus >= PopupOpenStatus.WillOpen
		   || isPopupLayerVisible 
		   || canOpensNewsPopupInIdle == false)
		{
			return;
		}
		
		if(NewsManager.Instance.ShouldShowNews())
		{
		
			// Opens news at once if the map is ready; otherwise it is queued for OnMapReady.
			if(isMapReady)
			{
				ShowNewsPopup();
			}
			else
			{
				newsPopupOpenStatus = PopupOpenStatus.WillOpen;
			}
		}
	}
	
	/// <summary>
	/// For the main set, any active event whose minLevel equals the last finished level has its
	/// locked button unlocked with a 1 s animation. Example: finishing level 12 unlocks buttons for
	/// events with minLevel 12.
	/// </summary>
	private void OnNewLevelUnlocked(string levelSetName, LevelMode levelMode, int level)
	{
		if(levelSetName == Level.mainLevelSetName)
		{
			List<SpecialEventData> list = dataManager.specialEvents;
			int lastLevel = dataManager.GetLastFinishedLevel(levelSetName, levelMode);
			
			foreach(SpecialEventData eventData in list)
			{
				if(eventData.minLevel == lastLevel)
				{
					if(eventData.isActive)
					{
						LevelModeButton button = levelModeButtonCtrl.GetButton(eventData.eventName, LevelMode.Casual);
						if(button != null && button.isUnlocked == false)
						{
							button.UnlockWithAnimation(1f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The back button acts only when input is enabled and the home button is active.
	/// </summary>
	private void OnPhysicalBackButtonPressed()
	{
		if(isInputEnabled && btnHome.isActive)
		{
			ShowHomeMenu();
		}
	}
	#endregion
	
	
	#region OBSERVERS
	
	/// <summary>
	/// Subscriptions live between OnEnable and OnDisable. OnDestroy unsubscribes again, and
	/// removing a handler that is not attached has no effect on a C# event.
	/// </summary>
	void OnEnable() 
	{
		SubscribeEvents();
	}
	
	void OnDisable() 
	{
		UnsubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void OnUserLogout()
	{
		ShowHomeMenu ();
	}
	private void SubscribeEvents()
	{
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
		EventManager.OnUserLevelStatusChanged += OnLevelStatusChanged;
		EventManager.OnSpecialEventAssetChanged += OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated += OnNewsDataUpdated;
		EventManager.OnNewLevelUnlocked += OnNewLevelUnlocked;
		EventManager.OnSpecialOffersChanged += OnStoreOffersChanged;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		Map.OnMapActionStart += OnMapActionStart;
		Map.OnMapActionDidFinish += OnMapActionDidFinish;
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
        
		EventManager.OnUserLogout += OnUserLogout;
	}
	
	private void UnsubscribeEvents()
	{
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
		EventManager.OnUserLevelStatusChanged -= OnLevelStatusChanged;
		EventManager.OnSpecialEventAssetChanged -= OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated -= OnNewsDataUpdated;
		EventManager.OnNewLevelUnlocked -= OnNewLevelUnlocked;
		EventManager.OnSpecialOffersChanged -= OnStoreOffersChanged;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		Map.OnMapActionStart -= OnMapActionStart;
		Map.OnMapActionDidFinish -= OnMapActionDidFinish;
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
		EventManager.OnUserLogout -= OnUserLogout;
	}
	
	#endregion
	

	
	void OnShowAdVideoCDTip()
	{
		// Shows the ad cool-down message as localised text.
		tip3.ChangeTipText (I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/AD_COOL_DOWN_TIP"));
	}

	/// <summary>
	/// Opens more-games only when DataManager allows auto-show, and records that it has been shown
	/// once.
	/// </summary>
	void AutoShwoGMG()
	{
		if (dataManager.IsGMGAutoShowEnabled) {
			Yodo1SDK.ShowMoreGames ();
			dataManager.DidShowGMGOnce = true;
		}
	}

	void AutoShowStartPack()
	{
		// The flag is set immediately, while the popup appears 1.5 s later through the coroutine
		// started by its string name.
		if (CNUIShowHelper.isStartPackAutoShowEnable)
        {
            StartCoroutine("DelayShowStartPack");
			dataManager.DidShowStartPackOnce = true;
		}
	}

    IEnumerator DelayShowStartPack()
    {
        // Waits 1.5 s of real time, so a paused or scaled timeScale does not delay the popup.
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(1.5f));
        ShowStartPack();
    }

    void ShowStartPack()
    {
        // Always uses the package at index 0. If a currency-priced package fails the purchase
        // check, an error is logged but the popup still opens.
        SubContentPackageItemVO packageItemVO = CNShopDataManager.Instance.GetPackageItemWithIndex(0);

        if (packageItemVO.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(packageItemVO.packageCost))
        {
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }
        Debug.LogError("ShowStartPack");
        Popup popup = PopupManager.CreateShopPackagePopup(packageItemVO);//这个是礼包弹出的
        (popup.content as CNShopPackagePopupContent).onShopPackageBuySuccess += onShopPackageBuySuccess;
        popup.Show();
        
    }

    void onShopPackageBuySuccess()
    {
        DataManager.Instance.startPackBuyCount += 1;
    }

    #region Old Menu Layout
    /// <summary>
    /// Places settings at the right margin and home at the left margin, with SNS stacked above
    /// home. When coming from the main menu, HOTween.From slides home and SNS in from just beyond
    /// the left edge.
    /// </summary>
    private void SetOldMapMenuLayout(bool fromMainMenu)
    {
        float halfScreenWidth = Device.orthoScreenWidth * 0.5f;
        float right = halfScreenWidth - iSlash.Config.uiContentMargin;
        
        
        Vector3 btnSettingsPos = btnSettings.transform.position;
        btnSettingsPos.x = right - btnSettings.size.x * 0.5f;
        btnSettings.transform.position = btnSettingsPos;
        Debug.Log(btnSettingsPos);

        float btnHomeHalfWidth = btnHome.size.x * 0.5f;
        Vector3 btnHomePos = btnHome.transform.position;
        // The start x sits one half-width past the left edge, and the final x puts the left edge
        // at the margin. Example: half width 5, margin 0.3 and button half width 0.5 give start
        // -5.5 and final -4.2.
        btnHomePos.x = -(halfScreenWidth + btnHomeHalfWidth);
        Vector3 btnHomeNewPos = btnHomePos;
        btnHomeNewPos.x = -right + btnHomeHalfWidth;
        btnHome.transform.position = btnHomeNewPos;
        if(fromMainMenu)
        {
            HOTween.From(btnHome.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", btnHomePos).Ease(EaseType.EaseOutSine));
        }
        
        float btnSNSHalfWidth = btnSNS.size.x * 0.5f;
        Vector3 btnSNSPos = btnHomePos;
        // SNS goes above home, separated by 0.05 units plus both half sizes; home's half width is
        // used as its half height.
        btnSNSPos.y = btnHomeNewPos.y + 0.05f + btnHomeHalfWidth + btnSNSHalfWidth;
        Vector3 btnSNSNewPos = btnSNSPos;
        btnSNSNewPos.x = -right + btnSNSHalfWidth;
        btnSNS.transform.position = btnSNSNewPos;
        if(fromMainMenu)
        {
            HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", btnSNSPos).Ease(EaseType.EaseOutSine));
        }

    }
    #endregion
    #region new menu Layout
    /// <summary>
    /// Always applies the Android layout.
    /// </summary>
    private void SetCNMapMenuLayout(bool fromMainMenu)
    {
		AndroidMapMenuLayout(fromMainMenu);
    }

    /// <summary>
    /// Hides home, then slides SNS in from the left edge and settings in from the right edge, each
    /// stopping at the content margin.
    /// </summary>
    void IOSMapMenuLayout(bool fromMainMenu)
    {
        float halfScreenWidth = Device.orthoScreenWidth * 0.5f;
        float right = halfScreenWidth - iSlash.Config.uiContentMargin;
        btnHome.SetActive(false);
        float btnSNSHalfWidth = btnSNS.size.x * 0.5f;
        float btnSettingsHalfWidth = btnSettings.size.x * 0.5f;
        float btnHomeHalfWidth = btnHome.size.x * 0.5f;

        Vector3 btnSNSPos = btnSNS.transform.position;
        btnSNSPos.x = -(halfScreenWidth + btnSNSHalfWidth);
        Vector3 btnSNSNewPos = btnSNSPos;
        btnSNSNewPos.x = -right + btnSNSHalfWidth;
        btnSNS.transform.position = btnSNSNewPos;
        if (fromMainMenu)
        {
            HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", btnSNSPos).Ease(EaseType.EaseOutSine));
        }
        Vector3 btnSettingsPos = btnSettings.transform.position;
        btnSettingsPos.x = halfScreenWidth + btnSettingsHalfWidth;
        Vector3 btnSettingsNewPos = btnSettingsPos;
        btnSettingsNewPos.x = right - btnSettingsHalfWidth;
        btnSettings.transform.position = btnSettingsNewPos;
        if (fromMainMenu)
        {
            HOTween.From(btnSettings.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", btnSettingsPos).Ease(EaseType.EaseOutSine));
        }
    }
    /// <summary>
    /// Hides SNS, then places home and settings at the same left-margin x, each keeping its own y.
    /// Both slide in from beyond the left edge when coming from the main menu.
    /// </summary>
    void AndroidMapMenuLayout(bool fromMainMenu)
    {
        float halfScreenWidth = Device.orthoScreenWidth * 0.5f;
        float right = halfScreenWidth - iSlash.Config.uiContentMargin;
        btnSNS.SetActive(false);
        float btnHomeHalfWidth = btnHome.size.x * 0.5f;
        float btnSettingsHalfWidth = btnSettings.size.x * 0.5f;
        float btnSNSHalfWidth = btnSNS.size.x * 0.5f;

        Vector3 btnHomePos = btnHome.transform.position;
        btnHomePos.x = -(halfScreenWidth + btnHomeHalfWidth);
        Vector3 btnHomeNewPos = btnHomePos;
        btnHomeNewPos.x = -right + btnHomeHalfWidth;
        btnHome.transform.position = btnHomeNewPos;
        if (fromMainMenu)
        {
            HOTween.From(btnHome.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", btnHomePos).Ease(EaseType.EaseOutSine));
        }
        Vector3 btnSettingsPos = btnSettings.transform.position;
        btnSettingsPos.x = -(halfScreenWidth + btnSettingsHalfWidth);
        Vector3 btnSettingsNewPos = btnSettingsPos;
        btnSettingsNewPos.x = -right + btnSettingsHalfWidth;
        btnSettings.transform.position = btnSettingsNewPos;
        if (fromMainMenu)
        {
            HOTween.From(btnSettings.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", btnSettingsPos).Ease(EaseType.EaseOutSine));
        }
        // SNS is placed beside home's final position at home's y, offset by both half widths less
        // 0.016. Example: half widths 0.5 and 0.4 move it 0.884 to the right of home.
        btnHomeNewPos.x += -0.016f + btnHomeHalfWidth + btnSNSHalfWidth;
        btnSNS.transform.position = btnHomeNewPos;
        if (fromMainMenu)
        {
            HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.05f).Prop("position", btnHomePos).Ease(EaseType.EaseOutSine));
        }

    }
    #endregion

    #region First Level Tutorial
    
    /// <summary>
    /// Raises the tutorial flag before the coroutine runs, so later checks already see tutorial
    /// mode.
    /// </summary>
    private void StartFirstLevelTutorial()
	{
		_isTutorialModeEnabled = true;
		StartCoroutine(StartFirstLevelTutorial(0f));
	}
	
	private IEnumerator StartFirstLevelTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		
		dashboard.SetActive(false);
		// The first map point is activated so the tutorial can point at it; StopFirstLevelTutorial
		// hides it again.
		mainMap.points[0].SetActive (true);
		StartCoroutine(StarterFirstLevelTutorailAction(0.1f));
	}
	
	IEnumerator StarterFirstLevelTutorailAction(float delay)
	{
		yield return new WaitForSeconds(delay);
		firstLevelTutorial = Instantiate(assetManager.GetGameObject("Tutorial First Level")).GetComponent<TutorialMapFirstLevel>();
		firstLevelTutorial.Init(mainMap.points[0].transform.position, Camera.main);
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
	}
	
	/// <summary>
	/// Always hides the first map point. Only when a tutorial exists does it clear tutorial mode
	/// and increment the level-one counter, which stops ShowMap from starting the tutorial again.
	/// </summary>
	public void StopFirstLevelTutorial()
	{
		mainMap.points[0].SetActive (false);
		if(firstLevelTutorial == null)
		{
			return;
		}
		
		_isTutorialModeEnabled = false;
		firstLevelTutorial.Hide();
		firstLevelTutorial = null;
		dataManager.playLevelOneFirstCount++;
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
	}
	#endregion


    #region Pop_up Management On Map
    /// <summary>
    /// Every popup-open path on the map funnels into this single EventManager notification.
    /// </summary>
    public void PopupOpenedOnMap(Popup pop)
    {
        EventManager.OnPopupOpenedOnMap(pop);
    }
    void OnDashBoardOpenNewPopup(Popup pop)
    {
        PopupOpenedOnMap(pop);
    }

    void OnLevelModeOpenNewPopup(Popup pop)
    {
        PopupOpenedOnMap(pop);
    }

    public void OnSideButtonOpenNewPopup(Popup pop)
    {
        PopupOpenedOnMap(pop);
    }
    #endregion
}
