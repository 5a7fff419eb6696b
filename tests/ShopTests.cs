// Jobs 12-16 (jobs.md §2): shop, gift packs and props; buying hard coins; energy; roadblocks;
// map chests and timed gifts, through the Menu scene's buttons and the popups the game opens.
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// The map, reached as a user reaches it: the menu's "Play".
	static Map OpenMap(GameHarness game, int finishedLevels = 5, int stars = 3)
	{
		game.StartAtMenu();
		GameHarness.FinishLevels(finishedLevels, stars);
		// The Ninja mode's unlock tutorial (from level 20) was seen.
		DataManager.Instance.isNinjaLevelsTutorialShowed = true;
		game.OpenMap();
		return Object.FindObjectOfType<Map>();
	}

	static Popup OpenShopFromDashboard(GameHarness game, string cellName)
	{
		Dashboard dashboard = Dashboard.Instance;
		DashboardCell cell = new[] { dashboard.energyCell, dashboard.softCoinCell, dashboard.hardCoinCell }.First(c => c.cellName == cellName);
		GameHarness.Press(cell, "Plus");
		game.RunUntil(() => false, 30);
		return GameHarness.FindPopup("Shop");
	}

	// Job 13: a coin pack of the shop's coin tab (Dashboard "Hard Coin"), bought through the
	// pay SDK stand-in: nothing while billing answers unpaid, the pack's coins once when it answers paid.
	[Fact]
	public void HardCoinPackIsGrantedOnlyWhenBillingAnswersPaid()
	{
		foreach (bool paid in new[] { false, true })
			using (GameHarness game = new GameHarness()) {
				OpenMap(game);
				DataManager data = DataManager.Instance;
				int coins = data.hardCoin;
				HardCoinBuySettings pack = data.hardCoinBuySettings.First(s => s.id == "HardCoin60");
				if (paid)
					Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
				Popup shop = OpenShopFromDashboard(game, "Hard Coin");
				Assert.NotNull(shop);

				GameHarness.Press(shop, pack.id);
				// The receipt is saved while the answer is awaited.
				Assert.Contains("<receipt>", game.SavedUserData());
				// A second purchase while one is pending is refused.
				bool secondAnswered = false;
				GameAPI.Instance.BuyHardCoinWithCurrency(pack.name, (ok, res) => secondAnswered = true, PayType.carriers);
				game.RunUntil(() => false, 60);

				Assert.False(secondAnswered);
				Assert.Equal(paid ? coins + pack.amount : coins, data.hardCoin);
				Assert.DoesNotContain("<receipt>", game.SavedUserData());
				Assert.False(PurchaseManager.IsOnPurchasing);
				// The result shows in an info popup (complete or failed); the shop closed.
				Assert.NotNull(GameHarness.FindPopup("Item Buy Info"));
				Assert.Null(GameHarness.FindPopup("Shop"));
				game.RunUntil(() => false, 200);
				Assert.Equal(paid ? coins + pack.amount : coins, data.hardCoin);
				Assert.DoesNotContain("Exception", game.log.ToString());
			}
	}

	// The shop's item for a prop (Dashboard "Soft Coin" opens the props tab), tapped: its "Prop Buy" popup.
	static Popup OpenPropBuy(GameHarness game, string propName, bool fromSideButton = false)
	{
		Popup shop;
		if (fromSideButton) {
			// The map's shop button opens the packs tab; the "Prop" tab shows the props.
			Object.FindObjectOfType<MapMenu>().cnShopButton.button.Press();
			game.RunUntil(() => false, 30);
			shop = GameHarness.FindPopup("Shop");
			Assert.NotNull(shop);
			Assert.Empty(shop.GetComponentsInChildren<CNPropBuyPopupItem>());
			GameHarness.Press(shop, "Prop");
		}
		else
			shop = OpenShopFromDashboard(game, "Soft Coin");
		Assert.NotNull(shop);
		CNPropBuyPopupItem item = shop.GetComponentsInChildren<CNPropBuyPopupItem>().First(i => i.itemData.propName == propName);
		item.standartButton.Press();
		game.RunUntil(() => false, 30);
		Popup popup = GameHarness.FindPopup("Prop Buy");
		Assert.NotNull(popup);
		return popup;
	}

	// Job 12: "Prop Buy" "Purchase" with hard coins: a booster ("Add" and "Minus" set the count and the
	// price), and an energy pack.
	[Fact]
	public void PropBuyPurchaseSpendsHardCoinsForTheProp()
	{
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			data.hardCoin = 100;
			int shields = data.GetInGameItem("Shield").count;

			Popup popup = OpenPropBuy(game, "Shield", true);
			CNShopPropPopupContent content = (CNShopPropPopupContent)popup.content;
			foreach (string button in new[] { "Add", "Add", "Minus" }) {
				GameHarness.Press(popup, button);
				game.RunUntil(() => false, 1);
			}
			Assert.Equal("2", content.propItemCountLabel.text);
			Assert.Equal("20", content.purchaseLabelComponent.labelText.text);
			GameHarness.Press(popup, "Purchase");
			game.RunUntil(() => false, 30);
			Assert.Equal(100 - 20, data.hardCoin);
			Assert.Equal(shields + 2, data.GetInGameItem("Shield").count);
			Assert.Null(GameHarness.FindPopup("Error"));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			data.hardCoin = 100;

			GameHarness.Press(OpenPropBuy(game, "EnergyPackMid"), "Purchase");
			game.RunUntil(() => false, 30);
			Assert.Equal(100 - 15, data.hardCoin);
			Assert.Equal(1, data.energyPackMidCount);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 12's rules: short of hard coins, "Purchase" opens the hard-coin shop and takes nothing;
	// GameAPI.ChangeCoin refuses a negative balance.
	[Fact]
	public void PropBuyWithoutEnoughHardCoinsOpensTheHardCoinShop()
	{
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			data.hardCoin = 9;
			int shields = data.GetInGameItem("Shield").count;

			GameHarness.Press(OpenPropBuy(game, "Shield"), "Purchase");
			game.RunUntil(() => false, 30);
			Assert.NotNull(GameHarness.FindPopup("Hard Coin Buy"));
			Assert.Equal(9, data.hardCoin);
			Assert.Equal(shields, data.GetInGameItem("Shield").count);
			// The spend under the shop refuses a negative balance, and money is never a coin balance.
			Assert.False(GameAPI.Instance.ChangeCoin(-10, CoinType.Hard));
			Assert.False(GameAPI.Instance.ChangeCoin(-1, CoinType.Currency));
			Assert.Equal(9, data.hardCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
			// A paid top-up in that shop goes on with the waiting prop purchase.
			Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
			GameHarness.Press(GameHarness.FindPopup("Hard Coin Buy"), "HardCoin60");
			game.RunUntil(() => false, 200);
			Assert.Equal(9 + 60 - 10, data.hardCoin);
			Assert.Equal(shields + 1, data.GetInGameItem("Shield").count);
			Assert.Null(GameHarness.FindPopup("Hard Coin Buy"));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Dashboard "Energy" with energy spent down to count: "Energy Buy Big Android".
	static Popup OpenEnergyBuy(GameHarness game, int count)
	{
		DataManager.Instance.SetInGameItemCountByName("Energy", count);
		GameHarness.Press(Dashboard.Instance.energyCell, "Plus");
		game.RunUntil(() => false, 30);
		Popup popup = GameHarness.FindPopup("Energy Buy Big Android");
		Assert.NotNull(popup);
		return popup;
	}

	// Job 14: infinite energy bought with hard coins after a relaunch (the timer rebuilt from no saved
	// start is spent): coins down by oneHourInfiniteEnergyCost, energy full, the buff on with its
	// timer running, and the energy cell then opens nothing.
	[Fact]
	public void InfiniteEnergyWithHardCoinsStartsTheBuffAndItsTimer()
	{
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			game.Restart();
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
			game.RunUntil(() => false, 30);
			game.OpenMap();
			DataManager data = DataManager.Instance;
			data.hardCoin = 100;
			Popup popup = OpenEnergyBuy(game, 1);

			GameHarness.Press(popup, "InfiniteEnergyHardCoin");
			game.RunUntil(() => false, 60);
			Assert.Equal(100 - data.oneHourInfiniteEnergyCost, data.hardCoin);
			Assert.Equal(data.energyItem.settings.maxAmount, data.energyItem.count);
			Assert.True(data.IsUserWithEnergyInfiniteBuff);
			Assert.True(data.IsUserEnergyInfinite);
			Assert.NotNull(data.energyInfiniteTimer);
			Assert.False(data.energyInfiniteTimer.isTimeUp);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 14's rules: the refill is the money SKU (RefillEnergyFirst) on Android: unpaid, nothing
	// changes; paid, energy is full. Short of hard coins for infinite energy: the hard-coin shop.
	[Fact]
	public void EnergyRefillIsPaidMoneyAndInfiniteNeedsTheHardCoins()
	{
		foreach (bool paid in new[] { false, true })
			using (GameHarness game = new GameHarness()) {
				OpenMap(game);
				DataManager data = DataManager.Instance;
				data.hardCoin = 100;
				if (paid)
					Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
				GameHarness.Press(OpenEnergyBuy(game, 1), "EnergyPurchase");
				// The pay channel asks for the wallet first.
				game.RunUntil(() => false, 30);
				GameHarness.Press(GameHarness.FindPopup("CN Mixture Purchase Popup Content"), "ZhiFuBao");
				game.RunUntil(() => false, 60);
				Assert.Equal(100, data.hardCoin);
				Assert.Equal(paid ? data.energyItem.settings.timeCost.maxAutoFillCount : 1, data.energyItem.count);
				Assert.Equal(paid ? 1 : 0, data.refillEnergyFirstBuyCount);
				Assert.DoesNotContain("Exception", game.log.ToString());
			}
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			data.hardCoin = data.oneHourInfiniteEnergyCost - 1;
			GameHarness.Press(OpenEnergyBuy(game, 1), "InfiniteEnergyHardCoin");
			game.RunUntil(() => false, 60);
			Assert.NotNull(GameHarness.FindPopup("Hard Coin Buy"));
			Assert.Equal(data.oneHourInfiniteEnergyCost - 1, data.hardCoin);
			Assert.False(data.IsUserEnergyInfinite);
			Assert.Equal(1, data.energyItem.count);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Levels 1-25 won with the given stars, the map shown, roadblock R1 (level 25) tapped.
	static Popup OpenRoadblock(GameHarness game, int stars)
	{
		Map map = OpenMap(game, 25, stars);
		map.roadblocks.First(r => r.roadblockId == "R1").Press();
		game.RunUntil(() => false, 30);
		Popup popup = GameHarness.FindPopup("Roadblock");
		Assert.NotNull(popup);
		return popup;
	}

	// Job 15: roadblock R1 without the stars, passed with hard coins ("Purchase"); the level behind it
	// then opens from its point.
	[Fact]
	public void RoadblockPurchaseWithHardCoinsUnlocksIt()
	{
		using (GameHarness game = new GameHarness()) {
			Popup popup = OpenRoadblock(game, 1);
			DataManager data = DataManager.Instance;
			data.hardCoin = 100;
			int cost = data.GetRoadblockSettings("R1").cost;
			Assert.False(data.IsRoadblockUnlocked("R1", LevelMode.Casual));

			GameHarness.Press(popup, "Purchase");
			game.RunUntil(() => false, 120);
			Assert.Equal(100 - cost, data.hardCoin);
			Assert.True(data.IsRoadblockUnlocked("R1", LevelMode.Casual));
			Assert.Null(GameHarness.FindPopup("Roadblock"));
			Assert.Contains("R1", game.SavedUserData().Substring(game.SavedUserData().IndexOf("<roadblocks")));
			game.OpenLevelStart(26);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 15's rules: the free "Unlock" only with the mode's stars (25 < 60 here: no such button); short
	// of hard coins, "Purchase" opens the hard-coin shop and unlocks nothing; with 75 stars it is free.
	[Fact]
	public void RoadblockIsFreeOnlyWithTheStarsAndPaidOnlyWithTheCoins()
	{
		using (GameHarness game = new GameHarness()) {
			Popup popup = OpenRoadblock(game, 1);
			DataManager data = DataManager.Instance;
			data.hardCoin = data.GetRoadblockSettings("R1").cost - 1;
			Assert.Throws<System.InvalidOperationException>(() => GameHarness.Press(popup, "Unlock"));

			GameHarness.Press(popup, "Purchase");
			game.RunUntil(() => false, 60);
			Assert.NotNull(GameHarness.FindPopup("Hard Coin Buy"));
			Assert.Equal(data.GetRoadblockSettings("R1").cost - 1, data.hardCoin);
			Assert.False(data.IsRoadblockUnlocked("R1", LevelMode.Casual));
			// A paid top-up there goes on with the unlock.
			Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
			GameHarness.Press(GameHarness.FindPopup("Hard Coin Buy"), "HardCoin60");
			game.RunUntil(() => false, 200);
			Assert.Equal(60 - 1, data.hardCoin);
			Assert.True(data.IsRoadblockUnlocked("R1", LevelMode.Casual));
			Assert.Null(GameHarness.FindPopup("Hard Coin Buy"));
			Assert.Contains("R1", game.SavedUserData().Substring(game.SavedUserData().IndexOf("<roadblocks")));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
		using (GameHarness game = new GameHarness()) {
			Popup popup = OpenRoadblock(game, 3);
			DataManager data = DataManager.Instance;
			data.hardCoin = 100;
			Assert.Throws<System.InvalidOperationException>(() => GameHarness.Press(popup, "Purchase"));

			GameHarness.Press(popup, "Unlock");
			game.RunUntil(() => false, 60);
			Assert.True(data.IsRoadblockUnlocked("R1", LevelMode.Casual));
			Assert.Equal(100, data.hardCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 16: the level-10 chest opens when the map shows level 10 won; "Collect" grants its reward
	// (tests/Data/LevelData.xml LevelChest_Casual_10: 500 soft coins and a Bomb) once: a collected
	// chest opens nothing and grants nothing again.
	[Fact]
	public void MapChestRewardIsCollectedOnce()
	{
		using (GameHarness game = new GameHarness()) {
			Map map = OpenMap(game, 10);
			DataManager data = DataManager.Instance;
			int soft = data.softCoin;
			int bombs = data.GetInGameItem("Bomb").count;
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Collect Reward") != null, 300), game.log.ToString());

			GameHarness.Press(GameHarness.FindPopup("Collect Reward"), "Collect");
			game.RunUntil(() => false, 120);
			Assert.Equal(soft + 500, data.softCoin);
			Assert.Equal(bombs + 1, data.GetInGameItem("Bomb").count);
			Assert.True(data.rewardManager.IsRewardCollected("LevelChest_Casual_10"));
			Assert.Contains("LevelChest_Casual_10", game.SavedUserData());

			MapChest chest = map.chests.First(c => c.level == 10);
			Assert.Equal(MapChest.ChestStatus.Collected, chest.status);
			chest.Press();
			game.RunUntil(() => false, 60);
			Assert.Null(GameHarness.FindPopup("Collect Reward"));
			Assert.False(data.rewardManager.CollectReward(data.rewardManager.GetLevelReward("LevelChest_Casual_10"), "MapChest"));
			Assert.Equal(soft + 500, data.softCoin);
			Assert.Equal(bombs + 1, data.GetInGameItem("Bomb").count);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 16: the timed gift of level 15 (triggered by level 12, tests/Data/LevelData.xml: 10 hard coins
	// and a DragonBreath) is added to the map, running, once level 12 is won and opens when level 15
	// is reached; "Collect" grants it once and marks it collected.
	[Fact]
	public void TimedMapGiftIsCollectedOnceWhenItsLevelIsReached()
	{
		using (GameHarness game = new GameHarness()) {
			OpenMap(game, 12);
			game.RunUntil(() => false, 300);
			DataManager data = DataManager.Instance;
			Assert.Equal("TimedGift_Casual_15:Running", string.Join(",", data.userData.timedRewardsStatus.Select(t => t.id + ":" + t.status)));
			Assert.Null(GameHarness.FindPopup("Collect Reward"));

			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, 13, 60000, 3, 0);
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, 14, 60000, 3, 0);
			SceneController.LoadMap(15, false, MapMenu.ShowReason.PlayerStartsGame);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Collect Reward") != null, 400), game.log.ToString());
			int hard = data.hardCoin;
			int breaths = data.GetInGameItem("DragonBreath").count;

			GameHarness.Press(GameHarness.FindPopup("Collect Reward"), "Collect");
			game.RunUntil(() => false, 120);
			Assert.Equal(hard + 10, data.hardCoin);
			Assert.Equal(breaths + 1, data.GetInGameItem("DragonBreath").count);
			Assert.True(data.rewardManager.IsRewardCollected("TimedGift_Casual_15"));
			Assert.False(data.rewardManager.CollectReward(data.rewardManager.GetTimedLevelReward("TimedGift_Casual_15"), "MapGift"));
			Assert.Equal(hard + 10, data.hardCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 12: the start pack (the map's start pack button → "Shop Gift Pack"), paid: its hard coins
	// and boosters once, the button gone; while billing answers unpaid nothing is granted. Bought
	// once, a second "Carriers Button" shows "Error" and grants nothing.
	[Fact]
	public void StartPackIsSoldOnceAndOnlyWhenPaid()
	{
		foreach (bool paid in new[] { false, true })
			using (GameHarness game = new GameHarness()) {
				OpenMap(game);
				DataManager data = DataManager.Instance;
				MapMenu mapMenu = Object.FindObjectOfType<MapMenu>();
				int hard = data.hardCoin;
				int shields = data.GetInGameItem("Shield").count;
				Assert.True(mapMenu.cnStarterPackButton.gameObject.activeInHierarchy);
				if (paid)
					Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
				mapMenu.cnStarterPackButton.button.Press();
				game.RunUntil(() => false, 30);
				Popup pack = GameHarness.FindPopup("Shop Gift Pack");
				Assert.NotNull(pack);

				GameHarness.Press(pack, "Carriers Button");
				game.RunUntil(() => false, 60);
				Assert.Equal(paid ? hard + 20 : hard, data.hardCoin);
				Assert.Equal(paid ? shields + 2 : shields, data.GetInGameItem("Shield").count);
				Assert.Equal(paid ? 1 : 0, data.startPackBuyCount);
				Assert.Equal(!paid, mapMenu.cnStarterPackButton.gameObject.activeSelf);
				Assert.NotNull(GameHarness.FindPopup("Item Buy Info"));
				if (paid) {
					GameHarness.Press(pack, "Carriers Button");
					game.RunUntil(() => false, 60);
					Assert.NotNull(GameHarness.FindPopup("Error"));
					Assert.Equal(hard + 20, data.hardCoin);
					Assert.Equal(1, data.startPackBuyCount);
				}
				Assert.DoesNotContain("Exception", game.log.ToString());
			}
	}

	// Job 14: an energy pack used from the energy popup's pack bar adds its energyNum (none left: its
	// "Prop Buy" opens instead); energy comes back on the refill timer, one unit per energyGainTime of
	// the real clock (fillStartTime moved back rather than waiting).
	[Fact]
	public void EnergyPacksAndTheRefillTimerAddEnergy()
	{
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			data.energyPackMidCount = 1;
			int energyNum = CNShopDataManager.Instance.GetPropItemWithName(CurrentPropName.EnergyPackMid).propEnergyNum;
			OpenEnergyBuy(game, 1);
			CNEnergyPackItem mid = Object.FindObjectsOfType<CNEnergyPackItem>().First(p => p.type == EnergyPack.EnergyPackMid);

			mid.button.Press();
			game.RunUntil(() => false, 30);
			Assert.Equal(1 + energyNum, data.energyItem.count);
			Assert.Equal(0, data.energyPackMidCount);
			mid.button.Press();
			game.RunUntil(() => false, 30);
			Assert.NotNull(GameHarness.FindPopup("Prop Buy"));
			Assert.Equal(1 + energyNum, data.energyItem.count);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
		using (GameHarness game = new GameHarness()) {
			OpenMap(game);
			DataManager data = DataManager.Instance;
			InGameItem energy = data.energyItem;
			int period = energy.settings.timeCost.amount;
			data.userData.SetInGameItem(energy, 1, Ixtefen.Utils.GetGMTInSeconds() - 2 * period - 10, false);
			game.RunUntil(() => false, 30);
			Assert.Equal(3, energy.count);
			data.userData.SetInGameItem(energy, 3, Ixtefen.Utils.GetGMTInSeconds() - 10 * period, false);
			game.RunUntil(() => false, 30);
			Assert.Equal(energy.settings.timeCost.maxAutoFillCount, energy.count);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}
}
