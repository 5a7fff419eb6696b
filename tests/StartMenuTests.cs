// Jobs 1-5 and 29 (jobs.md §2): the first launch through the opening comic, the main menu's buttons,
// sign-in and sign-out on the WeiXin channel, the map's mode tabs, opening a level and its costs, and
// switching player.
using System.Linq;
using UnityEngine;
using Xunit;

public class StartMenuTests
{
	// Job 1: on a first launch the comic plays (the Animator's clips tell it its steps); a user taps
	// "Button Bg" through it and the menu loads; the comic is marked shown.
	[Fact]
	public void FirstLaunchTapsThroughTheComicToTheMenu()
	{
		using (GameHarness game = new GameHarness()) {
			game.Start();
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<OpeningComic>() != null, 10));
			Assert.Equal(1, PlayerPrefs.GetInt("comic_did_show", 0));
			game.RunUntil(() => false, 120);
			Assert.NotEqual("Menu", GameHarness.activeScene);
			int taps = 0;
			// A tap each 1.5 s, past each clip's one second.
			while (GameHarness.activeScene != "Menu" && taps < 30) {
				GameObject bg = GameObject.Find("Button Bg");
				if (bg != null) {
					bg.GetComponent<Button>().Press();
					taps++;
				}
				game.RunUntil(() => GameHarness.activeScene == "Menu", 90);
			}
			Assert.Equal("Menu", GameHarness.activeScene);
			// Eleven taps step from Comic_1_1 to Comic_2_4, the twelfth closes the ended comic.
			Assert.Equal(12, taps);
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null, 10));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 2: Help, About and Settings open their popups; while one is up the menu takes no tap and the
	// back key closes the popup instead of quitting; More Game shows only on the Android main channels;
	// Exit quits.
	[Fact]
	public void MainMenuButtonsOpenTheirPopupsAndExitQuits()
	{
		using (GameHarness game = new GameHarness()) {
			CNMainMenu menu = game.StartAtMenu();
			Assert.False(menu.btnMoreGame.gameObject.activeSelf);
			foreach (string[] p in new[] { new[] { "Help", "Help" }, new[] { "About", "About" }, new[] { "Settings", "SettingsAndroid" } }) {
				GameHarness.Press(menu, p[0]);
				game.WaitForPopup(p[1]);
				menu.btnExit.Press();
				CloseTopPopup(game, p[1]);
				Assert.False(Engine.hasQuit);
			}
			GameHarness.Press(menu, "Exit");
			Assert.True(game.RunUntil(() => Engine.hasQuit, 10));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
		// A carrier's publish channel shows More Game.
		using (GameHarness game = new GameHarness()) {
			Yodo1SDK.publishChannelCode = PublishChannelCode.CMCC;
			Assert.True(game.StartAtMenu().btnMoreGame.gameObject.activeSelf);
		}
	}

	// Job 3: on the WeiXin channel the first launch's notice closes by its confirm button; the launch's
	// auto-login and a refused "WeiXin Login" leave the offline login panel (no Play, the guest's save);
	// an accepted one switches to the user's own save and shows Play; Settings "Exit" logs out back to
	// the panel. At the next launch the auto-login over the stored Offline signs in as a guest:
	// accepted, it is kept and Play shows.
	[Fact]
	public void WeiXinLoginFailsToTheOfflinePanelSucceedsToTheUsersSaveAndExitLogsOut()
	{
		using (GameHarness game = new GameHarness()) {
			Yodo1SDK.channelCode = "TXWX";
			CNMainMenu menu = game.StartAtMenu();
			Popup notice = game.WaitForPopup("WeiXin Notice");
			GameHarness.Press(notice, "Confirn Button");
			Assert.True(game.RunUntil(() => !notice, 120));
			game.RunUntil(() => false, 60);
			Assert.True(menu.weiXinUIComponent.activeSelf);
			Assert.False(menu.btnPlay.gameObject.activeSelf);

			GameHarness.Press(menu, "WeiXin Login");
			game.RunUntil(() => false, 30);
			Assert.True(menu && menu.weiXinUIComponent.activeSelf);
			Assert.False(menu.btnPlay.gameObject.activeSelf);
			Assert.Equal(UserData.guestPlayerName, DataManager.Instance.currentPlayerId);
			Assert.Equal((int)AndroidLogStates.LoginType.Offline, PlayerPrefs.GetInt(CNAccountManager.loginTypeKey));

			Yodo1SDK.testLoginUser = new GameUserVO { playedId = "wx-1" };
			GameHarness.Press(menu, "WeiXin Login");
			Assert.True(game.RunUntil(() => !menu && Object.FindObjectOfType<CNMainMenu>() != null, 120), game.log.ToString());
			game.RunUntil(() => false, 30);
			menu = Object.FindObjectOfType<CNMainMenu>();
			Assert.Equal("wx-1", DataManager.Instance.currentPlayerId);
			Assert.Equal((int)AndroidLogStates.LoginType.WeiXin, PlayerPrefs.GetInt(CNAccountManager.loginTypeKey));
			Assert.True(menu.btnPlay.gameObject.activeSelf);
			Assert.False(menu.weiXinUIComponent.activeSelf);

			LogOut(game);
			Assert.Equal((int)AndroidLogStates.LoginType.Offline, PlayerPrefs.GetInt(CNAccountManager.loginTypeKey));
			Assert.True(menu.weiXinUIComponent.activeSelf);
			Assert.False(menu.btnPlay.gameObject.activeSelf);

			game.Restart();
			Yodo1SDK.channelCode = "TXWX";
			Yodo1SDK.testLoginUser = new GameUserVO { playedId = "guest-1" };
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null && DataManager.Instance.currentPlayerId == "guest-1", 900), game.log.ToString());
			game.RunUntil(() => false, 30);
			menu = Object.FindObjectOfType<CNMainMenu>();
			Assert.Equal((int)AndroidLogStates.LoginType.Guest, PlayerPrefs.GetInt(CNAccountManager.loginTypeKey));
			Assert.True(menu.btnPlay.gameObject.activeSelf);
			Assert.False(menu.weiXinUIComponent.activeSelf);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 29: a login as another player saves the current player's save and loads the other's; logging
	// out and back in as the first player brings its own save back.
	[Fact]
	public void SwitchingPlayerSavesTheFirstAndLoadsTheOthersSave()
	{
		using (GameHarness game = new GameHarness()) {
			Yodo1SDK.channelCode = "TXWX";
			PlayerPrefs.SetInt("key_weixin_notice_did_show", 1);
			CNMainMenu menu = game.StartAtMenu();
			int startCoins = DataManager.Instance.hardCoin;
			DataManager.Instance.hardCoin = startCoins + 7;

			menu = LogIn(game, menu, "QQ Login", "qq-2");
			Assert.Equal("qq-2", DataManager.Instance.currentPlayerId);
			Assert.Equal(startCoins, DataManager.Instance.hardCoin);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.dataFolder, UserDataIO.savePrefix + UserData.guestPlayerName)));
			DataManager.Instance.hardCoin = startCoins + 20;

			LogOut(game);
			menu = LogIn(game, menu, "Guest Login", UserData.guestPlayerName);
			Assert.Equal(UserData.guestPlayerName, DataManager.Instance.currentPlayerId);
			Assert.Equal(startCoins + 7, DataManager.Instance.hardCoin);

			LogOut(game);
			menu = LogIn(game, menu, "QQ Login", "qq-2");
			Assert.Equal(startCoins + 20, DataManager.Instance.hardCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// A sign-in the SDK accepts as user playerId; the menu reloads.
	static CNMainMenu LogIn(GameHarness game, CNMainMenu menu, string button, string playerId)
	{
		Yodo1SDK.testLoginUser = new GameUserVO { playedId = playerId };
		GameHarness.Press(menu, button);
		Assert.True(game.RunUntil(() => !menu && Object.FindObjectOfType<CNMainMenu>() != null, 120), game.log.ToString());
		game.RunUntil(() => false, 30);
		return Object.FindObjectOfType<CNMainMenu>();
	}

	// Job 4: the Ninja tab asks for its requirements ("Level Mode Req") until the Casual progress
	// reaches ninjaModeMinLevel (20 in the tests' settings), then opens the Ninja map and saves the mode;
	// "Home" and the back key go back to the main menu.
	[Fact]
	public void NinjaTabNeedsCasualProgressAndHomeAndBackGoHome()
	{
		using (GameHarness game = new GameHarness()) {
			CNMainMenu menu = game.StartAtMenu();
			DataManager.Instance.userData.SetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual, 19, false);
			MapMenu mapMenu = game.OpenMap();
			NinjaTab(mapMenu).button.Press();
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Mode Req") != null, 60), game.log.ToString());
			Assert.Equal(LevelMode.Casual, DataManager.Instance.currentLevelMode);
			game.RunUntil(() => false, 60);
			CloseTopPopup(game, "Level Mode Req");
			Assert.True(mapMenu.gameObject.activeSelf);

			GameHarness.Press(mapMenu, "Home");
			game.RunUntil(() => false, 10);
			Assert.True(menu.gameObject.activeSelf);
			Assert.False(mapMenu.gameObject.activeSelf);

			DataManager.Instance.userData.SetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual, 20, false);
			mapMenu = game.OpenMap();
			// Ninja opens for the first time: its popup, then the tutorial points at the tab.
			Popup unlocked = GameHarness.FindPopup("Level Mode Unlocked");
			Assert.NotNull(unlocked);
			GameHarness.Press(unlocked, "Ok");
			game.RunUntil(() => false, 120);
			NinjaTab(mapMenu).button.Press();
			// The map takes input again once it has scrolled and darkened.
			Assert.True(game.RunUntil(() => mapMenu.btnHome.isActive, 300));
			Assert.Null(GameHarness.FindPopup("Level Mode Req"));
			Assert.Equal(LevelMode.Ninja, DataManager.Instance.currentLevelMode);
			Assert.Equal(LevelMode.Ninja, DataManager.Instance.userData.currentLevelMode);
			// The chest on screen, level 10's, takes the Ninja tab's tint as the points do.
			Map map = mapMenu.mainMap;
			Assert.NotEqual(Color.white, map.chests[0].color);
			Assert.Equal(map.points[0].color, map.chests[0].color);

			Engine.PressKey(KeyCode.Escape);
			game.RunUntil(() => false, 10);
			Assert.True(menu.gameObject.activeSelf);
			Assert.False(mapMenu.gameObject.activeSelf);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 5: from level 5 (energyUnlockedLevel) a start costs levelStartEnergyCost (1) energy: without
	// it "PlayCostEnergy" opens "Energy Buy Big Android" and no game; a pre-booster beyond the soft
	// coins opens "CN Soft Coin Buy Content" and stays unselected; one within them is paid on entry.
	// Level 5 made to leave 60%: its popup asks to cut 40%, also where the locale writes decimals with
	// a comma.
	[Fact]
	public void FromLevelFiveAStartCostsEnergyAndPreBoostersCostSoftCoins()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		using (GameHarness game = new GameHarness()) {
			string levels = System.IO.Path.Combine(game.resourcesFolder, "Data", "LevelData.xml");
			System.IO.File.WriteAllText(levels, System.IO.File.ReadAllText(levels).Replace("<p>0.4</p><sc_n>5</sc_n></settings><shape>", "<p>0.6</p><sc_n>5</sc_n></settings><shape>"));
			game.StartAtMenu();
			DataManager data = DataManager.Instance;
			data.userData.SetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual, 4, false);
			data.ChangeInGameItemCount(data.energyItem, 0);
			data.softCoin = 500;
			game.OpenMap();

			Popup levelStart = game.OpenLevelStart(5);
			Assert.Equal("切掉40%的竹子", levelStart.GetComponentsInChildren<LevelStartReqItem>().Single().label.text);
			GameHarness.Press(levelStart, "PlayCostEnergy");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Energy Buy Big Android") != null, 60));
			game.RunUntil(() => false, 120);
			Assert.Equal("Menu", GameHarness.activeScene);
			Assert.Equal(0, data.energyItem.count);
			CloseTopPopup(game, "Energy Buy Big Android");

			data.ChangeInGameItemCount(data.energyItem, 5);
			levelStart = game.OpenLevelStart(5);
			PreBoosterButton preBooster = levelStart.GetComponentsInChildren<PreBoosterButton>().First(b => b.preBoosterType != PreBoosterType.None);
			PreBooster item = data.GetPreBooster(preBooster.preBoosterType);
			Assert.True(item.settings.cost > 500);
			preBooster.Press();
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("CN Soft Coin Buy Content") != null, 60));
			Assert.Equal(0, preBooster.count);
			CloseTopPopup(game, "CN Soft Coin Buy Content");

			data.softCoin = item.settings.cost + 500;
			levelStart = game.OpenLevelStart(5);
			preBooster = levelStart.GetComponentsInChildren<PreBoosterButton>().First(b => b.preBoosterType == item.settings.boosterType);
			preBooster.Press();
			Assert.Equal(1, preBooster.count);
			GameHarness.Press(levelStart, "PlayCostEnergy");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
			game.RunUntil(() => false, 60);
			Assert.Equal(5, Object.FindObjectOfType<GameController>().level);
			Assert.Equal(4, data.energyItem.count);
			Assert.Equal(500, data.softCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
		System.Globalization.CultureInfo.CurrentCulture = culture;
	}

	static void CloseTopPopup(GameHarness game, string name)
	{
		Engine.PressKey(KeyCode.Escape);
		Assert.True(game.RunUntil(() => GameHarness.FindPopup(name) == null, 120), name + " stays");
		game.RunUntil(() => false, 60);
	}

	static LevelModeButton NinjaTab(MapMenu mapMenu)
	{
		return mapMenu.levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja);
	}

	// Settings "Exit": the sign-out back to the login panel.
	static void LogOut(GameHarness game)
	{
		GameHarness.Press(game.OpenSettings(), "Exit");
		game.RunUntil(() => false, 60);
	}
}
