/*
 * Debug widget for the game scene; releasing its "Complete" button finishes the current level
 * through CheatManager.
 */
using UnityEngine;

public class UICheatInGame : BaseDebugUI {

	// Use this for initialization
	void Start () {
	
	}

	void On_ButtonUp(Button button){
		Debug.Log ("Button Up : " + button.name);
	
		if (button.buttonName == "Complete") {
			CheatManager.FinishLevel ();
		} else if (button.buttonName == "AddEnergy") {

		} else if (button.buttonName == "LevelUnlock") {

		}
	
	}

}
