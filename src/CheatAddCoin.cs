/*
 * Debug button that applies one cheat, chosen by addType, when released: adds addNum hard or soft
 * currency, marks levels complete up to unLockLevel and reloads the menu, frees unused assets and
 * runs a collection, or switches between two fixed local player ids and reloads the menu.
 */
using UnityEngine;

public class CheatAddCoin : MonoBehaviour {
	public enum AddType{
		Energy,
		HardCoin,
		SoftCoin,
		UnlockLevel,
		ClearMemory,
		ChangeUser,
	}

	[Header("Linked Objects")]
	public Button button;
	public AddType addType;
	public int unLockLevel = 45;

	public int addNum = 1000;

	DataManager dataManager;

	// Use this for initialization
	void Start () {
		dataManager = DataManager.Instance;
	}

	void On_ButtonUp(Button button){
		Debug.Log (">>>>>>>>>>>> On  Click Add : " + addType);
		switch (addType) {
		case AddType.Energy:
			break;
		case AddType.HardCoin:
			dataManager.hardCoin += addNum;
			break;
		case AddType.SoftCoin:
			dataManager.softCoin += addNum;
			break;
		case AddType.UnlockLevel:
			dataManager.userData.SetLastFinishedLevel (dataManager.currentLevelSetName, dataManager.currentLevelMode, unLockLevel, false);
			// Levels below unLockLevel get 40000 points and 3 stars with the last argument false;
			// with the default 45 that is levels 1 to 44, and level 45 alone gets true below.
			for (int i=1; i <unLockLevel; i++) {
				dataManager.userData.SetLevelsProgress (dataManager.currentLevelSetName, dataManager.currentLevelMode, i, 40000, 3, false);
			}
			dataManager.userData.SetLevelsProgress (dataManager.currentLevelSetName, dataManager.currentLevelMode, unLockLevel, 40000, 3, true);
			Application.LoadLevel("Menu");
			break;
		case AddType.ClearMemory:
			Resources.UnloadUnusedAssets ();
			System.GC.Collect();
			break;
		case AddType.ChangeUser:
			// Toggles between two fixed ids: "123" switches to "234", and any other id switches to
			// "123".
			if(dataManager.currentPlayerId == "123"){
				dataManager.SwitchLocalPlayer("234", false);
			}else{
				dataManager.SwitchLocalPlayer("123", false);
			}
			SceneController.LoadScene("Menu");
			break;
		}
	}
}
