using TMPro;
using I2.Loc;

/// <summary>
/// The "Level Mode Req" popup: tells the player which main level opens a locked level mode (Ninja
/// mode of the main set, or a special event set).
/// </summary>
public class LevelModeReqContent : PopupContent {

	public TextMeshPro descLabel;

	public void Init (string levelSetName, LevelMode levelMode) {
		DataManager dataManager = DataManager.Instance;
		long requiredLevel;
		if (levelSetName == Level.mainLevelSetName) {
			requiredLevel = dataManager.basicSettings.ninjaModeMinLevel;
		}
		else {
			requiredLevel = dataManager.GetSpecialEvent(levelSetName).minLevel;
		}
		descLabel.text = string.Format(LocalizationManager.GetTermTranslation("ROADBLOCK/REACH_LEVEL_DESC"), requiredLevel);
	}

	private void On_ButtonUp (Button button) {
		popup.Close();
	}
}
