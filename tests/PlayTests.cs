// Jobs 6 and 7 of jobs.md §2 (play a level, level complete) and issue 6 (the shape, slicing and what
// is in a level): levels entered from the map point, "Level Start" "PlayCostEnergy" and the Loader,
// sliced with finger swipes that GameController takes from EasyTouch, with the tests' own plain data.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests
{
	const float tolerance = 0.0005f;

	[Fact]
	public void SlicingLevelOneDownToItsTargetWinsTheLevel()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = EnterLevel(game, 1);
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(0.5f, controller.targetPercent);

			// The 4x4 square cut at x = 0.2: the smaller right side (1.8 x 4) goes, the left stays.
			Swipe(game, new Vector2(0.2f, -3f), new Vector2(0.2f, 3f));
			Assert.Equal(1f - 7.2f / 16f, controller.shapePercent, tolerance);
			Assert.All(controller.boundaryShape.shapePoints, p => Assert.True(p.x <= 0.2f + tolerance));
			Assert.Equal(GameStatus.Playing, controller.status);

			// Then at y = 0.3: the lower 2.2 x 2.3 stays, 0.316 of the square, under the 0.5 target.
			Swipe(game, new Vector2(-3f, 0.3f), new Vector2(3f, 0.3f));
			Assert.Equal(2.2f * 2.3f / 16f, controller.shapePercent, tolerance);
			Assert.Equal(GameStatus.LevelCompleted, controller.status);
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void ASlashThatMissesEndsInsideOrIsTooSlowCutsNothing()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = EnterLevel(game, 1);

			// Past the shape.
			Swipe(game, new Vector2(-3f, 2.5f), new Vector2(3f, 2.5f));
			// Into the shape, the finger lifted inside.
			Swipe(game, new Vector2(-3f, 0.5f), new Vector2(0.5f, 0.5f));
			// Across, but more than the 1 s a cut may take once inside the shape.
			Swipe(game, new Vector2(-3f, -0.5f), new Vector2(3f, -0.5f), 4, 25);

			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(4, controller.boundaryShape.shapePoints.Length);
			Assert.Equal(GameStatus.Playing, controller.status);
			Assert.False(controller.isLevelHasPlayed);

			// The same cut made at a finger's pace goes through.
			Swipe(game, new Vector2(-3f, -0.5f), new Vector2(3f, -0.5f));
			Assert.Equal(2.5f * 4f / 16f, controller.shapePercent, tolerance);
		}
	}

	[Fact]
	public void LevelCompleteSavesStarsScoreAndCoinsUnlocksAndNextOpensTheNextLevel()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = EnterLevel(game, 1);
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

			game.RunUntil(() => false, 60);
			GameHarness.Press(popup, "Next");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu", 600), game.log.ToString());
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Start") != null, 600), game.log.ToString());
			game.RunUntil(() => false, 60);
			GameHarness.Press(GameHarness.FindPopup("Level Start"), "PlayCostEnergy");
			GameController next = null;
			Assert.True(game.RunUntil(() => (next = Object.FindObjectOfType<GameController>()) != null && next.status != GameStatus.Initializing, 600), game.log.ToString());
			Assert.Equal(2, next.level);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void ReplayingALevelKeepsItsBestResultAndPaysOnlyForNewStars()
	{
		using (GameHarness game = new GameHarness()) {
			GameController controller = EnterLevel(game, 1);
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
			Restart(game);
			controller = PlayFromLevelStart(game);
			Assert.Equal(1, controller.level);
			WinLevelOne(game);
			int highScore = controller.scoreKeeper.score.totalScore;
			Assert.Equal(3, controller.scoreKeeper.numStars);
			Assert.Equal(softCoins + reward * 3, data.softCoin);

			// With three stars there is no "Restart": closed, the map opens level 1's Level Start again.
			// A worse replay pays nothing and the best stars and score stay.
			game.RunUntil(() => false, 60);
			GameHarness.Press(GameHarness.FindPopup("Level Complete"), "Close");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu", 600), game.log.ToString());
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Start") != null, 300), game.log.ToString());
			game.RunUntil(() => false, 60);
			controller = PlayFromLevelStart(game);
			Assert.Equal(1, controller.level);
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
			GameController controller = EnterLevel(game, 4);
			Assert.Single(controller.stars);
			Swipe(game, new Vector2(-3f, 0.1f), new Vector2(3f, 0.1f));
			Assert.Equal(2.4f * 2.4f / 12.5f, controller.shapePercent, tolerance);
			Assert.All(controller.boundaryShape.shapePoints, p => Assert.True(p.y >= 0.1f - tolerance));
			Assert.Single(controller.stars);
		}
		using (GameHarness game = new GameHarness()) {
			// Level 8: the hexagon of radius 2.4 with stars at (-0.8, 0) and (0.8, 0). A cut between
			// them would take one away: refused.
			GameController controller = EnterLevel(game, 8);
			Swipe(game, new Vector2(0f, -3f), new Vector2(0.05f, 3f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(2, controller.stars.Count);

			// A cut through both bamboo stars slices them and goes through; the larger side stays
			// (half the hexagon and the strip 0 <= y <= 0.1 under the cut).
			Swipe(game, new Vector2(-3f, 0.1f), new Vector2(3f, 0.1f));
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
			GameController controller = EnterLevel(game, 2, "<stars><star><t>1</t><p>1,0.5</p></star></stars>");
			Assert.False(controller.stars[0].sliceable);
			Swipe(game, new Vector2(3f, 0.5f), new Vector2(-3f, 0.5f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(GameStatus.GameOver, controller.status);
		}
		using (GameHarness game = new GameHarness()) {
			// Level 2 with two pods at (-1, -1) and (1, -1) and electricity on between them, cut
			// across the electricity.
			GameController controller = EnterLevel(game, 2, "<epods><epod><id>1</id><cId>2</cId><c>0</c><p>-1,-1</p><eon>1</eon></epod>"
				+ "<epod><id>2</id><cId>-1</cId><c>0</c><p>1,-1</p></epod></epods>");
			Assert.Equal(2, controller.electricPods.Count);
			Swipe(game, new Vector2(0.3f, -3f), new Vector2(0.3f, 3f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Equal(GameStatus.GameOver, controller.status);
		}
	}

	[Fact]
	public void AnIronObstacleStopsTheBladeAndGoesWithTheSideCutOff()
	{
		using (GameHarness game = new GameHarness()) {
			// Level 6: the 4x4 square with an iron obstacle of 0.8 x 0.8 at (0, 1.2).
			GameController controller = EnterLevel(game, 6);
			Assert.Single(controller.obstacles);

			// Through the obstacle: refused, and the level goes on.
			Swipe(game, new Vector2(-3f, 1.2f), new Vector2(3f, 1.2f));
			Assert.Equal(1f, controller.shapePercent);
			Assert.Single(controller.obstacles);
			Assert.Equal(GameStatus.Playing, controller.status);

			// Under it: the upper side (with the obstacle) is the smaller one and goes, the obstacle
			// with it.
			Swipe(game, new Vector2(-3f, 0.5f), new Vector2(3f, 0.5f));
			Assert.Equal(2.5f * 4f / 16f, controller.shapePercent, tolerance);
			Assert.Empty(controller.obstacles);
			Assert.Equal(GameStatus.Playing, controller.status);
		}
	}

	// Levels before level are finished (setup), then the game's own way in: map point, "Level Start",
	// "PlayCostEnergy", the Loader, the Game scene, until the level is playable. levelXml: objects the
	// test adds to the level's data.
	static GameController EnterLevel(GameHarness game, int level, string levelXml = null)
	{
		if (levelXml != null)
			AddToLevel(game, level, levelXml);
		PlayerPrefs.SetInt("comic_did_show", 1);
		game.Start();
		Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null), game.log.ToString());
		for (int l = 1; l < level; l++)
			DataManager.Instance.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, l, 1000, 1, 0);
		// Boosters the player met before (collected on their "Booster Unlock" popups).
		foreach (BoosterType booster in GameBoard.boosterDisplayOrder)
			if (DataManager.Instance.GetBoosterUnlockLevel(booster) <= level)
				DataManager.Instance.BoosterUnlocked(booster);
		game.RunUntil(() => false, 30);
		GameHarness.Press(Object.FindObjectOfType<CNMainMenu>(), "Play");
		game.RunUntil(() => false, 120);
		if (GameHarness.FindPopup("Level Start") == null) {
			Object.FindObjectOfType<Map>().points[level - 1].Press();
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Start") != null, 120), game.log.ToString());
		}
		game.RunUntil(() => false, 60);
		GameController controller = PlayFromLevelStart(game);
		Assert.Equal(level, controller.level);
		return controller;
	}

	static GameController PlayFromLevelStart(GameHarness game)
	{
		GameHarness.Press(GameHarness.FindPopup("Level Start"), "PlayCostEnergy");
		Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
		GameController controller = null;
		Assert.True(game.RunUntil(() => (controller = Object.FindObjectOfType<GameController>()) != null && controller.status == GameStatus.Playing, 600), game.log.ToString());
		return controller;
	}

	static void WinLevelOne(GameHarness game)
	{
		Swipe(game, new Vector2(0.2f, -3f), new Vector2(0.2f, 3f));
		Swipe(game, new Vector2(-3f, 0.3f), new Vector2(3f, 0.3f));
		Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
	}

	// Strips of a tenth of the square, with a pause between them, down to under half of it.
	static void WinLevelOneWithThinSlices(GameHarness game)
	{
		foreach (float x in new[] { 1.6f, 1.2f, 0.8f, 0.4f, -0.1f }) {
			Swipe(game, new Vector2(x, -3f), new Vector2(x, 3f));
			game.RunUntil(() => false, 120);
		}
		Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Complete") != null, 900), game.log.ToString());
	}

	static void Restart(GameHarness game)
	{
		game.RunUntil(() => false, 60);
		GameHarness.Press(GameHarness.FindPopup("Level Complete"), "Restart");
		Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu", 600), game.log.ToString());
		Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Start") != null, 600), game.log.ToString());
		game.RunUntil(() => false, 60);
	}

	// The test's own level data: xml added to the level's element in the harness's copy of tests/Data.
	static void AddToLevel(GameHarness game, int level, string xml)
	{
		string path = System.IO.Path.Combine(game.resourcesFolder, "Data", "LevelData.xml");
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.Load(path);
		System.Xml.XmlNode node = doc.GetElementsByTagName("level")[level - 1];
		System.Xml.XmlDocumentFragment fragment = doc.CreateDocumentFragment();
		fragment.InnerXml = xml;
		node.AppendChild(fragment);
		doc.Save(path);
	}

	// A finger swipe between two points of the shape's plane, in steps framesPerStep frames apart, as
	// the perspective camera that GameController projects touches with sees them.
	static void Swipe(GameHarness game, Vector2 from, Vector2 to, int steps = 4, int framesPerStep = 1)
	{
		EasyTouch.FingerDown(ToScreen(from));
		game.RunUntil(() => false, framesPerStep);
		for (int i = 1; i <= steps; i++) {
			EasyTouch.FingerMove(ToScreen(Vector2.Lerp(from, to, (float)i / steps)));
			game.RunUntil(() => false, framesPerStep);
		}
		EasyTouch.FingerUp(ToScreen(to));
		game.RunUntil(() => false, 1);
	}

	// GameController takes the touch's point on the plane distanceFromCamera in front of the camera as
	// the shape's point.
	static Vector2 ToScreen(Vector2 shapePoint)
	{
		Camera camera = GameController.cameraPerspective;
		float z = camera.transform.position.z + Object.FindObjectOfType<BoundaryShape>().distanceFromCamera;
		return camera.WorldToScreenPoint(new Vector3(shapePoint.x, shapePoint.y, z));
	}
}
