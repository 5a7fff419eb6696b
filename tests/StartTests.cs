// The start job (jobs.md §1): the program's scenes from MainController to the map and
// level 1's Level Start popup, behind the hidden-data barrier with the tests' own plain data.
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SecondLaunchLoadsTheDataAndReachesTheMenu()
	{
		using (GameHarness game = new GameHarness()) {
			PlayerPrefs.SetInt("comic_did_show", 1);
			game.Start();
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu"), game.log.ToString());
			Assert.NotNull(MainController.Instance);
			Assert.Equal(30, DataManager.Instance.GetTotalLevelCount(Level.mainLevelSetName));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<CNMainMenu>() != null, 10));
			Assert.DoesNotContain("File Corrupted", game.log.ToString());
			// The prefabs the code loads by path.
			Assert.NotNull(CheatManager.Instance);
			Assert.NotNull(KTManager.Instance);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	// Job 5: Play opens the map, level 1's point opens "Level Start", and its play
	// loads the game through the Loader; below energyUnlockedLevel no energy is needed or taken.
	[Fact]
	public void LevelOnesPointOpensLevelStartWhosePlayLoadsTheGameWithoutEnergy()
	{
		using (GameHarness game = new GameHarness()) {
			game.StartAtMenu();
			DataManager data = DataManager.Instance;
			data.ChangeInGameItemCount(data.energyItem, 0);
			game.OpenMap();
			Map map = Object.FindObjectOfType<Map>();
			Assert.Equal(1, map.points[0].level);
			map.points[0].Press();
			Assert.True(game.RunUntil(() => GameHarness.FindPopup("Level Start") != null, 120), game.log.ToString());
			Assert.IsType<CNLevelStartPopupContent>(GameHarness.FindPopup("Level Start").content);
			game.RunUntil(() => false, 60);

			GameHarness.Press(GameHarness.FindPopup("Level Start"), "PlayCostEnergy");
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Game", 600), game.log.ToString());
			game.RunUntil(() => false, 120);
			GameController controller = Object.FindObjectOfType<GameController>();
			Assert.NotNull(controller);
			Assert.Equal(1, controller.level);
			Assert.Null(GameHarness.FindPopup("Energy Buy Big Android"));
			Assert.Equal(0, data.energyItem.count);
			Assert.DoesNotContain("Exception", game.log.ToString());
		}
	}

	[Fact]
	public void WithoutTheCodecTheStartLogsFileCorruptedAndGoesOn()
	{
		using (GameHarness game = new GameHarness(false)) {
			PlayerPrefs.SetInt("comic_did_show", 1);
			game.Start();
			Assert.True(game.RunUntil(() => GameHarness.activeScene == "Menu"), game.log.ToString());
			int frame = Time.frameCount;
			game.RunUntil(() => false, 60);
			Assert.Equal(frame + 60, Time.frameCount);
			Assert.Contains("File Corrupted: LevelData", game.log.ToString());
			Assert.Contains("File Corrupted: GameSettings", game.log.ToString());
			Assert.NotNull(Object.FindObjectOfType<MenuController>());
		}
	}
}
