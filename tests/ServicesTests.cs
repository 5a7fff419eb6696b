// Jobs 17, 18, 19 and 21 of jobs.md §2 (special events, daily resets, ads for rewards, CD key):
// through the start, the popup or the button the user presses, behind the hidden-data barrier, with
// the SDK stand-ins answering as DESIGN.md says unless the test's own call sets their hook.
using I2.Loc;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	// Job 17: an event entry of the extends settings, switched on and timed by the stored EVENT_SET
	// (online parameters answer nothing): without its bundle, or with a bundle whose data stays
	// hidden, the failure is logged, the event stays inactive and the map shows only the main tabs.
	[Fact]
	public void ASpecialEventWithoutReadableBundleStaysOffTheMap()
	{
		foreach (bool bundleShips in new[] { false, true }) {
			using (GameHarness game = new GameHarness()) {
				string extends = System.IO.Path.Combine(game.resourcesFolder, "Data", "GameSettingsExtends.xml");
				System.IO.File.WriteAllText(extends, System.IO.File.ReadAllText(extends).Replace("<specialEvent/>",
					"<specialEvent><x><id>weekly</id><bundle>Event_Weekly</bundle><active>0</active><rewardCoin>0</rewardCoin>"
					+ "<data><n>weekly</n><v>1</v><u></u><ml>1</ml><st>0</st><et>0</et></data></x></specialEvent>"));
				if (bundleShips) {
					System.IO.Directory.CreateDirectory(System.IO.Path.Combine(game.resourcesFolder, "Bundle", "Android"));
					System.IO.File.WriteAllBytes(System.IO.Path.Combine(game.resourcesFolder, "Bundle", "Android", "Event_Weekly.bytes"), new byte[] { 1, 2, 3 });
				}
				long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				PlayerPrefs.SetString(OnlineEventsVO.KEY_LOCAL_DATA, "weekly_" + (now - 3600) + "_" + (now + 86400) + "_3|10086");
				game.StartAtMenu();
				GameHarness.FinishLevels(5);
				MapMenu mapMenu = game.OpenMap();

				SpecialEventSettings settings = DataManager.Instance.GetSpecialEventSettings("weekly");
				Assert.True(settings.isActive);
				Assert.Equal(now + 86400, settings.eventUserData.endTime);
				Assert.Contains(bundleShips ? "weekly Assets are corrupted!" : "Can't Find bytes Object", game.log.ToString());
				Assert.False(DataManager.Instance.GetSpecialEvent("weekly").isActive);
				Assert.DoesNotContain(mapMenu.levelModeButtonCtrl.buttons, b => b.levelSetName == "weekly");
				Assert.Contains(mapMenu.levelModeButtonCtrl.buttons, b => b.levelSetName == Level.mainLevelSetName);
				Assert.DoesNotContain("Exception", game.log.ToString());
			}
		}
	}

	// Job 18: the player quits, then launches again on another day: the day's video-ad counters and
	// the saved daily hard-coin reward count reset and the new day is stored; on the same day they stay.
	// So with the week: a launch more than a week after the stored Sunday resets the weekly count and
	// stores this week's Sunday; within the week it stays.
	[Fact]
	public void ALaunchOnANewDayOrWeekResetsItsCountersAndTheSameDayKeepsThem()
	{
		System.DateTime sunday = System.DateTime.Today.AddDays(-(int)System.DateTime.Today.DayOfWeek);
		string saved = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "services-test-" + System.Guid.NewGuid().ToString("N"));
		int today;
		using (GameHarness game = new GameHarness()) {
			game.Start();
			Assert.True(game.RunUntil(() => MainController.Instance != null, 10), game.log.ToString());
			today = PlayerPrefs.GetInt(DataManager.LastQuitDay);
			PlayerPrefs.SetInt("EnergyVideoAdPlay", 3);
			PlayerPrefs.SetInt("CoinVideoAdPlay", 2);
			DataManager.Instance.userData.SetInt("todayHardCoinRewardTimes", 4);
			DataManager.Instance.userData.SetInt("weekHardCoinRewardTimes", 5);
			PlayerPrefs.Save();
			GameHarness.CopyFolder(game.dataFolder, saved);
		}
		try {
			foreach (bool newDay in new[] { true, false }) {
				using (GameHarness game = new GameHarness()) {
					GameHarness.CopyFolder(saved, game.dataFolder);
					PlayerPrefs.SetInt(DataManager.LastQuitDay, newDay ? today - 1 : today);
					PlayerPrefs.SetString("LastSunDay", (newDay ? System.DateTime.Today.AddDays(-8) : sunday).ToString("yyyy-MM-dd"));
					game.Start();
					Assert.True(game.RunUntil(() => MainController.Instance != null, 10), game.log.ToString());
					Assert.Equal(today, PlayerPrefs.GetInt(DataManager.LastQuitDay));
					Assert.Equal(newDay ? 0 : 3, PlayerPrefs.GetInt("EnergyVideoAdPlay"));
					Assert.Equal(newDay ? 0 : 2, PlayerPrefs.GetInt("CoinVideoAdPlay"));
					Assert.Equal(newDay ? 0 : 4, DataManager.Instance.userData.GetInt("todayHardCoinRewardTimes"));
					Assert.Equal(newDay ? 0 : 5, DataManager.Instance.userData.GetInt("weekHardCoinRewardTimes"));
					Assert.Equal(sunday.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("LastSunDay"));
				}
			}
		} finally {
			System.IO.Directory.Delete(saved, true);
		}
	}

	// Job 19: the Android build offers no rewarded video: the energy popup hides its "Watch" and the
	// map's coin-video side button (iOS devices only) hides itself, even when an ad would finish.
	[Fact]
	public void AndroidOffersNoRewardedVideoForEnergyOrCoins()
	{
		using (GameHarness game = new GameHarness()) {
			Yodo1SDK.testVideoAdFinishes = true;
			game.StartAtMenu();
			GameHarness.FinishLevels(5);
			MapMenu mapMenu = game.OpenMap();
			Assert.False(mapMenu.cnButtonAdVideo.gameObject.activeSelf);

			DataManager data = DataManager.Instance;
			int energy = data.energyItem.count;
			GameHarness.Press(Dashboard.Instance.energyCell, "Plus");
			Popup popup = game.WaitForPopup("Energy Buy Big Android");
			Assert.Contains(popup.GetComponentsInChildren<Button>(true), b => b.buttonName == "Watch");
			Assert.DoesNotContain(popup.GetComponentsInChildren<Button>(), b => b.buttonName == "Watch");
			Assert.Equal(energy, data.energyItem.count);
			Assert.Equal(0, PlayerPrefs.GetInt("EnergyVideoAdPlay"));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 21: the code goes to the CD-key server; a refused or empty code shows the wrong-key tip and
	// grants nothing; an accepted one opens "CN CDKey Reward", which grants its rewards at once.
	[Fact]
	public void CDKeyRefusedOrEmptyGrantsNothingAndAcceptedGrantsTheRewards()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			Popup settings = game.OpenSettings();
			SettingsPopupContent content = (SettingsPopupContent)settings.content;
			DataManager data = DataManager.Instance;
			int hard = data.hardCoin;
			string wrongKey = LocalizationManager.GetTermTranslation("CDKEY/WRONG_KEY");

			content.inputField.text = "ABC123";
			GameHarness.Press(settings, "CDKey");
			game.RunUntil(() => false, 10);
			Assert.Equal(wrongKey, content.tip.tipString);
			Assert.Null(GameHarness.FindPopup("CN CDKey Reward"));
			Assert.Equal(hard, data.hardCoin);

			content.tip.HideTip();
			content.inputField.text = "";
			GameHarness.Press(settings, "CDKey");
			game.RunUntil(() => false, 10);
			Assert.Equal(wrongKey, content.tip.tipString);
			Assert.Null(GameHarness.FindPopup("CN CDKey Reward"));

			int shield = data.GetInGameItem(BoosterType.Shield).count;
			int soft = data.softCoin;
			Yodo1SDK.testCDKeyAnswer = "{\"code\":1,\"reward\":{\"Shield\":\"2\",\"HardCoin\":\"50\",\"SoftCoin\":\"300\",\"EnergyPackMid\":\"2\"}}";
			content.inputField.text = "GIFT2018";
			GameHarness.Press(settings, "CDKey");
			Popup reward = game.WaitForPopup("CN CDKey Reward");
			Assert.Equal(hard + 50, data.hardCoin);
			Assert.Equal(soft + 300, data.softCoin);
			Assert.Equal(shield + 2, data.GetInGameItem(BoosterType.Shield).count);
			Assert.Equal(2, data.energyPackMidCount);
			GameHarness.Press(reward, "Ok");
			Assert.True(game.RunUntil(() => !reward, 120));

			// A code with more than six rewards shows six and grants all of them.
			Yodo1SDK.testCDKeyAnswer = "{\"code\":1,\"reward\":{\"Shield\":\"1\",\"Bomb\":\"1\",\"Thunderbolt\":\"1\",\"PowerSlash\":\"1\",\"DragonBreath\":\"1\",\"SoftCoin\":\"1\",\"HardCoin\":\"1\"}}";
			content.inputField.text = "GIFT2019";
			GameHarness.Press(settings, "CDKey");
			reward = game.WaitForPopup("CN CDKey Reward");
			Assert.Equal(hard + 51, data.hardCoin);
			Assert.Equal(shield + 3, data.GetInGameItem(BoosterType.Shield).count);
			GameHarness.Press(reward, "Ok");
			Assert.True(game.RunUntil(() => !reward, 120));
			Assert.DoesNotContain("Exception", game.log.ToString());

			// Kept across a relaunch, as is the one-yuan refill's count that the quit raises.
			game.Restart();
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
			Assert.Equal(2, DataManager.Instance.energyPackMidCount);
			Assert.Equal(1, DataManager.Instance.refillEnergyFirstBuyCount);
		}
	}
}
