// Jobs 6 and 7 of jobs.md §2 (play a level, level complete) and the shape, slicing and what is in
// a level: levels entered from the map point, "Level Start" "PlayCostEnergy" and the Loader,
// sliced with finger swipes that GameController takes from EasyTouch, with the tests' own plain data.
using UnityEngine;
using Xunit;

public class PlayTests
{
	const float tolerance = 0.0005f;

	[Fact]
	public void SlicingLevelOneDownToItsTargetWinsTheLevel()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 1 made to keep 60%, so that its first cut wins it.
			string levels = System.IO.Path.Combine(game.resourcesFolder, "Data", "LevelData.xml");
			System.IO.File.WriteAllText(levels, System.IO.File.ReadAllText(levels).Replace("<p>0.5</p><sc_n>3</sc_n>", "<p>0.6</p><sc_n>3</sc_n>"));
			GameController controller = game.EnterLevel(1);
			DataManager data = DataManager.Instance;
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(0.6f, controller.targetPercent);
			int softCoins = data.softCoin;
			// Under the energy cap, so the level's energy reward shows.
			data.ChangeInGameItemCount(data.energyItem, 1);

			// The 4x4 square cut at x = 0.2: the smaller right side (1.8 x 4) goes, the left stays.
			game.Swipe(new Vector2(0.2f, -3f), new Vector2(0.2f, 3f));
			Assert.Equal(1f - 7.2f / 16f, controller.shapePercent, tolerance);
			Assert.All(controller.boundaryShape.shapePoints, p => Assert.True(p.x <= 0.2f + tolerance));
			Assert.Equal(GameStatus.LevelCompleted, controller.status);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
			Assert.DoesNotContain("Exception", game.log.ToString());
			// A finished level counts one star at least: its coins, and the one-star energy reward.
			Assert.Equal(softCoins + data.basicSettings.levelCompleteReward * controller.scoreKeeper.numStars, data.softCoin);
			Assert.Equal(1 + data.adSettings.rewardEnergySet[0], data.energyItem.count);
			// The level's analytics events (job 28), as the SDK stand-in logs them.
			Assert.Contains("Yodo1 analytics EventStartLevel: Panda_Level_1", game.log.ToString());
			Assert.Contains("Yodo1 analytics EventFinishLevel: Panda_Level_1", game.log.ToString());
		}
	}

	[Fact]
	public void ASlashThatMissesEndsInsideOrIsTooSlowCutsNothing()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = game.EnterLevel(1);

			// Past the shape.
			game.Swipe(new Vector2(-3f, 2.5f), new Vector2(3f, 2.5f));
			// Into the shape, the finger lifted inside.
			game.Swipe(new Vector2(-3f, 0.5f), new Vector2(0.5f, 0.5f));
			// Across, but more than the 1 s a cut may take once inside the shape.
			game.Swipe(new Vector2(-3f, -0.5f), new Vector2(3f, -0.5f), 4, 25);

			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(4, controller.boundaryShape.shapePoints.Length);
			Assert.Equal(GameStatus.Playing, controller.status);
			Assert.False(controller.isLevelHasPlayed);

			// The same cut made at a finger's pace goes through.
			game.Swipe(new Vector2(-3f, -0.5f), new Vector2(3f, -0.5f));
			Assert.Equal(2.5f * 4f / 16f, controller.shapePercent, tolerance);
		}
	}

	[Fact]
	public void LevelCompleteSavesStarsScoreAndCoinsUnlocksAndNextOpensTheNextLevel()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = game.EnterLevel(1);
			DataManager data = DataManager.Instance;
			int softCoins = data.softCoin;
			WinLevelOne(game);
			int stars = controller.scoreKeeper.numStars;
			int score = controller.scoreKeeper.score.totalScore;
			Assert.Equal(3, stars);

			Popup popup = GameHarness.FindPopup("Level Complete");
			Assert.IsType<CNLevelCompletePopupContent>(popup.content);
			Assert.Equal(softCoins + data.basicSettings.levelCompleteReward * stars, data.softCoin);
			Assert.Equal(2, data.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Casual));
			// What the save file holds.
			UserData saved = new UserData(data.userData.playerId, data);
			Assert.Equal(stars, saved.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1).stars);
			Assert.Equal(score, saved.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1).score);
			Assert.Equal(data.softCoin, saved.softCoin);
			Assert.Equal(1, saved.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));

			GameHarness.Press(LeaveLevelComplete(game, "Next"), "PlayCostEnergy");
			GameController next = null;
			Assert.True(game.RunUntil(() => (next = Object.FindObjectOfType<GameController>()) != null && next.status != GameStatus.Initializing, 600), game.log.ToString());
			Assert.Equal(2, next.level);
			// "Next" went on to the map once.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.log.ToString(), "Clear_Click_Next"));
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void ReplayingALevelKeepsItsBestResultAndPaysOnlyForNewStars()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = game.EnterLevel(1);
			DataManager data = DataManager.Instance;
			int reward = data.basicSettings.levelCompleteReward;
			int softCoins = data.softCoin;

			// Thin slices: fewer stars.
			WinLevelOneWithThinSlices(game);
			int fewStars = controller.scoreKeeper.numStars;
			int lowScore = controller.scoreKeeper.score.totalScore;
			Assert.InRange(fewStars, 1, 2);
			Assert.Equal(softCoins + reward * fewStars, data.softCoin);

			// "Restart" goes back to the map and level 1's Level Start: two big cuts, three stars,
			// paid only for the stars above the saved ones.
			LeaveLevelComplete(game, "Restart");
			controller = game.PlayFromLevelStart(1);
			WinLevelOne(game);
			int highScore = controller.scoreKeeper.score.totalScore;
			Assert.Equal(3, controller.scoreKeeper.numStars);
			Assert.Equal(softCoins + reward * 3, data.softCoin);

			// With three stars there is no "Restart": closed, the map opens level 1's Level Start again.
			// A worse replay pays nothing and the best stars and score stay.
			LeaveLevelComplete(game, "Close");
			controller = game.PlayFromLevelStart(1);
			WinLevelOneWithThinSlices(game);
			Assert.Equal(lowScore, controller.scoreKeeper.score.totalScore);
			Assert.Equal(softCoins + reward * 3, data.softCoin);
			LevelProgressData progress = new UserData(data.userData.playerId, data).LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1);
			Assert.Equal(3, progress.stars);
			Assert.Equal(highScore, progress.score);
		}
	}

	[Fact]
	public void StarsChooseTheSideThatStaysAndABambooStarIsSlicedThrough()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 4: the diamond |x| + |y| <= 2.5 with a bamboo star at (0, 0.5). Cut at y = 0.1:
			// the star's side stays though it is the smaller one (2.4 x 2.4 of 12.5).
			GameController controller = game.EnterLevel(4);
			Assert.Single(controller.stars);
			game.Swipe(new Vector2(-3f, 0.1f), new Vector2(3f, 0.1f));
			Assert.Equal(2.4f * 2.4f / 12.5f, controller.shapePercent, tolerance);
			Assert.All(controller.boundaryShape.shapePoints, p => Assert.True(p.y >= 0.1f - tolerance));
			Assert.Single(controller.stars);
		}
		using (GameHarness game = new GameHarness()) {
			// Level 8: the hexagon of radius 2.4 with stars at (-0.8, 0) and (0.8, 0). A cut between
			// them would take one away: refused.
			GameController controller = game.EnterLevel(8);
			game.Swipe(new Vector2(0f, -3f), new Vector2(0.05f, 3f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(2, controller.stars.Count);

			// A cut through both bamboo stars slices them and goes through; the larger side stays
			// (half the hexagon and the strip 0 <= y <= 0.1 under the cut).
			game.Swipe(new Vector2(-3f, 0.1f), new Vector2(3f, 0.1f));
			Assert.Empty(controller.stars);
			float area = 3f * 2.4f * 2.08f;
			Assert.Equal((area / 2f + (4.8f + 4.8f - 0.2f * 1.2f / 2.08f) / 2f * 0.1f) / area, controller.shapePercent, tolerance);
			Assert.Equal(GameStatus.Playing, controller.status);
		}
	}

	[Fact]
	public void TouchingADoomStarOrLiveElectricityFailsThePlayerAndCutsNothing()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 2 (the 4.4 x 3.2 rectangle) with a doom star at (1, 0.5), cut through.
			game.AddToLevel(2, "<stars><star><t>1</t><p>1,0.5</p></star></stars>");
			GameController controller = game.EnterLevel(2);
			Assert.False(controller.stars[0].sliceable);
			game.Swipe(new Vector2(3f, 0.5f), new Vector2(-3f, 0.5f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(GameStatus.GameOver, controller.status);
		}
		using (GameHarness game = new GameHarness()) {
			// Level 2 with two pods at (-1, -1) and (1, -1) and electricity on between them, cut
			// across the electricity.
			game.AddToLevel(2, "<epods><epod><id>1</id><cId>2</cId><c>0</c><p>-1,-1</p><eon>1</eon></epod>"
				+ "<epod><id>2</id><cId>-1</cId><c>0</c><p>1,-1</p></epod></epods>");
			GameController controller = game.EnterLevel(2);
			Assert.Equal(2, controller.electricPods.Count);
			game.Swipe(new Vector2(0.3f, -3f), new Vector2(0.3f, 3f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(GameStatus.GameOver, controller.status);
		}
	}

	[Fact]
	public void AnIronObstacleStopsTheBladeAndGoesWithTheSideCutOff()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 6: the 4x4 square with an iron obstacle of 0.8 x 0.8 at (0, 1.2).
			GameController controller = game.EnterLevel(6);
			Assert.Single(controller.obstacles);

			// Through the obstacle: refused, and the level goes on.
			game.Swipe(new Vector2(-3f, 1.2f), new Vector2(3f, 1.2f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Single(controller.obstacles);
			Assert.Equal(GameStatus.Playing, controller.status);

			// Under it: the upper side (with the obstacle) is the smaller one and goes, the obstacle
			// with it.
			game.Swipe(new Vector2(-3f, 0.5f), new Vector2(3f, 0.5f));
			Assert.Equal(2.5f * 4f / 16f, controller.shapePercent, tolerance);
			Assert.Empty(controller.obstacles);
			Assert.Equal(GameStatus.Playing, controller.status);
		}
	}

	static void WinLevelOne(GameHarness game)
	{
		game.Swipe(new Vector2(0.2f, -3f), new Vector2(0.2f, 3f));
		game.Swipe(new Vector2(-3f, 0.3f), new Vector2(3f, 0.3f));
		Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
	}

	// Strips of a tenth of the square, with a pause between them, down to under half of it.
	static void WinLevelOneWithThinSlices(GameHarness game)
	{
		foreach (float x in new[] { 1.6f, 1.2f, 0.8f, 0.4f, -0.1f }) {
			game.Swipe(new Vector2(x, -3f), new Vector2(x, 3f));
			game.RunUntil(() => false, 120);
		}
		Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
	}

	// "Level Complete"'s button back to the map, which opens a "Level Start".
	static Popup LeaveLevelComplete(GameHarness game, string button)
	{
		game.RunUntil(() => false, 60);
		GameHarness.Press(GameHarness.FindPopup("Level Complete"), button);
		Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu", 600), game.log.ToString());
		return game.WaitForPopup("Level Start");
	}
}
