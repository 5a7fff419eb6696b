// The scenes' roots and the prefabs loaded by path, as Unity's scene data would hold them: blank
// placeholders with the components the code looks up, wired where the code expects a scene reference.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	// Popup name -> the content component of its prefab (PopupManager's casts of popup.content).
	static readonly Dictionary<string, Type> popupContents = new Dictionary<string, Type> {
		{ "Hard Coin Buy", typeof(CNHardCoinBuyContent) },
		{ "Soft Coin Buy", typeof(SoftCoinBuyPopupContent) },
		{ "Booster Buy", typeof(CNBoosterBuyPopupContent) },
		{ "Booster Unlock", typeof(BoosterUnlockPopupContent) },
		{ "Energy Buy", typeof(EnergyBuyPopupContent) },
		{ "Energy Buy Big Android", typeof(CNEnergyBuyBigPopupContentAndroid) },
		{ "Extra Slash Buy", typeof(ExtraSlashBuyContent) },
		{ "Item Buy Info", typeof(ItemBuyInfoPopupContent) },
		{ "Level Start", typeof(CNLevelStartPopupContent) },
		{ "Level Boss", typeof(BossBoosterPopupContent) },
		{ "Boss Booster Helper", typeof(BossBoosterHelperPopupContent) },
		{ "Pause", typeof(CNPausePopupContent) },
		{ "Quit Level", typeof(CNQuitLevelPopupContent) },
		{ "Level Complete", typeof(CNLevelCompletePopupContent) },
		{ "Save Me", typeof(CNSaveMeContent) },
		{ "CN Save Me Content Android", typeof(CNSaveMeContentAndroid) },
		{ "Level Mode Req", typeof(LevelModeReqContent) },
		{ "Level Mode Unlocked", typeof(LevelModeUnlockedContent) },
		{ "Error", typeof(CNErrorPopupContent) },
		{ "Messages", typeof(MessagesContent) },
		{ "Roadblock", typeof(CNRoadblockContent) },
		{ "SettingsAndroid", typeof(SettingsPopupContent) },
		{ "App Update", typeof(AppUpdatePopupContent) },
		{ "Text Info", typeof(TextInfoPopupContent) },
		{ "User Data Save Failed", typeof(UserDataSaveFailedPopupContent) },
		{ "About", typeof(CNAboutContent) },
		{ "Collect Reward", typeof(CollectRewardContent) },
		{ "Store", typeof(StoreContent) },
		{ "CN Mixture Purchase Popup Content", typeof(CNMixturePurchasePopupContent) },
		{ "WeiXin Notice", typeof(CNAndroidWeiXinNoticeContent) },
		{ "CN Soft Coin Buy Content", typeof(CNSoftCoinBuyPopupContent) },
		{ "Shop", typeof(CNShopContent) },
		{ "Shop Gift Pack", typeof(CNShopPackagePopupContent) },
		{ "Prop Buy", typeof(CNShopPropPopupContent) },
		{ "Level Failed", typeof(CNLevelFailedPopupContent) },
		{ "Video Ad Reward", typeof(CNVideoAdRewardContent) },
		{ "Help", typeof(CNHelpContent) },
		{ "Contact Us", typeof(CNContactUsContent) },
		{ "CN CDKey Reward", typeof(CDKeyRewardContent) },
		{ "CloudDataInfo", typeof(CNCloudDataInfoPopupContent) },
		{ "CNShareFriendContent", typeof(CNShareFriendContent) }
	};

	// Popup name -> the buttons of its prefab that no field names (buttonName, sent to the popup).
	static readonly Dictionary<string, string[]> popupButtons = new Dictionary<string, string[]> {
		{ "Level Start", new[] { "PlayCostEnergy" } },
		{ "Level Mode Unlocked", new[] { "Ok" } },
		{ "Energy Buy Big Android", new[] { "EnergyPurchase", "InfiniteEnergyHardCoin" } },
		{ "WeiXin Notice", new[] { "Confirn Button" } }
	};

	// Button fields of the popups' contents (owner type, field) -> buttonName (sent to the popup).
	static readonly Dictionary<(Type, string), string> popupFieldButtons = new Dictionary<(Type, string), string> {
		{ (typeof(SettingsPopupContent), "buttonSound"), "Sound" },
		{ (typeof(SettingsPopupContent), "buttonMusic"), "Music" },
		{ (typeof(SettingsPopupContent), "buttonQuality"), "Quality" },
		{ (typeof(SettingsPopupContent), "buttonBatterySaveMode"), "BatterySave" },
		{ (typeof(SettingsPopupContent), "buttonLangugage"), "Language" },
		{ (typeof(SettingsPopupContent), "buttonAchievements"), "Achievements" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonAbout"), "About" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonHelp"), "Help" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsFAQButton"), "FAQ" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonExit"), "Exit" },
		{ (typeof(SettingsPopupContent), "otherSettingsButtonAbout"), "About" },
		{ (typeof(SettingsPopupContent), "otherSettingsButtonHelp"), "Help" },
		{ (typeof(SettingsPopupContent), "otherSettingsFAQButton"), "FAQ" },
		{ (typeof(UserDataSaveFailedPopupContent), "button"), "Retry" },
		{ (typeof(SettingsPopupContent), "CDKeyButton"), "CDKey" },
		{ (typeof(CNEnergyBuyBigPopupContentAndroid), "watchButton"), "Watch" },
		{ (typeof(CNLevelCompletePopupContent), "btnRestart"), "Restart" },
		{ (typeof(CNLevelCompletePopupContent), "btnNext"), "Next" },
		{ (typeof(CNLevelCompletePopupContent), "btnShare"), "Share" },
		{ (typeof(CNLevelCompletePopupContent), "firstPopupButton"), "FirstPopupButton" },
		{ (typeof(CNMixturePurchasePopupContent), "zhiFuBaoButton"), "ZhiFuBao" },
		{ (typeof(CNMixturePurchasePopupContent), "weiXinButton"), "WeiXin" },
		{ (typeof(CNShopPropPopupContent), "buttonPurchase"), "Purchase" },
		{ (typeof(CNRoadblockContent), "buttonPurchase"), "Purchase" },
		{ (typeof(CNRoadblockContent), "buttonUnlock"), "Unlock" },
		{ (typeof(CollectRewardContent), "buttonCollect"), "Collect" },
		{ (typeof(CNSaveMeContentAndroid), "SaveButton"), "SaveButton" },
		{ (typeof(CNSaveMeContentAndroid), "CancelButton"), "CancelButton" },
		{ (typeof(CNLevelFailedPopupContent), "buttonOk"), "Ok" },
		{ (typeof(CNLevelFailedPopupContent), "buttonCancel"), "Cancel" },
		{ (typeof(CNPausePopupContent), "btnRestart"), "Restart" },
		{ (typeof(CNPausePopupContent), "btnResume"), "Resume" },
		{ (typeof(CNPausePopupContent), "btnEndGame"), "End Game" },
		{ (typeof(CNPausePopupContent), "btnSound"), "Sound" },
		{ (typeof(CNPausePopupContent), "btnMusic"), "Music" },
		{ (typeof(CNQuitLevelPopupContent), "buttonOk"), "Ok" },
		{ (typeof(CNQuitLevelPopupContent), "buttonCancel"), "Cancel" },
		{ (typeof(BossBoosterPopupContent), "boosterButton1"), "BoosterPurchase0" },
		{ (typeof(BossBoosterPopupContent), "boosterButton2"), "BoosterPurchase1" },
		{ (typeof(BossBoosterPopupContent), "boosterButton3"), "BoosterPurchase2" },
		{ (typeof(BoosterUnlockPopupContent), "buttonCollect"), "Collect" },
		{ (typeof(CNBoosterBuyPopupContent), "hardCoinPurchaseButton"), "Hard Coin Purchase Button" },
		{ (typeof(CNBoosterBuyPopupContent), "continueButton"), "Purchase_Complete" },
		{ (typeof(CNErrorPopupContent), "button"), "Ok" },
		{ (typeof(ExtraSlashBuyContent), "purchaseButton"), "Purchase" },
		{ (typeof(ExtraSlashBuyContent), "skipButton"), "Skip" },
		{ (typeof(CDKeyRewardContent), "btnOK"), "Ok" },
		{ (typeof(CNShopPropPopupContent), "addBtn"), "Add" },
		{ (typeof(CNShopPropPopupContent), "minusBtn"), "Minus" }
	};

	// Layout objects of a popup's content (owner type, GameObject field) -> the buttons no field names
	// that sit under it (buttonName, sent to the popup): the Android pay choices.
	static readonly Dictionary<(Type, string), string[]> popupLayoutButtons = new Dictionary<(Type, string), string[]> {
		{ (typeof(CNBoosterBuyPopupContent), "componentCarriers"), new[] { "Carriers Button" } },
		{ (typeof(CNBoosterBuyPopupContent), "componentChannel"), new[] { "Channel Button" } },
		{ (typeof(CNBoosterBuyPopupContent), "componentCarriersAndChannel"), new[] { "Carriers Button", "Channel Button" } },
		{ (typeof(CNShopPackagePopupContent), "componentCarriers"), new[] { "Carriers Button" } },
		{ (typeof(CNShopPackagePopupContent), "componentChannel"), new[] { "Channel Button" } },
		{ (typeof(CNShopPackagePopupContent), "componentCarriersAndChannel"), new[] { "Carriers Button", "Channel Button" } }
	};

	// CircleButton fields (owner type, field) -> the item names it cycles through, in order.
	static readonly Dictionary<(Type, string), string[]> circleButtonItems = new Dictionary<(Type, string), string[]> {
		{ (typeof(SettingsPopupContent), "buttonLangugage"), new[] { "zh-CN", "zh-TW", "en" } },
		{ (typeof(SettingsPopupContent), "buttonQuality"), new[] { "Low", "Medium", "High" } },
		{ (typeof(SettingsPopupContent), "buttonBatterySaveMode"), new[] { "0", "1" } }
	};

	// Fields of a popup's content (owner type, field) -> the field holding the object they sit under
	// (the parts the code shows and hides: the settings' rows and layouts, the pay parts).
	static readonly Dictionary<(Type, string), string> popupFieldParents = new Dictionary<(Type, string), string> {
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonAbout"), "weiXinSettings" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonHelp"), "weiXinSettings" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsFAQButton"), "weiXinSettings" },
		{ (typeof(SettingsPopupContent), "weiXinSettingsButtonExit"), "weiXinSettings" },
		{ (typeof(SettingsPopupContent), "otherSettingsButtonAbout"), "otherSettings" },
		{ (typeof(SettingsPopupContent), "otherSettingsButtonHelp"), "otherSettings" },
		{ (typeof(SettingsPopupContent), "otherSettingsFAQButton"), "otherSettings" },
		{ (typeof(CNEnergyBuyBigPopupContentAndroid), "watchButton"), "watch" },
		{ (typeof(SettingsPopupContent), "buttonSound"), "soundButtonContainer" },
		{ (typeof(SettingsPopupContent), "buttonMusic"), "musicButtonContainer" },
		{ (typeof(SettingsPopupContent), "buttonQuality"), "qualityButtonContainer" },
		{ (typeof(SettingsPopupContent), "buttonBatterySaveMode"), "batterySaveButtonContainer" },
		{ (typeof(SettingsPopupContent), "CDKeyButton"), "CdkeyButtonObj" },
		{ (typeof(CNShopPropPopupContent), "addBtn"), "addAndMinusComponent" },
		{ (typeof(CNShopPropPopupContent), "minusBtn"), "addAndMinusComponent" },
		{ (typeof(CNBoosterBuyPopupContent), "hardCoinPurchaseButton"), "HardCoinPurchaseComponent" },
		{ (typeof(CNBoosterBuyPopupContent), "HardCoinPurchaseComponent"), "PurchaseComponent" },
		{ (typeof(CNBoosterBuyPopupContent), "componentCarriers"), "PurchaseComponent" },
		{ (typeof(CNBoosterBuyPopupContent), "componentChannel"), "PurchaseComponent" },
		{ (typeof(CNBoosterBuyPopupContent), "componentCarriersAndChannel"), "PurchaseComponent" }
	};

	// Prefab fields (owner type, field) -> the components the code looks up on the prefab's copies;
	// for a component field, the other components the code looks up on the field's object.
	static readonly Dictionary<(Type, string), Type[]> prefabFields = new Dictionary<(Type, string), Type[]> {
		{ (typeof(CNLevelStartPopupContent), "reqItemPrefab"), new[] { typeof(LevelStartReqItem) } },
		{ (typeof(CNLevelStartPopupContent), "reqTextPrefab"), new[] { typeof(TMPro.TextMeshPro) } },
		{ (typeof(CNLevelStartPopupContent), "boosterBtnPrefab"), new[] { typeof(PreBoosterButton) } },
		{ (typeof(CNLevelStartPopupContent), "tagPrefab"), new[] { typeof(Tip) } },
		{ (typeof(Tip), "labelModle"), new[] { typeof(TMPro.TextMeshPro) } },
		{ (typeof(Tip), "spriteModle"), new[] { typeof(SpriteRenderer) } },
		{ (typeof(LevelModeButtonController), "levelModeButtonPrefab"), new[] { typeof(LevelModeButton) } },
		{ (typeof(LevelModeButton), "button"), new[] { typeof(SpriteRenderer) } },
		{ (typeof(DashboardCell), "button"), new[] { typeof(SpriteRenderer), typeof(BoxCollider2D) } },
		{ (typeof(GameController), "bambooBarPrefab"), new[] { typeof(BambooBar) } },
		{ (typeof(GameController), "bambooSlashCounterPrefab"), new[] { typeof(SlashCounter) } },
		{ (typeof(GameController), "bossBarPrefab"), new[] { typeof(SliceBar) } },
		{ (typeof(GameController), "bossSlashCounterPrefab"), new[] { typeof(SlashCounter) } },
		{ (typeof(CNLifeBar), "lifeBarPrefab"), new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(BuildCircleMesh) } },
		{ (typeof(GameBoard), "confirmPopupPrefab"), new[] { typeof(BoosterConfirmPopup) } },
		{ (typeof(Map), "piecePrefab"), new[] { typeof(MapPiece) } },
		{ (typeof(MapMenu), "eventMapPrefab"), new[] { typeof(EventMap) } },
		{ (typeof(TargetPercentShowcase), "ribbon"), new[] { typeof(SpriteRenderer) } },
		{ (typeof(CDKeyRewardContent), "iconCDkeyRewardPrefab"), new[] { typeof(IconCDkeyReward) } },
		{ (typeof(CNShopSubContentPackage), "packageTime1"), new[] { typeof(CNPackageBuyPopupItem) } },
		{ (typeof(CNShopSubContentPackage), "packageTime2"), new[] { typeof(CNPackageBuyPopupItem) } },
		{ (typeof(CNShopSubContentPackage), "packageTime3"), new[] { typeof(CNPackageBuyPopupItem) } },
		{ (typeof(CNShopSubContentProp), "propListItemPrefab"), new[] { typeof(CNPropBuyPopupItem) } },
		{ (typeof(CNPackageBuyPopupItem), "priceView"), new[] { typeof(CNShopPackagePrice), typeof(TMPro.TextMeshPro) } },
		{ (typeof(CNPackageBuyPopupItem), "nameView"), new[] { typeof(TMPro.TextMeshPro) } },
		{ (typeof(CNPackageBuyPopupItem), "iconView"), new[] { typeof(CNShopPackageIconLabel) } },
		{ (typeof(CNPackageBuyPopupItem), "iconViewTime2"), new[] { typeof(CNShopPackageIconLabel) } },
		{ (typeof(CNPackageBuyPopupItem), "iconViewTime3"), new[] { typeof(CNShopPackageIconLabel) } },
		{ (typeof(CNLevelCompletePopupContent), "rewardIcon"), new[] { typeof(SpriteRenderer) } },
		{ (typeof(CNLevelCompletePopupContent), "rewardEnergyIcon"), new[] { typeof(SpriteRenderer) } }
	};

	// GameObject fields (owner type, field) that hold a live child (not a prefab), or an array of them
	// -> the components the code looks up on it.
	static readonly Dictionary<(Type, string), Type[]> childFields = new Dictionary<(Type, string), Type[]> {
		{ (typeof(ItemBuyPopupIcon), "badge"), new[] { typeof(SpriteRenderer) } },
		{ (typeof(TargetPercentShowcase), "targetBar"), new[] { typeof(MeshFilter), typeof(MeshRenderer) } },
		{ (typeof(TargetPercentShowcase), "glowBar"), new[] { typeof(MeshFilter), typeof(MeshRenderer) } },
		{ (typeof(CNLevelCompletePopupContent), "stars"), new[] { typeof(SpriteRenderer) } }
	};

	// Array and List fields (owner type, field) -> the length the code indexes; elements are blank
	// placeholders.
	static readonly Dictionary<(Type, string), int> arrayFields = new Dictionary<(Type, string), int> {
		{ (typeof(Tip), "tipSprite"), 6 },
		{ (typeof(MapPoint), "stars"), 3 },
		{ (typeof(CNLevelStartPopupContent), "stars"), 3 },
		{ (typeof(CNLevelStartPopupContent), "starContainers"), 3 },
		{ (typeof(GameBoard), "boosterButtons"), 5 },
		{ (typeof(CNShopPackagePopupContent), "spriteList"), 7 },
		{ (typeof(CNShopPackageIconLabel), "packageLabelsList"), 0 },
		{ (typeof(CDKeyRewardContent), "spriteList"), 10 },
		{ (typeof(CNLevelCompletePopupContent), "stars"), 3 },
		{ (typeof(CNLevelCompletePopupContent), "starBgs"), 3 },
		{ (typeof(CNLevelCompletePopupContent), "starParticles"), 3 },
		{ (typeof(CNLevelCompletePopupContent), "soundStars"), 3 }
	};

	// Button fields of the menus -> buttonName (sent to the menu holding the field).
	static readonly Dictionary<string, string> mainMenuButtons = new Dictionary<string, string> {
		{ "btnPlay", "Play" }, { "btnExit", "Exit" }, { "btnFacebook", "Facebook" },
		{ "btnMoreGame", "MoreGame" }, { "btnSettings", "Settings" }, { "btnAbout", "About" },
		{ "btnHelp", "Help" }, { "btnGooglePlay", "GooglePlay" }, { "buttonWeiXinLogin", "WeiXin Login" },
		{ "buttonQQLogin", "QQ Login" }, { "buttonGuestLogin", "Guest Login" }
	};

	static readonly Dictionary<string, string> mapMenuButtons = new Dictionary<string, string> {
		{ "btnHome", "Home" }, { "btnSettings", "Settings" }
	};

	// The share server of the share-friend popup (its serialized severUrl): this machine, never the
	// address the code names.
	public static string shareServerUrl = "http://127.0.0.1:1116/";

	public static void Register()
	{
		Engine.RegisterScene("Boot", BuildBoot);
		Engine.RegisterScene("Menu", BuildMenu);
		Engine.RegisterScene("Loader", BuildLoader);
		Engine.RegisterScene("Game", BuildGame);
		Engine.RegisterPrefab("Cheat/CheatManager", BuildCheatManager);
		Engine.RegisterPrefab("KT/KTPlay", () => Fill(Root("KTPlay", typeof(KTManager))));
		// The map's timed gift (AssetManager "Map Gift"), its labels' art filled like the scenes'.
		Engine.RegisterPrefab("Map Gift", () => Fill(Root("Map Gift", typeof(MapGift))));
		// The event stage background the code names (the sets' own are named by the hidden settings).
		Engine.RegisterPrefab("Bg/Game_Bg_Event", () => Root("Game_Bg_Event", typeof(MeshRenderer)));
	}

	// Boot (build index 0): AdManager wakes first, as DataManager's first use needs it.
	static void BuildBoot()
	{
		Camera();
		Root("AdManager", typeof(AdManager));
		MainController main = Root("MainController", typeof(MainController)).GetComponent<MainController>();
		main.waitIndicatorPrefab = Prefab(main.gameObject, "Wait Indicator", typeof(WaitIndicator));
		CNSplashManager splash = Root("Splash", typeof(CNSplashManager)).GetComponent<CNSplashManager>();
		splash.m_comic = Child(splash.gameObject, "Opening Comic", typeof(OpeningComic)).GetComponent<OpeningComic>();
		splash.weiXinSplash = Child(splash.gameObject, "WeiXin Splash", typeof(WeiXinSplash)).GetComponent<WeiXinSplash>();
		OpeningComic comic = splash.m_comic;
		comic.eventListener = Child(comic.gameObject, "Anim", typeof(Animator), typeof(AnimationEventListener)).GetComponent<AnimationEventListener>();
		comic.anim = comic.eventListener.GetComponent<Animator>();
		comic.anim.runtimeAnimatorController = ComicController();
		Child(comic.gameObject, "Button Bg", typeof(Button));
		FillScene();
		SetButton(comic.btnSkip, "Button Next", comic.gameObject);
		SetButton(comic.transform.Find("Button Bg").GetComponent<Button>(), "Button Bg", comic.gameObject);
	}

	// The comic's Animator data: a state a ComicAnim step, named after it, whose clip tells the listener
	// its step as it starts; the last one also "comic end" as it ends. The first is the default state.
	static RuntimeAnimatorController ComicController()
	{
		List<AnimationClip> clips = new List<AnimationClip>();
		foreach (OpeningComic.ComicAnim step in Enum.GetValues(typeof(OpeningComic.ComicAnim))) {
			AnimationClip clip = new AnimationClip { name = step.ToString(), length = 1f };
			clip.AddEvent(new AnimationEvent { functionName = "OnFrameEvent", intParameter = (int)step, time = 0f });
			if (step == OpeningComic.ComicAnim.Comic_2_4)
				clip.AddEvent(new AnimationEvent { functionName = "OnFrameEventStr", stringParameter = "comic end", time = clip.length });
			clips.Add(clip);
		}
		return new RuntimeAnimatorController(clips.ToArray());
	}

	static void BuildMenu()
	{
		Camera();
		Root("EasyTouch", typeof(EasyTouch));
		GameObject controllers = Controllers(typeof(MenuController));
		MenuController menu = controllers.GetComponent<MenuController>();
		menu.mainMenu = Root("Main Menu", typeof(CNMainMenu)).GetComponent<CNMainMenu>();
		menu.mapMenu = Root("Map Menu", typeof(MapMenu)).GetComponent<MapMenu>();
		MapMenu mapMenu = menu.mapMenu;
		mapMenu.menuController = menu;
		mapMenu.assetManager = controllers.GetComponent<AssetManager>();
		mapMenu.dashboard = Root("Dashboard", typeof(Dashboard)).GetComponent<Dashboard>();
		mapMenu.mainMap = Child(mapMenu.gameObject, "Map", typeof(Map)).GetComponent<Map>();
		Map map = mapMenu.mainMap;
		// What the map shows scrolls with its main container: the points ten a piece up the pieces (blank
		// art; one piece more, as the dashboard covers the top), a roadblock after its level's point.
		map.mainContainer = Child(map.gameObject, "Main Container").transform;
		map.mapPieceItems = Enumerable.Repeat(new MapPieceItem(Prefab(map.gameObject, "Piece Art"), null), iSlash.Config.TotalLevel / 10 + 1).ToList();
		map.pointContainer = Child(map.mainContainer.gameObject, "Points").transform;
		map.points = new List<MapPoint>();
		for (int level = 1; level <= iSlash.Config.TotalLevel; level++) {
			MapPoint point = Child(map.pointContainer.gameObject, "Level - " + level, typeof(SpriteRenderer), typeof(MapPoint)).GetComponent<MapPoint>();
			point.transform.localPosition = new Vector3(0f, (level - 5.5f) * map.pieceHeight / 10f, 0f);
			point.SetLevel(level);
			map.points.Add(point);
		}
		// The map's roadblocks (one per Roadblock.unlockLevels entry) and its chests (the levels the
		// data's level chests name; id format "LevelChest_<mode>_<level>"), beside their level's point.
		map.roadblockContainer = Child(map.mainContainer.gameObject, "Roadblocks").transform;
		map.roadblocks = new List<MapRoadblock>();
		foreach (KeyValuePair<string, int> r in Roadblock.unlockLevels) {
			MapRoadblock roadblock = Child(map.roadblockContainer.gameObject, "Roadblock - " + r.Key, typeof(SpriteRenderer), typeof(MapRoadblock)).GetComponent<MapRoadblock>();
			typeof(MapRoadblock).GetField("_roadblockId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(roadblock, r.Key);
			roadblock.receiverGameObject = map.gameObject;
			roadblock.transform.localPosition = new Vector3(0f, (r.Value - 5f) * map.pieceHeight / 10f, 0f);
			map.roadblocks.Add(roadblock);
		}
		map.chestContainer = Child(map.mainContainer.gameObject, "Chests").transform;
		map.chests = new List<MapChest>();
		foreach (int level in new[] { 10, 20, 30 }) {
			MapChest chest = Child(map.chestContainer.gameObject, "Chest", typeof(SpriteRenderer), typeof(RendererVisibilityNotifier), typeof(Animation), typeof(MapChest)).GetComponent<MapChest>();
			chest.transform.localPosition = map.points[level - 1].transform.localPosition + new Vector3(1.5f, 0f, 0f);
			chest.Init(map, "LevelChest_{1}_{0}", level);
			chest.SetLevel(level);
			map.chests.Add(chest);
		}
		Root("Music Manager", typeof(AudioSource), typeof(MusicManager));
		Root("Sound Manager", typeof(AudioSource), typeof(SoundManager));
		FillScene();
		SetButtons(menu.mainMenu, mainMenuButtons);
		LevelModeButton tab = mapMenu.levelModeButtonCtrl.levelModeButtonPrefab.GetComponent<LevelModeButton>();
		SetButton(tab.button, "Level Mode", tab.gameObject);
		// The login buttons sit in the WeiXin login panel.
		foreach (Button b in new Button[] { menu.mainMenu.buttonWeiXinLogin, menu.mainMenu.buttonQQLogin, menu.mainMenu.buttonGuestLogin })
			b.transform.SetParent(menu.mainMenu.weiXinUIComponent.transform, false);
		SetButtons(mapMenu, mapMenuButtons);
		DashboardCells(mapMenu.dashboard);
		SideButtons(mapMenu);
		mapMenu.sideButtonCtrl.buttons = new[] { mapMenu.cnStarterPackButton.gameObject, mapMenu.cnShopButton.gameObject, mapMenu.cnButtonAdVideo.gameObject };
	}

	static void BuildLoader()
	{
		Camera();
		Root("Loader", typeof(Loader));
		FillScene();
	}

	static void BuildGame()
	{
		Camera().AddComponent<CameraFade>();
		GameObject perspective = Root("Perspective Camera", typeof(Camera));
		perspective.tag = "PerspectiveCamera";
		// The shape is built at the origin; the perspective camera looks at it from in front.
		perspective.transform.position = new Vector3(0f, 0f, -10f);
		Root("EasyTouch", typeof(EasyTouch));
		GameObject controllers = Controllers(typeof(GameController), typeof(GameBoard), typeof(BoosterController),
			typeof(PowerUpController), typeof(BonusController), typeof(SlashLineController), typeof(Combo),
			typeof(AudioSource), typeof(GameSoundManager), typeof(TutorialManager), typeof(StarBar));
		Root("Music Manager", typeof(AudioSource), typeof(MusicManager));
		Root("Share Camera", typeof(Camera), typeof(ShareCamera));
		FillScene();
		// The board's buttons report to the board: "Pause" and its booster slots; its confirm bar's to the bar.
		GameBoard board = controllers.GetComponent<GameBoard>();
		SetButton(board.pauseButton, "Pause", controllers);
		foreach (BoosterButton button in board.boosterButtons)
			button.receiverGameObject = controllers;
		BoosterConfirmPopup confirm = board.confirmPopupPrefab.GetComponent<BoosterConfirmPopup>();
		SetButton(confirm.okButton, "Ok", confirm.gameObject);
		SetButton(confirm.cancelButton, "Cancel", confirm.gameObject);
	}

	// The scene's "Controllers": the popup factory with one item per popup, the CN popups, the asset
	// store, and the scene's own controllers.
	static GameObject Controllers(params Type[] components)
	{
		List<Type> all = new List<Type> { typeof(PopupController), typeof(CNPopupController), typeof(AssetManager) };
		all.AddRange(components);
		GameObject controllers = Root("Controllers", all.ToArray());
		PopupController popups = controllers.GetComponent<PopupController>();
		foreach (KeyValuePair<string, Type> p in popupContents) {
			GameObject prefab = Prefab(controllers, p.Key, typeof(Popup), p.Value);
			// The window's close button (Popup hears it by its object).
			GameObject close = Child(prefab, "buttonClose", typeof(StandardButton));
			prefab.GetComponent<Popup>().buttonClose = close;
			SetButton(close.GetComponent<Button>(), "Close", prefab);
			string[] buttons;
			if (popupButtons.TryGetValue(p.Key, out buttons))
				foreach (string name in buttons)
					SetButton(Child(prefab, name, typeof(StandardButton)).GetComponent<Button>(), name, prefab);
			if (p.Key == "Shop")
				ShopTabs(prefab.GetComponent<CNShopContent>());
			// The energy popups' content plays its purchase animations on its own Animator.
			if (typeof(EnergyBuyBasePopupContent).IsAssignableFrom(p.Value))
				prefab.AddComponent<Animator>();
			if (p.Key == "Hard Coin Buy")
				prefab.GetComponent<CNHardCoinBuyContent>().listItemPrefabAndroid = CoinItemPrefab(prefab);
			FieldButtons((MonoBehaviour)prefab.GetComponent(p.Value));
			if (p.Key == "CNShareFriendContent")
				prefab.GetComponent<CNShareFriendContent>().severUrl = shareServerUrl;
			popups.popups.Add(new PopupControllerItem { name = p.Key, prefab = prefab });
		}
		popups.giftPackBottomPopupPrefab = Prefab(controllers, "Gift Pack Bottom Popup", typeof(CNGiftPackBottomPopup));
		controllers.GetComponent<CNPopupController>().energyPackBottomPopupPrefab = Prefab(controllers, "Energy Pack Bottom Popup", typeof(CNEnergyPackBottomPopup));
		EnergyPackItemPrefab(controllers.GetComponent<CNPopupController>().energyPackBottomPopupPrefab.GetComponent<CNEnergyPackBottomPopup>());
		return controllers;
	}

	// The shop's tabs and their contents (tabs[i] pairs with contents[i], matched by name).
	static void ShopTabs(CNShopContent shop)
	{
		Type[] contents = { typeof(CNShopSubContentPackage), typeof(CNShopSubContentProp), typeof(CNShopSubContentCoin) };
		string[] names = { "Package", "Prop", "Coin" };
		shop.tabs = new StandardButton[3];
		shop.contents = new CNShopSubContent[3];
		for (int i = 0; i < 3; i++) {
			shop.tabs[i] = Child(shop.gameObject, "Tab " + names[i], typeof(StandardButton), typeof(CNShopSubTab)).GetComponent<StandardButton>();
			SetButton(shop.tabs[i], names[i], shop.gameObject);
			shop.contents[i] = (CNShopSubContent)Child(shop.gameObject, names[i], contents[i]).GetComponent(contents[i]);
			shop.contents[i].contentName = names[i];
		}
		// The coin item's pay buttons, named as the item tells them apart.
		CNShopSubContentCoin coin = (CNShopSubContentCoin)shop.contents[2];
		coin.listItemPrefabAndroid = CoinItemPrefab(coin.gameObject);
	}

	// The energy pack bottom popup's item: a pack used by its own button.
	static void EnergyPackItemPrefab(CNEnergyPackBottomPopup packs)
	{
		packs.energyPackItemPrefab = Prefab(packs.gameObject, "energyPackItemPrefab", typeof(CNEnergyPackItem));
		CNEnergyPackItem item = packs.energyPackItemPrefab.GetComponent<CNEnergyPackItem>();
		item.styles = new EnergyButtonStyle[0];
		item.button = Child(item.gameObject, "Use Button", typeof(StandardButton)).GetComponent<Button>();
		SetButton(item.button, "Use", item.gameObject);
	}

	// A hard coin pack's list item, its pay buttons named as the item tells them apart.
	static GameObject CoinItemPrefab(GameObject owner)
	{
		GameObject prefab = Prefab(owner, "listItemPrefabAndroid", typeof(CNCoinBuyPopupItemAndroid));
		CNCoinBuyPopupItemAndroid item = prefab.GetComponent<CNCoinBuyPopupItemAndroid>();
		item.purchaseButtonCarrires = Child(prefab, "Purchase Button Carrires", typeof(StandardButton)).GetComponent<StandardButton>();
		item.purchaseButtonChannel = Child(prefab, "Purchase Button Channel", typeof(StandardButton)).GetComponent<StandardButton>();
		return prefab;
	}

	// The content's button fields the table names: a button named for the popup, and a CircleButton's
	// items; the buttons under its layout objects; then each listed field's object under its parent's.
	static void FieldButtons(MonoBehaviour content)
	{
		foreach (KeyValuePair<(Type, string), string> b in popupFieldButtons) {
			if (b.Key.Item1 != content.GetType())
				continue;
			Button button = FieldObject(content, b.Key.Item2).GetComponent<Button>();
			SetButton(button, b.Value, content.gameObject);
			string[] items;
			if (circleButtonItems.TryGetValue(b.Key, out items))
				((CircleButton)button).items = items.Select(n => new SpriteListItem { name = n, sprite = (Sprite)Blank(typeof(Sprite), null, n) }).ToList();
		}
		foreach (KeyValuePair<(Type, string), string[]> b in popupLayoutButtons) {
			if (b.Key.Item1 != content.GetType())
				continue;
			foreach (string name in b.Value)
				SetButton(Child(FieldObject(content, b.Key.Item2), name, typeof(StandardButton)).GetComponent<Button>(), name, content.gameObject);
		}
		foreach (KeyValuePair<(Type, string), string> p in popupFieldParents)
			if (p.Key.Item1 == content.GetType())
				FieldObject(content, p.Key.Item2).transform.SetParent(FieldObject(content, p.Value).transform, false);
	}

	// The object of a content's field (a GameObject or a component), made under the content when blank.
	static GameObject FieldObject(MonoBehaviour content, string field)
	{
		FieldInfo f = content.GetType().GetField(field);
		if (f.GetValue(content) == null)
			f.SetValue(content, f.FieldType == typeof(GameObject) ? (object)Child(content.gameObject, field) : Child(content.gameObject, field, f.FieldType).GetComponent(f.FieldType));
		return f.GetValue(content) as GameObject ?? ((Component)f.GetValue(content)).gameObject;
	}

	// The shop's and the start pack's side buttons, each pressed through its own button.
	static void SideButtons(MapMenu mapMenu)
	{
		foreach (CNMapSideButton b in new CNMapSideButton[] { mapMenu.cnShopButton, mapMenu.cnStarterPackButton })
			SetButton(b.button, b.name, b.gameObject);
	}

	// The dashboard's cells by name, each with its "Plus" button.
	static void DashboardCells(Dashboard dashboard)
	{
		DashboardCell[] cells = { dashboard.energyCell, dashboard.softCoinCell, dashboard.hardCoinCell };
		string[] names = { "Energy", "Soft Coin", "Hard Coin" };
		for (int i = 0; i < 3; i++) {
			cells[i].cellName = names[i];
			SetButton(cells[i].button, "Plus", cells[i].gameObject);
		}
	}

	static GameObject Camera()
	{
		GameObject go = Root("Main Camera", typeof(Camera));
		go.tag = "MainCamera";
		// The 2D camera: orthographic, looking at the plane z = 0 from in front.
		go.GetComponent<Camera>().orthographic = true;
		go.transform.position = new Vector3(0f, 0f, -10f);
		return go;
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components)
			if (t != typeof(Transform))
				go.AddComponent(t);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Root(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A prefab a scene object refers to: an asset that never wakes and that Instantiate copies, here
	// an object under an inactive "Prefabs" child of its owner (so it lives as long as the owner).
	static GameObject Prefab(GameObject owner, string name, params Type[] components)
	{
		Transform holder = owner.transform.Find("Prefabs");
		if (holder == null) {
			holder = Child(owner, "Prefabs").transform;
			holder.gameObject.SetActive(false);
		}
		GameObject go = Root(name, components);
		go.transform.SetParent(holder, false);
		return go;
	}

	// What the scene data holds in every serialized field the scene's objects declare: a blank
	// placeholder, filled in turn, a few levels down.
	static void FillScene()
	{
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			Fill(root);
	}

	static GameObject Fill(GameObject root)
	{
		for (int pass = 0; pass < 3; pass++)
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
				foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
					FillFields(mb);
				Engine.Placeholder(t.gameObject);
			}
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			WireToAncestors(mb);
		foreach (SpriteRenderer sr in root.GetComponentsInChildren<SpriteRenderer>(true))
			if (sr.sprite == null)
				sr.sprite = (Sprite)Blank(typeof(Sprite), null, sr.name);
		return root;
	}

	// The fields the tables name, and every "...Prefab" field: a prefab (never awake) holding the
	// components the code looks up, in place of a blank live child.
	static void FillFields(MonoBehaviour mb)
	{
		for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					continue;
				Type[] components;
				bool listed = prefabFields.TryGetValue((t, f.Name), out components);
				bool prefab = f.Name.EndsWith("Prefab") && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType));
				int length;
				if (arrayFields.TryGetValue((t, f.Name), out length)) {
					bool isArray = f.FieldType.IsArray;
					Type element = isArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
					IList list = (IList)f.GetValue(mb);
					if (list == null || isArray && list.Count < length)
						list = isArray ? Array.CreateInstance(element, length) : (IList)Activator.CreateInstance(f.FieldType);
					for (int i = 0; i < length; i++)
						if (i >= list.Count)
							list.Add(Blank(element, mb.gameObject, f.Name + " " + i));
						else if (list[i] == null)
							list[i] = Blank(element, mb.gameObject, f.Name + " " + i);
					f.SetValue(mb, list);
				}
				Type[] childComponents;
				if (childFields.TryGetValue((t, f.Name), out childComponents))
					foreach (GameObject child in f.GetValue(mb) as GameObject[] ?? new[] { f.GetValue(mb) as GameObject })
						if (child != null)
							foreach (Type c in childComponents)
								if (child.GetComponent(c) == null)
									child.AddComponent(c);
				if (!listed && !prefab)
					continue;
				object value = f.GetValue(mb);
				GameObject blank = value is Component ? ((Component)value).gameObject : value as GameObject;
				if (value != null && (blank == null || blank.transform.parent != mb.transform || blank.name != f.Name))
					continue;
				components = components ?? new Type[0];
				if (prefab || f.FieldType == typeof(GameObject)) {
					if (blank != null)
						UnityEngine.Object.DestroyImmediate(blank);
					if (f.FieldType != typeof(GameObject))
						components = new[] { f.FieldType }.Concat(components).ToArray();
					GameObject go = Prefab(mb.gameObject, f.Name, components);
					f.SetValue(mb, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
					continue;
				}
				if (blank == null) {
					blank = Child(mb.gameObject, f.Name, f.FieldType);
					f.SetValue(mb, blank.GetComponent(f.FieldType));
				}
				foreach (Type c in components)
					if (blank.GetComponent(c) == null)
						blank.AddComponent(c);
			}
	}

	static GameObject BuildCheatManager()
	{
		GameObject go = Root("CheatManager", typeof(CheatManager), typeof(GameCommandLine));
		go.GetComponent<CheatManager>().commandLine = go.GetComponent<GameCommandLine>();
		return Fill(go);
	}

	// A component field naming a component of its own object or of a parent (a cell's dashboard, the
	// game board's booster controller) refers to that one, as the scene's data does, not to a blank child.
	static void WireToAncestors(MonoBehaviour mb)
	{
		if (mb == null)
			return;
		for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					continue;
				Component parent = mb.gameObject.GetComponentsInParent(f.FieldType, true).FirstOrDefault();
				Component blank = f.GetValue(mb) as Component;
				if (parent == null || parent == mb || blank != null && (blank.transform.parent != mb.transform || blank.name != f.Name))
					continue;
				f.SetValue(mb, parent);
				if (blank != null)
					UnityEngine.Object.DestroyImmediate(blank.gameObject);
			}
	}

	// A blank art asset, or a blank child of owner for a GameObject or a component.
	static object Blank(Type type, GameObject owner, string name)
	{
		if (type == typeof(Sprite))
			return Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) {
			UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		GameObject child = Child(owner, name);
		return type == typeof(GameObject) ? (object)child : child.AddComponent(type);
	}

	static void SetButton(Button button, string name, GameObject receiver)
	{
		button.buttonName = name;
		button.receiverGameObject = receiver;
	}

	static void SetButtons(MonoBehaviour owner, Dictionary<string, string> buttons)
	{
		foreach (KeyValuePair<string, string> b in buttons)
			SetButton((Button)owner.GetType().GetField(b.Key).GetValue(owner), b.Value, owner.gameObject);
	}
}
