/// <summary>
/// The "Level Mode Unlocked" popup: announces a newly opened level mode. It can only be closed by
/// its button, and once closed for Ninja mode the map menu starts the tutorial that points at the Ninja tab.
/// </summary>
public class LevelModeUnlockedContent : PopupContent {

	public void Init (MapMenu mapMenu, LevelMode levelMode) {
		popup.closeButtonVisible = false;
		if (levelMode == LevelMode.Ninja) {
			popup.SetCloseCallBack(mapMenu.gameObject, "StartNinjaModeTutorial");
		}
	}

	private void On_ButtonUp (Button button) {
		popup.Close();
	}
}
