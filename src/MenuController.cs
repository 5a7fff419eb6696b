using UnityEngine;
using System.Collections;

/// <summary>
/// The root of the "Menu" scene. It opens the main menu, or the map when the scene was loaded
/// with the arguments "show" = "map", "level_to_show" and "show_reason"
/// (SceneController.LoadMap), and switches between the two.
/// </summary>
public class MenuController : MonoBehaviour {

	public CNMainMenu mainMenu;
	public MapMenu mapMenu;

	void Start () {
		Hashtable arguments = SceneController.GetSceneArguments();
		if (arguments != null && (arguments["show"] as string) == "map") {
			// The arguments stay set: the map reads "open_new_level" from them.
			ShowMap((int)arguments["level_to_show"], true, (MapMenu.ShowReason)arguments["show_reason"]);
		}
		else {
			ShowMainMenu();
		}
	}

	public void ShowMainMenu () {
		mapMenu.gameObject.SetActive(false);
		mapMenu.dashboard.Hide(false);
		mainMenu.gameObject.SetActive(true);
		mainMenu.Init(this);
	}

	public void ShowMap (int levelToShow, bool allowPopupAtStart, MapMenu.ShowReason showReason) {
		mainMenu.gameObject.SetActive(false);
		mapMenu.gameObject.SetActive(true);
		mapMenu.ShowMap(levelToShow, allowPopupAtStart, showReason);
		mapMenu.dashboard.Show();
	}
}
