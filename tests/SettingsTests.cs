// Settings (jobs.md §2 job 20), the contact and about popups opened from them (job 23), the cheat
// console opened by the secret code in the settings and its commands, the Space-key win (job 27),
// and the save files: progress and coins loaded again after a restart, the backup taking over
// from an unreadable save, and a save that fails.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	// The settings' "About", then the about popup closed.
	static void About(GameHarness game, Popup settings)
	{
		GameHarness.Press(settings, "About");
		game.RunUntil(() => false, 40);
		game.Close(GameHarness.FindPopup("About"));
	}

	static void Press(Popup popup, string buttonName, int times)
	{
		for (int i = 0; i < times; i++)
			GameHarness.Press(popup, buttonName);
	}

	static GameCommandLine console {
		get { return CheatManager.Instance.commandLine; }
	}

	// Types a line into the console's input; the typed return runs it. Gives the text the console
	// shows under its buttons.
	static string Command(GameHarness game, string line)
	{
		GUI.testTypedText = line + "\n";
		game.RunUntil(() => false, 1);
		return (string)typeof(GameCommandLine).GetField("logStr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
	}

	// The secret code in one settings session: Sound twice, Music more than 20 times, then About.
	static void OpenConsole(GameHarness game)
	{
		Popup settings = game.OpenSettings();
		Press(settings, "Sound", 2);
		Press(settings, "Music", 21);
		GameHarness.Press(settings, "About");
		game.RunUntil(() => false, 40);
		Assert.True(console.enabled);
		game.Close(GameHarness.FindPopup("About"));
		game.Close(settings);
	}

	// The level from its map point, "Level Start" and its "PlayCostEnergy", into the Game scene.
	static void PlayLevel(GameHarness game, int level)
	{
		game.OpenMap();
		GameHarness.Press(game.OpenLevelStart(level), "PlayCostEnergy");
		Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
		game.RunUntil(() => false, 120);
	}

	static UserData user {
		get { return DataManager.Instance.userData; }
	}

	[Fact]
	public void SettingsButtonsSwitchSoundMusicLanguageAndQuality()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			Popup popup = game.OpenSettings();
			SettingsPopupContent settings = (SettingsPopupContent)popup.content;
			Assert.Equal("zh-CN", I2.Loc.LocalizationManager.CurrentLanguageCode);
			Assert.Equal("音乐", settings.labelMusic.text);

			GameHarness.Press(popup, "Sound");
			GameHarness.Press(popup, "Music");
			Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", -1));
			Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", -1));
			Assert.False(DataManager.Instance.isSoundEnabled);
			Assert.False(settings.buttonMusic.isOn);
			GameHarness.Press(popup, "Sound");
			Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled", -1));

			// The language button's next item; the popup's labels follow at once.
			GameHarness.Press(popup, "Language");
			Assert.Equal("zh-TW", I2.Loc.LocalizationManager.CurrentLanguageCode);
			Assert.Equal("音樂", settings.labelMusic.text);
			Assert.Equal("設定", popup.titleText);

			// Medium -> High: stored, and the reminder about high quality is shown.
			GameHarness.Press(popup, "Quality");
			Assert.Equal(QualityManager.QualityPreset.High, QualityManager.selectedQualityPreset);
			Assert.Equal("High", PlayerPrefs.GetString("QualityPreset"));
			game.RunUntil(() => false, 40);
			Popup reminder = GameHarness.FindPopup("Text Info");
			Assert.NotNull(reminder);
			game.Close(reminder);
			Assert.False(reminder);

			// The battery-save row is hidden; off this channel the WeiXin layout (and its Exit) too; FAQ
			// stands in for Help.
			Assert.DoesNotContain(popup.GetComponentsInChildren<Button>(), b => b.buttonName == "BatterySave" || b.buttonName == "Exit" || b.buttonName == "Help");
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void SettingsFaqOpensContactUsAndAboutOpensTheVersion()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			Popup settings = game.OpenSettings();
			GameHarness.Press(settings, "FAQ");
			game.RunUntil(() => false, 40);
			CNContactUsContent contact = (CNContactUsContent)GameHarness.FindPopup("Contact Us").content;
			Assert.Equal("联系我们", contact.labelTitle.text);
			Assert.Equal("客服电话", contact.labelContent.text);
			game.Close(contact.popup);
			Assert.Null(GameHarness.FindPopup("Contact Us"));

			GameHarness.Press(settings, "About");
			game.RunUntil(() => false, 40);
			CNAboutContent about = (CNAboutContent)GameHarness.FindPopup("About").content;
			Assert.Equal("版本 " + Yodo1SDK.BundleVersion, about.labelInfoNormal.text);
			Assert.True(about.labelInfoNormal.gameObject.activeSelf);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void TheSecretCodeOpensTheConsoleOnlyWhenComplete()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			Assert.False(console.enabled);
			Popup settings = game.OpenSettings();
			// Music 20 times is one short: About then starts the code over.
			Press(settings, "Sound", 2);
			Press(settings, "Music", 20);
			About(game, settings);
			Assert.False(console.enabled);
			// About before the end clears what came before it.
			Press(settings, "Sound", 2);
			Press(settings, "Music", 10);
			About(game, settings);
			Press(settings, "Music", 11);
			About(game, settings);
			Assert.False(console.enabled);
			// Closing the settings starts the code over too.
			Press(settings, "Sound", 2);
			Press(settings, "Music", 21);
			game.Close(settings);
			settings = game.OpenSettings();
			About(game, settings);
			Assert.False(console.enabled);

			Press(settings, "Sound", 2);
			Press(settings, "Music", 21);
			GameHarness.Press(settings, "About");
			game.RunUntil(() => false, 2);
			Assert.True(console.enabled);
			// Its "x" hides it again.
			GUI.testPressedButton = "  x  ";
			game.RunUntil(() => false, 1);
			Assert.False(console.enabled);
		}
	}

	[Fact]
	public void ConsoleSetsCoinsAndEnergyAndRejectsBadCommands()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			OpenConsole(game);

			Assert.Equal("#设置金币: 321", Command(game, "set hc 321"));
			Assert.Equal(321, user.hardCoin);
			Assert.Equal("#设置银币: 4500", Command(game, "SET SC 4500"));
			Assert.Equal(4500, user.softCoin);
			// Energy is set as given, above its maximum too.
			Assert.Equal("#设置能量: 77", Command(game, "set en 77"));
			Assert.Equal(77, DataManager.Instance.energyItem.count);
			Assert.Contains("set lv [level] [stars] [score]", Command(game, "help"));

			// The Enter button runs what was typed as the return does.
			GUI.testTypedText = "set hc 400";
			GUI.testPressedButton = "Enter";
			game.RunUntil(() => false, 1);
			Assert.Equal(400, user.hardCoin);

			Assert.Equal("#指令不存在!", Command(game, "set xx 5"));
			Assert.Equal("#指令不存在!", Command(game, "set"));
			Assert.Equal("#请输入指令", Command(game, "hello"));
			Assert.Equal("#请进入战斗后再执行该命令.", Command(game, "set win"));
			// A set command without its value is refused; nothing changes.
			Assert.Equal("#指令不存在!", Command(game, "set hc"));
			Assert.Equal(400, user.hardCoin);
			Assert.Equal(4500, user.softCoin);
			// The save holds the console's values.
			string save = game.SavedUserData();
			Assert.Contains("<hardCoin>400</hardCoin><softCoin>4500</softCoin>", save);

			// In a level, before any cut, "set win" wins it.
			int logged = game.log.ToString().Length;
			PlayLevel(game, 1);
			Command(game, "set win");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 600), game.log.ToString());
			Assert.Equal(1, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			Assert.DoesNotContain("Exception", game.log.ToString().Substring(logged));
		}
	}

	[Fact]
	public void ConsoleUnlocksLevelsSwitchesPlayerExportsAndGivesInfiniteEnergy()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			OpenConsole(game);
			string firstPlayer = user.playerId;

			// set lv L stars score: levels 1..L finished, then the menu is loaded again.
			CNMainMenu menu = Object.FindObjectOfType<CNMainMenu>();
			Assert.Equal("#关卡解锁至: [5]", Command(game, "set lv 5 2 1234"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null && Object.FindObjectOfType<CNMainMenu>() != menu, 600), game.log.ToString());
			Assert.Equal(5, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			Assert.Equal(2, user.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 3).stars);
			Assert.Equal(1234, user.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 5).score);

			// set ie: infinite energy (the console still answers with its error text).
			Assert.Equal("#指令不存在!", Command(game, "set ie"));
			Assert.True(DataManager.Instance.IsUserWithEnergyInfiniteBuff);

			// show ud: the player's data as XML under Output/.
			string shown = Command(game, "show ud");
			Assert.StartsWith("#用户数据 [" + firstPlayer + "] 存储于: " + Path.Combine(game.dataFolder, "Output"), shown);
			string export = shown.Substring(shown.IndexOf(": ") + 2);
			Assert.EndsWith("UserData_" + firstPlayer + ".xml", export);
			Assert.True(File.Exists(export), shown);
			Assert.Contains("1234", File.ReadAllText(export));

			// set uid id: another player, with their own (new) progress; then back.
			Assert.Equal("#切换用户数据: [tester2]", Command(game, "set uid tester2"));
			game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null, 600);
			Assert.Equal("tester2", user.playerId);
			Assert.Equal(0, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			Command(game, "set uid " + firstPlayer);
			game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null, 600);
			Assert.Equal(firstPlayer, user.playerId);
			Assert.Equal(5, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
		}
	}

	[Fact]
	public void SpaceWinsTheLevelAndProgressAndCoinsAreLoadedAfterARestart()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			// The cheat manager comes with the settings: nothing else in these scenes asks for it.
			game.Close(game.OpenSettings());
			PlayLevel(game, 1);
			int softCoin = user.softCoin;
			// Under the cap, so the level's energy reward shows.
			int energy = 1;
			DataManager.Instance.ChangeInGameItemCount(DataManager.Instance.energyItem, energy);
			Engine.PressKey(KeyCode.Space);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 600), game.log.ToString());
			Assert.Equal(1, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			int stars = user.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1).stars;
			Assert.True(stars > 0);
			Assert.True(user.softCoin > softCoin);
			int energyReward = DataManager.Instance.adSettings.rewardEnergySet[Object.FindObjectOfType<GameController>().totalStars - 1];
			Assert.Equal(energy + energyReward, DataManager.Instance.energyItem.count);
			Assert.DoesNotContain("Exception", game.log.ToString());
			softCoin = user.softCoin;
			string playerId = user.playerId;

			game.Restart();
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
			Assert.Equal(playerId, user.playerId);
			Assert.Equal(1, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			Assert.Equal(stars, user.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1).stars);
			Assert.Equal(softCoin, user.softCoin);
		}
	}
	[Fact]
	public void TheBackupTakesOverWhenTheSaveIsUnreadable()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			game.Close(game.OpenSettings());
			PlayLevel(game, 1);
			Engine.PressKey(KeyCode.Space);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 600), game.log.ToString());
			string save = game.saveFile;
			// The next launch loads the save and keeps a backup of it; then level 2 is won and saved.
			game.Restart();
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
			Assert.True(File.Exists(save + "_Backup"));
			game.Close(game.OpenSettings());
			PlayLevel(game, 2);
			Engine.PressKey(KeyCode.Space);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 600), game.log.ToString());
			Assert.Equal(2, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));

			// The save is unreadable at the next launch: the backup's progress is loaded.
			game.Restart(() => File.WriteAllText(save, "garbled"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
			Assert.Contains("Main Save is Failed: UserData_" + user.playerId + "   --> Using backup", game.log.ToString());
			Assert.DoesNotContain("CheckSum_Error: " + Path.GetFileName(save) + "_Backup", game.log.ToString());
			Assert.Equal(1, user.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
			Assert.Equal("garbled", File.ReadAllText(save + "_CheckSum_Error"));
		}
	}

	[Fact]
	public void WithoutTheCodecTheSaveFailsAndItsPopupRetriesUntilASaveIsWritten()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			game.Close(game.OpenSettings());
			PlayLevel(game, 1);
			string save = game.saveFile;
			File.Delete(save);
			// Without the codec the save cannot be written: the level's completion is not saved.
			Crypto.codec = null;
			Engine.PressKey(KeyCode.Space);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("User Data Save Failed") != null, 600), game.log.ToString());
			Popup popup = GameHarness.FindPopup("User Data Save Failed");
			game.RunUntil(() => false, 40);
			Assert.Equal("无法保存", popup.titleText);
			Assert.False(popup.closeButtonVisible);
			Assert.False(File.Exists(save));

			GameHarness.Press(popup, "Retry");
			game.RunUntil(() => false, 40);
			Assert.True(popup);
			Assert.False(File.Exists(save));

			// The test's own codec: now the save can be written, and the retry closes the popup.
			Crypto.codec = b => b;
			GameHarness.Press(popup, "Retry");
			game.RunUntil(() => false, 40);
			Assert.False(popup);
			Assert.True(File.Exists(save));
		}
	}
}
