// Jobs 8-11 of jobs.md §2: fail, retries and save-me; boss boosters; in-game boosters; pause and quit.
// Each level is entered the game's own way (map point, "Level Start" "PlayCostEnergy", the Loader) with
// the tests' own plain data; a test adds what its level needs (a doom star: a hazard) to its copy.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests share no instance state: each fact builds its own GameHarness in a using block, so the
/// harness is disposed even when an assert throws. The static helpers at the bottom read and write
/// item counts through DataManager.Instance. Most facts end by checking that the harness log holds
/// no "Exception", which catches errors that were only logged and never failed an assert.
/// </summary>
public class PlayRulesTests
{
	// Level 2 (free, a 4.4 x 3.2 rectangle, target 45 % left) with a doom star at (1, 0.5).
	const string doomStar = "<stars><star><t>1</t><p>1,0.5</p></star></stars>";

	/// <summary>
	/// Trace: the level starts with 3 retries. Hits one and two each go to GameOver, then back to
	/// Playing with no popup, and FailCount reads 1 and then 2. Hit three opens "Level Failed" and
	/// the count reaches 3.
	/// </summary>
	[Fact]
	public void AHazardHitFailsTheLevelInPlaceUntilTheRetriesAreUsedThenLevelFailedOkReopensTheLevel()
	{
		using (GameHarness game = new GameHarness()) {
			game.AddToLevel(2, doomStar);
			GameController controller = game.EnterLevel(2);
			// The loop below runs exactly two in-place refreshes, so it depends on this count of
			// 3.
			Assert.Equal(3, DataManager.Instance.levelRetryCount);

			// Each of the first two hits uses a retry: the level fails and refreshes in place.
			for (int retry = 1; retry < 3; retry++) {
				HitTheStar(game);
				Assert.Equal(GameStatus.GameOver, controller.status);
				// The harness log is the assert message, so a wait that runs out shows what the
				// game logged meanwhile.
				Assert.True(game.RunUntil(() => controller.status == GameStatus.Playing, 600), game.log.ToString());
				Assert.Null(GameHarness.FindPopup("Level Failed"));
				Assert.Equal(retry, FailCount(2));
				// A condition that is never true makes RunUntil simply run to its limit, so the
				// refreshed level settles before the next swipe.
				game.RunUntil(() => false, 120);
			}
			HitTheStar(game);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Failed") != null, 600), game.log.ToString());
			Assert.Equal(3, FailCount(2));
			Assert.Equal(GameStatus.GameOver, controller.status);
			game.RunUntil(() => false, 60);

			// "Ok" tries again: the map opens level 2's "Level Start".
			GameHarness.Press(GameHarness.FindPopup("Level Failed"), "Ok");
			// Both parts must hold in the same check: the scene is back to Menu and level 2's
			// "Level Start" is open.
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu" && GameHarness.FindPopup("Level Start") != null, 600), game.log.ToString());
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: one Shield item is spent, from 3 to 2, and it gives the controller one shield charge.
	/// The hit uses that charge, with no popup and no fail. After the cut, the next hit opens the
	/// pack because SaveMe is 0, and closing the pack counts fail 1.
	/// </summary>
	[Fact]
	public void AShieldAbsorbsAHitAndWithoutSaveMeItemsTheSaveMePackIsOfferedAndClosingItFailsTheLevel()
	{
		using (GameHarness game = new GameHarness()) {
			game.AddToLevel(2, doomStar);
			GameController controller = game.EnterLevel(2);
			// With no SaveMe items, the later offer must be the pack rather than the save-me
			// popup.
			Assert.Equal(0, Count("SaveMe"));

			// The Shield booster (job 10): one item used, the hit is absorbed.
			PressBooster(game, BoosterType.Shield);
			Assert.Equal(2, Count("Shield"));
			// shieldCount is the controller's charge count, kept apart from the item count in
			// DataManager.
			Assert.Equal(1, controller.powerUpContoller.shieldCount);
			HitTheStar(game);
			game.RunUntil(() => false, 200);
			Assert.Equal(GameStatus.Playing, controller.status);
			Assert.Equal(0, controller.powerUpContoller.shieldCount);
			// Not only the fail popups: no popup of any kind opens for an absorbed hit.
			Assert.Empty(Object.FindObjectsOfType<Popup>());
			Assert.Equal(0, FailCount(2));

			// Close to the target (a cut leaves 64 %), a hit offers a save; with no SaveMe items the
			// offer is the SaveMePack.
			CutCloseToTheTarget(game, controller);
			HitTheStar(game);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Shop Gift Pack") != null, 300), game.log.ToString());
			// The save-me popup must be absent, so the pack replaces it rather than opening beside
			// it.
			Assert.Null(GameHarness.FindPopup("CN Save Me Content Android"));
			game.RunUntil(() => false, 60);
			GameHarness.Press(GameHarness.FindPopup("Shop Gift Pack"), "Close");
			Assert.True(game.RunUntil(() => controller.status == GameStatus.GameOver, 300), game.log.ToString());
			Assert.Equal(1, FailCount(2));
			// Retries remain after one fail, so the level refreshes back to Playing.
			Assert.True(game.RunUntil(() => controller.status == GameStatus.Playing, 600), game.log.ToString());
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace with 2 SaveMe items: a hit before any cut fails at once (fail 1) and keeps both items.
	/// After the cut, "SaveButton" spends one (2 to 1) and grants one shield charge, with no new
	/// fail. The shield takes the next hit. The one after is declined, which makes fail 2 and still
	/// leaves 1 item.
	/// </summary>
	[Fact]
	public void ASaveMeItemIsOfferedCloseToTheTargetSaveButtonSpendsItAndPlayGoesOnCancelButtonFails()
	{
		using (GameHarness game = new GameHarness()) {
			game.AddToLevel(2, doomStar);
			// EnterLevel's delegate sets the item count as part of entering, before play is
			// checked.
			GameController controller = game.EnterLevel(2, () => SetCount("SaveMe", 2));

			// A hit before any cut is no offer: the level fails (a retry).
			HitTheStar(game);
			Assert.Equal(GameStatus.GameOver, controller.status);
			Assert.True(game.RunUntil(() => controller.status == GameStatus.Playing, 600), game.log.ToString());
			game.RunUntil(() => false, 120);
			Assert.Null(GameHarness.FindPopup("CN Save Me Content Android"));
			Assert.Equal(2, Count("SaveMe"));

			CutCloseToTheTarget(game, controller);
			HitTheStar(game);
			GameHarness.Press(game.WaitForPopup("CN Save Me Content Android"), "SaveButton");
			game.RunUntil(() => false, 200);
			Assert.Equal(1, Count("SaveMe"));
			Assert.Equal(GameStatus.Playing, controller.status);
			Assert.Equal(1, controller.powerUpContoller.shieldCount);
			Assert.Equal(1, FailCount(2));
			// After the save, time runs at normal speed again.
			Assert.Equal(1f, Time.timeScale);

			// The save's shield takes the next hit; the one after is offered again and declined.
			HitTheStar(game);
			game.RunUntil(() => false, 200);
			Assert.Equal(0, controller.powerUpContoller.shieldCount);
			Assert.Null(GameHarness.FindPopup("CN Save Me Content Android"));
			HitTheStar(game);
			GameHarness.Press(game.WaitForPopup("CN Save Me Content Android"), "CancelButton");
			Assert.True(game.RunUntil(() => controller.status == GameStatus.GameOver, 300), game.log.ToString());
			Assert.Equal(1, Count("SaveMe"));
			Assert.Equal(2, FailCount(2));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: coins start at price - 1. Three cuts use the slash limit and open "Extra Slash Buy".
	/// "Purchase" then opens the hard-coin shop and spends nothing. With price + 2 coins,
	/// "Purchase" leaves 2 and play goes on. Three more cuts open the offer again, and "Skip" fails
	/// the level.
	/// </summary>
	[Fact]
	public void TheNinjaSlashLimitReachingZeroOffersExtraSlashesForHardCoinsAndSkipFailsTheLevel()
	{
		using (GameHarness game = new GameHarness()) {
			// price is filled in by the setup delegate, so it only holds the booster's cost once
			// GoToLevelStart has run it.
			int price = 0;
			game.GoToLevelStart(1, () => {
				// Ninja mode opens once casual level 20 is finished.
				GameHarness.FinishLevels(20, 1);
				DataManager.Instance.currentLevelMode = LevelMode.Ninja;
				price = DataManager.Instance.GetQuickItem(BoosterType.ExtraSlash).settings.costOriginal;
				// One coin short sends "Purchase" to the hard-coin shop instead of buying.
				DataManager.Instance.hardCoin = price - 1;
			});
			GameController controller = game.PlayFromLevelStart(1);
			Assert.Equal(LevelMode.Ninja, controller.levelMode);

			// Level 1 allows 3 slashes in Ninja mode (4 x 4 square, 50 % target): thin cuts.
			Cut(game, -1.7f);
			Cut(game, -1.4f);
			Assert.Null(GameHarness.FindPopup("Extra Slash Buy"));
			Cut(game, -1.1f);
			game.WaitForPopup("Extra Slash Buy");

			// Short of hard coins: the hard-coin shop.
			GameHarness.Press(GameHarness.FindPopup("Extra Slash Buy"), "Purchase");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Hard Coin Buy") != null, 120), game.log.ToString());
			Assert.Equal(price - 1, DataManager.Instance.hardCoin);
			game.RunUntil(() => false, 60);
			game.Close(GameHarness.FindPopup("Hard Coin Buy"));

			// Enough: the price is spent and play goes on with more slashes.
			DataManager.Instance.hardCoin = price + 2;
			GameHarness.Press(GameHarness.FindPopup("Extra Slash Buy"), "Purchase");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Extra Slash Buy") == null, 300), game.log.ToString());
			// (price + 2) - price = 2.
			Assert.Equal(2, DataManager.Instance.hardCoin);
			game.RunUntil(() => false, 120);
			Assert.Equal(GameStatus.Playing, controller.status);
			// These cuts move the edge to x = -0.2, leaving 2.2 / 4 = 55 %, still short of the
			// target, so the limit runs out again.
			Cut(game, -0.8f);
			Cut(game, -0.5f);
			Assert.Null(GameHarness.FindPopup("Extra Slash Buy"));
			Cut(game, -0.2f);
			game.WaitForPopup("Extra Slash Buy");

			// "Skip": the level fails.
			GameHarness.Press(GameHarness.FindPopup("Extra Slash Buy"), "Skip");
			Assert.True(game.RunUntil(() => controller.status == GameStatus.GameOver, 300), game.log.ToString());
			// This reads LevelMode.Ninja, because the FailCount helper below reads only Casual.
			Assert.Equal(1, DataManager.Instance.userData.FailCountBeforeFinishLevel(Level.mainLevelSetName, LevelMode.Ninja, 1));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: 1500 coins minus the mid booster leaves 500, so that booster costs 1000. The Game
	/// scene then starts the boss fight with SlashType.BossMid at power 1.5.
	/// </summary>
	[Fact]
	public void LevelSevensBossPopupBuysTheMidBoosterWithSoftCoinsAndTheFightStartsWithIt()
	{
		using (GameHarness game = new GameHarness()) {
			// GoToLevelStart returns the "Level Start" popup, which is pressed directly.
			GameHarness.Press(game.GoToLevelStart(7, () => DataManager.Instance.softCoin = 1500), "PlayCostEnergy");
			GameHarness.Press(game.WaitForPopup("Level Boss"), "BoosterPurchase1");
			Assert.Equal(500, DataManager.Instance.softCoin);
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
			GameController controller = game.WaitUntilPlaying(7);
			Assert.Equal(GameMode.Boss, controller.gameMode);
			Assert.Equal(SlashType.BossMid, controller.slashType);
			Assert.Equal(1.5f, controller.bossBoosterPower);
			// The coins are checked again after the scene load: the 1000 stays spent, once.
			Assert.Equal(500, DataManager.Instance.softCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: the high booster costs 2000, more than the 1500 coins, so the soft-coin popup opens.
	/// The coins stay 1500 and the scene stays Menu. The free booster then starts the fight with a
	/// normal slash.
	/// </summary>
	[Fact]
	public void ABossBoosterBeyondTheSoftCoinsOpensTheSoftCoinPopupAndTheFreeOneStartsTheFight()
	{
		using (GameHarness game = new GameHarness()) {
			GameHarness.Press(game.GoToLevelStart(7, () => DataManager.Instance.softCoin = 1500), "PlayCostEnergy");
			game.WaitForPopup("Level Boss");

			// The high booster costs 2000.
			GameHarness.Press(GameHarness.FindPopup("Level Boss"), "BoosterPurchase2");
			game.WaitForPopup("CN Soft Coin Buy Content");
			Assert.Equal(1500, DataManager.Instance.softCoin);
			Assert.Equal("Menu", GameHarness.activeScene);

			// The plain booster is free.
			GameHarness.Press(GameHarness.FindPopup("Level Boss"), "BoosterPurchase0");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
			GameController controller = game.WaitUntilPlaying(7);
			Assert.Equal(SlashType.Normal, controller.slashType);
			Assert.Equal(1500, DataManager.Instance.softCoin);
		}
	}

	// An iron obstacle and a doom star (level 10: Shield, Bomb, Thunderbolt and PowerSlash are open).
	const string ironAndStar = "<obs><ob><t>0</t><p>0,1.2</p><ps>-0.4,-0.4,0.4,-0.4,0.4,0.4,-0.4,0.4</ps></ob></obs><stars><star><t>1</t><p>-1,-1</p></star></stars>";

	/// <summary>
	/// Trace: each booster button spends one of its 3 items. DragonBreath puts out the burning
	/// obstacle, PowerSlash sets the slash type, Bomb removes the explodable star, and Thunderbolt
	/// removes the iron obstacle only after its confirm.
	/// </summary>
	[Fact]
	public void TheBoardsBoosterButtonsUseTheirItems()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 16: every booster is open; its iron obstacle burns.
			game.AddToLevel(16, ironAndStar.Replace("</ps>", "</ps><set><fm>1</fm><fon>1</fon></set>"));
			GameController controller = game.EnterLevel(16);
			Assert.Equal(1, controller.ironObjectCount);
			Assert.Equal(1, controller.explodableStarCount);
			Obstacle obstacle = Object.FindObjectOfType<Obstacle>();
			Assert.True(obstacle.isBurning);

			PressBooster(game, BoosterType.DragonBreath);
			Assert.Equal(2, Count("DragonBreath"));
			Assert.False(obstacle.isBurning);

			PressBooster(game, BoosterType.PowerSlash);
			Assert.Equal(2, Count("PowerSlash"));
			Assert.Equal(SlashType.PowerSlash, controller.slashType);

			PressBooster(game, BoosterType.Bomb);
			// The bomb's result is read only after running on for a while.
			game.RunUntil(() => false, 120);
			Assert.Equal(2, Count("Bomb"));
			Assert.Equal(0, controller.explodableStarCount);

			// The thunderbolt waits for its confirm bar's "Ok".
			PressBooster(game, BoosterType.Thunderbolt);
			BoosterConfirmPopup confirm = null;
			// confirm is assigned inside the condition, so the popup found there is kept for the
			// press below.
			Assert.True(game.RunUntil(() => (confirm = Object.FindObjectOfType<BoosterConfirmPopup>()) != null, 60), game.log.ToString());
			game.RunUntil(() => false, 60);
			// Still 3: the Thunderbolt item is not spent until "Ok".
			Assert.Equal(3, Count("Thunderbolt"));
			GameHarness.Press(confirm, "Ok");
			game.RunUntil(() => false, 180);
			Assert.Equal(2, Count("Thunderbolt"));
			Assert.Equal(0, controller.ironObjectCount);
			Assert.Equal(GameStatus.Playing, controller.status);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// FinishLevels marks level 1 done, so level 2's Level Start can be opened from the map.
	/// "Booster Unlock" holds play back until "Collect".
	/// </summary>
	[Fact]
	public void ABoostersUnlockLevelOpensBoosterUnlockAndCollectPutsItOnTheBoard()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 2 unlocks the Shield; the player has not met it yet.
			game.StartAtMenu();
			GameHarness.FinishLevels(1, 1);
			game.OpenMap();
			GameHarness.Press(game.OpenLevelStart(2), "PlayCostEnergy");

			game.WaitForPopup("Booster Unlock");
			// EnterLevel is not used here, so the controller is found directly while the unlock
			// popup is up.
			GameController controller = Object.FindObjectOfType<GameController>();
			Assert.NotEqual(GameStatus.Playing, controller.status);
			GameHarness.Press(GameHarness.FindPopup("Booster Unlock"), "Collect");
			Assert.True(game.RunUntil(() => controller.status == GameStatus.Playing, 600), game.log.ToString());
			Assert.True(DataManager.Instance.IsBoosterUnlocked(BoosterType.Shield));
			Assert.Contains(Object.FindObjectOfType<GameBoard>().boosterButtons, b => b.boosterType == BoosterType.Shield);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: Bomb is set to 0, so its button opens "Booster Buy". The first payment answers
	/// unpaid, shows "Error" and adds no bomb. Once payment succeeds, itemCount bombs are added and
	/// the pay button goes. Then one bomb is used on the star, and hard coins stay unchanged.
	/// </summary>
	[Fact]
	public void AnEmptyBoosterOpensBoosterBuyWhosePurchaseAddsTheBoosterOnlyWhenPaid()
	{
		using (GameHarness game = new GameHarness()) {
			game.AddToLevel(10, ironAndStar);
			GameController controller = game.EnterLevel(10, () => SetCount("Bomb", 0));
			int hardCoin = DataManager.Instance.hardCoin;

			PressBooster(game, BoosterType.Bomb);
			game.WaitForPopup("Booster Buy");

			// Billing answers unpaid: an error, no booster.
			GameHarness.Press(GameHarness.FindPopup("Booster Buy"), "Carriers Button");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Error") != null, 300), game.log.ToString());
			Assert.Equal(0, Count("Bomb"));
			Assert.Equal(1, controller.explodableStarCount);
			GameHarness.Press(GameHarness.FindPopup("Error"), "Ok");
			game.RunUntil(() => false, 120);

			// Paid: the booster is added, the pay part hidden; the board's button then uses it.
			Yodo1SDK.testPayAnswer = Yodo1U3dConstants.PayStatus.PaySuccess;
			GameHarness.Press(GameHarness.FindPopup("Booster Buy"), "Carriers Button");
			game.RunUntil(() => false, 180);
			int bought = DataManager.Instance.GetQuickItem(BoosterType.Bomb).settings.itemCount;
			Assert.Equal(bought, Count("Bomb"));
			Assert.DoesNotContain(GameHarness.FindPopup("Booster Buy").GetComponentsInChildren<Button>(), b => b.buttonName == "Carriers Button");
			GameHarness.Press(GameHarness.FindPopup("Booster Buy"), "Purchase_Complete");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Booster Buy") == null, 120), game.log.ToString());
			game.RunUntil(() => false, 60);
			PressBooster(game, BoosterType.Bomb);
			game.RunUntil(() => false, 120);
			Assert.Equal(bought - 1, Count("Bomb"));
			Assert.Equal(0, controller.explodableStarCount);
			// The booster was paid through billing, so hard coins are untouched.
			Assert.Equal(hardCoin, DataManager.Instance.hardCoin);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Trace: Pause sets timeScale to 0 and Resume sets it back to 1. "End Game" asks in "Quit
	/// Level": "Cancel" keeps the Game scene at normal speed, and "Ok" goes to Menu.
	/// </summary>
	[Fact]
	public void PauseStopsTheGameResumeGoesOnAndEndGameAsksBeforeQuitting()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = game.EnterLevel(2);
			GameHarness.Press(Object.FindObjectOfType<GameBoard>(), "Pause");
			game.WaitForPopup("Pause");
			Assert.Equal(0f, Time.timeScale);

			GameHarness.Press(GameHarness.FindPopup("Pause"), "Resume");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Pause") == null, 120), game.log.ToString());
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(GameStatus.Playing, controller.status);

			// "End Game" asks; "Cancel" plays on, "Ok" leaves for the map.
			GameHarness.Press(Object.FindObjectOfType<GameBoard>(), "Pause");
			GameHarness.Press(game.WaitForPopup("Pause"), "End Game");
			GameHarness.Press(game.WaitForPopup("Quit Level"), "Cancel");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Quit Level") == null, 120), game.log.ToString());
			// Running on before the checks lets a late scene change or pause show up.
			game.RunUntil(() => false, 30);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("Game", GameHarness.activeScene);

			GameHarness.Press(Object.FindObjectOfType<GameBoard>(), "Pause");
			GameHarness.Press(game.WaitForPopup("Pause"), "End Game");
			GameHarness.Press(game.WaitForPopup("Quit Level"), "Ok");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu", 600), game.log.ToString());
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// Each toggle flips its setting once. The sound setting is checked again after "Restart" to
	/// show it lasts through the trip back to the map.
	/// </summary>
	[Fact]
	public void PauseSoundAndMusicToggleTheSettingsAndRestartPlaysTheLevelAgain()
	{
		using (GameHarness game = new GameHarness()) {
			game.EnterLevel(2);
			bool sound = DataManager.Instance.isSoundEnabled;
			bool music = DataManager.Instance.isMusicEnabled;
			GameHarness.Press(Object.FindObjectOfType<GameBoard>(), "Pause");
			GameHarness.Press(game.WaitForPopup("Pause"), "Sound");
			GameHarness.Press(GameHarness.FindPopup("Pause"), "Music");
			Assert.Equal(!sound, DataManager.Instance.isSoundEnabled);
			Assert.Equal(!music, DataManager.Instance.isMusicEnabled);

			GameHarness.Press(GameHarness.FindPopup("Pause"), "Restart");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu" && GameHarness.FindPopup("Level Start") != null, 600), game.log.ToString());
			Assert.Equal(!sound, DataManager.Instance.isSoundEnabled);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	/// <summary>
	/// The popup is awaited only after Engine.Pause(false), the return from the background.
	/// </summary>
	[Fact]
	public void TheApplicationGoingToTheBackgroundOpensThePausePopup()
	{
		using (GameHarness game = new GameHarness()) {
			game.EnterLevel(2);
			Engine.Pause(true);
			game.RunUntil(() => false, 30);
			Engine.Pause(false);
			game.WaitForPopup("Pause");
			Assert.Equal(0f, Time.timeScale);
			GameHarness.Press(GameHarness.FindPopup("Pause"), "Resume");
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Pause") == null, 120), game.log.ToString());
			Assert.Equal(1f, Time.timeScale);
		}
	}

	// A horizontal swipe across the doom star at (1, 0.5).
	static void HitTheStar(GameHarness game)
	{
		// The rectangle is 4.4 wide (x from -2.2 to 2.2), so the swipe from x = 3 to -3 at y = 0.5
		// starts and ends outside it and crosses (1, 0.5).
		game.Swipe(new Vector2(3f, 0.5f), new Vector2(-3f, 0.5f), 8);
	}

	// A vertical cut at x = -0.6 through level 2's rectangle: 64 % is left (the target is 45 %).
	static void CutCloseToTheTarget(GameHarness game, GameController controller)
	{
		// Worked number: the left side is 1.6 wide and the right side 2.8 wide. The right side,
		// which holds the star, stays: 2.8 / 4.4 ≈ 63.6 %.
		game.Swipe(new Vector2(-0.6f, 3f), new Vector2(-0.6f, -3f), 8);
		game.RunUntil(() => false, 60);
		Assert.InRange(controller.shapePercent, 0.6f, 0.7f);
	}

	// A vertical cut at x through the shape.
	static void Cut(GameHarness game, float x)
	{
		// y from 3 to -3 starts and ends outside the shapes these tests cut.
		game.Swipe(new Vector2(x, 3f), new Vector2(x, -3f), 8);
		game.RunUntil(() => false, 60);
	}

	// Taps the board's button of the booster.
	static void PressBooster(GameHarness game, BoosterType type)
	{
		GameBoard board = Object.FindObjectOfType<GameBoard>();
		// First throws if the board has no button for the type, so a locked booster fails the test
		// here.
		board.boosterButtons.First(b => b.boosterType == type).Press();
		game.RunUntil(() => false, 30);
	}

	static int Count(string item)
	{
		// Items are looked up by name.
		return DataManager.Instance.GetInGameItem(item).count;
	}

	static void SetCount(string item, int count)
	{
		// The count is changed through ChangeInGameItemCount rather than by writing the field.
		DataManager.Instance.ChangeInGameItemCount(DataManager.Instance.GetInGameItem(item), count);
	}

	static int FailCount(int level)
	{
		// Only Casual fails on the main level set are counted.
		return DataManager.Instance.userData.FailCountBeforeFinishLevel(Level.mainLevelSetName, LevelMode.Casual, level);
	}
}
