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
		{ "Level Start", new[] { "PlayCostEnergy" } }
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
		{ (typeof(MapMenu), "eventMapPrefab"), new[] { typeof(EventMap) } }
	};

	// Array and List fields (owner type, field) -> the length the code indexes; elements are blank
	// placeholders.
	static readonly Dictionary<(Type, string), int> arrayFields = new Dictionary<(Type, string), int> {
		{ (typeof(Tip), "tipSprite"), 6 },
		{ (typeof(MapPoint), "stars"), 3 },
		{ (typeof(CNLevelStartPopupContent), "stars"), 3 },
		{ (typeof(CNLevelStartPopupContent), "starContainers"), 3 },
		{ (typeof(GameBoard), "boosterButtons"), 5 }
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

	public static void Register()
	{
		Engine.RegisterScene("Boot", BuildBoot);
		Engine.RegisterScene("Menu", BuildMenu);
		Engine.RegisterScene("Loader", BuildLoader);
		Engine.RegisterScene("Game", BuildGame);
		Engine.RegisterPrefab("Cheat/CheatManager", BuildCheatManager);
		Engine.RegisterPrefab("KT/KTPlay", () => Fill(Root("KTPlay", typeof(KTManager))));
		// Stage backgrounds by set (setSettings backgroundName; "Game_Bg_1" is the tests' data's).
		Engine.RegisterPrefab("Bg/Game_Bg_1", () => new GameObject("Game_Bg_1"));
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
		Child(comic.gameObject, "Button Bg", typeof(Button));
		FillScene();
		SetButton(comic.btnSkip, "Button Next", comic.gameObject);
		SetButton(comic.transform.Find("Button Bg").GetComponent<Button>(), "Button Bg", comic.gameObject);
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
		map.pointContainer = Child(map.gameObject, "Points").transform;
		map.points = new List<MapPoint>();
		for (int level = 1; level <= iSlash.Config.TotalLevel; level++) {
			MapPoint point = Child(map.pointContainer.gameObject, "Level - " + level, typeof(SpriteRenderer), typeof(MapPoint)).GetComponent<MapPoint>();
			point.SetLevel(level);
			map.points.Add(point);
		}
		Root("Music Manager", typeof(AudioSource), typeof(MusicManager));
		Root("Sound Manager", typeof(AudioSource), typeof(SoundManager));
		FillScene();
		SetButtons(menu.mainMenu, mainMenuButtons);
		SetButtons(mapMenu, mapMenuButtons);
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
		Root("EasyTouch", typeof(EasyTouch));
		GameObject controllers = Controllers(typeof(GameController), typeof(GameBoard), typeof(BoosterController),
			typeof(PowerUpController), typeof(BonusController), typeof(SlashLineController), typeof(Combo),
			typeof(GameSoundManager), typeof(TutorialManager), typeof(StarBar));
		Root("Music Manager", typeof(AudioSource), typeof(MusicManager));
		Root("Share Camera", typeof(Camera), typeof(ShareCamera));
		FillScene();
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
			string[] buttons;
			if (popupButtons.TryGetValue(p.Key, out buttons))
				foreach (string name in buttons)
					SetButton(Child(prefab, name, typeof(StandardButton)).GetComponent<Button>(), name, prefab);
			popups.popups.Add(new PopupControllerItem { name = p.Key, prefab = prefab });
		}
		popups.giftPackBottomPopupPrefab = Prefab(controllers, "Gift Pack Bottom Popup", typeof(CNGiftPackBottomPopup));
		controllers.GetComponent<CNPopupController>().energyPackBottomPopupPrefab = Prefab(controllers, "Energy Pack Bottom Popup", typeof(CNEnergyPackBottomPopup));
		return controllers;
	}

	static GameObject Camera()
	{
		GameObject go = Root("Main Camera", typeof(Camera));
		go.tag = "MainCamera";
		return go;
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components)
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
