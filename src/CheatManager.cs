/*
 * Persistent debug singleton that builds itself from a Resources prefab on first access, survives
 * scene loads and drives cheats: finishing the current level (also bound to Space), unlocking
 * levels, filling energy, and showing or hiding registered debug widgets. It owns the
 * GameCommandLine on its own GameObject, enabled only when isShowCommandLine is set or a tap-code
 * sequence is entered. Init runs once per process through the static didInitOnce flag, whether
 * reached from Awake or from the Instance getter.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatManager : MonoBehaviour
{

		private const string LOAD_PATH = "Cheat/CheatManager";
	
		private static CheatManager instance;
		private static bool didInitOnce = false;

		private GameController m_gcInstance;
		private DataManager m_dataManager;

		public bool isShowDebugUI;
		public bool isShowCommandLine;

		public bool isCloudSaveEnabled;
	

		public GameCommandLine commandLine;
		public GameObject uiMenu;
		public GameObject uiGame;
	

		public static CheatManager Instance {
				get {
						if (instance == null) {
								// Awake of the new prefab runs during Instantiate and already
								// assigns instance and runs Init, so the explicit Init call below
								// returns at once on didInitOnce.
								GameObject go = Instantiate (Resources.Load (LOAD_PATH)) as GameObject;
								go.name = "CheatManager";
								if (go != null) {
										instance = go.GetComponent<CheatManager> ();
										if (instance != null) {
												instance.Init ();
										}
								}
						}
						return instance;
				}
		}

		public GameController gameController {
				get {
						// Found lazily under the "Controllers" object and cached; once that object
						// is destroyed Unity's null check treats the cached reference as null, so
						// the next scene's controller is looked up again.
						if (m_gcInstance == null) {
								GameObject controllers = GameObject.Find ("Controllers");
								if (controllers != null) {
										m_gcInstance = controllers.GetComponentInChildren<GameController> ();
								}
						}
						return m_gcInstance;
				}
		}

		public DataManager dataManager {
				get {
						if (m_dataManager == null) {
								m_dataManager = DataManager.Instance;
						}
						return m_dataManager;
				}
		}

		public string playerID {
				get {
						return PlayerPrefs.GetString (DataManager.KeyPlayerIdStoreKey, string.Empty);
				}
				set {
						PlayerPrefs.SetString (DataManager.KeyPlayerIdStoreKey, value);
						PlayerPrefs.Save ();
				}
		}

		public static void FinishLevel ()
		{
				if (Instance != null) {
						Instance.SetLevelWin ();
				}
		}

		void Awake ()
		{
				// A later CheatManager leaves the existing instance in place, and its Init returns
				// early because didInitOnce is already set.
				if (instance == null) {
						instance = this;
				}

				Init ();
		}

		void Init ()
		{
				// Init is reachable from both Awake and the Instance getter; this flag keeps its
				// body to one run.
				if (didInitOnce) {
						return;
				}
				didInitOnce = true;

				Debug.Log("===[ Cheat Manager Init ]===");
				DontDestroyOnLoad (gameObject);
				if (instance == null) {
						instance = this;
				}

				uiList = new List<BaseDebugUI> ();

				InitCommandLine ();
				InitCloudSave ();
		}

		public void InitCommandLine ()
		{
				commandLine = GetComponent<GameCommandLine> ();
				if (commandLine == null) {
						commandLine = gameObject.AddComponent<GameCommandLine> ();
				}
				// The command line starts enabled only if the prefab sets isShowCommandLine;
				// otherwise the tap code below turns it on.
				commandLine.enabled = isShowCommandLine;
		}

		public void InitCloudSave ()
		{
				
		}

		void Update ()
		{
				// Space in any scene calls FinishLevel, which does nothing when no GameController
				// is found.
				if (Input.GetKeyDown (KeyCode.Space)) {
						FinishLevel ();
				}
		}

		public void SetLevelWin (bool isComplete = true, int score = 60000)
		{
				Debug.Log ("------------------SetLevel----------------");
				if (gameController != null) {
						// Overwrites the level stats with fixed values, one slash, 0.1 time and
						// 0.99 shape, before reporting the win with score.
						gameController.levelStats.slashCount = 1;
						gameController.levelStats.levelTime = 0.1f;
						gameController.levelStats.shapePercentage = 0.99f;
						gameController.SetLevelWin (score);
				}
		}

		public void SetLevelUnlock (int level, int starCount = 3, int score = 60000)
		{
				Debug.Log ("------------------Unlock Level " + level + "----------------");
				if (dataManager != null) {

						dataManager.userData.SetLastFinishedLevel (dataManager.currentLevelSetName, dataManager.currentLevelMode, level, false);
						// Writes every level below level with score and starCount and the flag
						// false, then level itself with true; e.g. level 3 writes levels 1 and 2,
						// then 3, then reloads the menu.
						for (int i=1; i <level; i++) {
								dataManager.userData.SetLevelsProgress (dataManager.currentLevelSetName, dataManager.currentLevelMode, i, score, starCount, false);
						}
						dataManager.userData.SetLevelsProgress (dataManager.currentLevelSetName, dataManager.currentLevelMode, level, score, starCount, true);

						SceneController.LoadScene ("Menu");
				}
		}

		public void GiveMeEnergyInfintie ()
		{
				InGameItem energyItem = dataManager.energyItem;
				// Raises energy to the settings maximum only when the count is at or below it; a
				// higher count is kept, and the infinite buff is then set and broadcast either
				// way.
				if (energyItem.count <= energyItem.settings.maxAmount) {
						dataManager.ChangeEnergyItemCount (energyItem.settings.maxAmount, true);
				}

				dataManager.IsUserWithEnergyInfiniteBuff = true;
				EventManager.UserWithInfiniteEnergy (true);
		}

		void InitPlayerID ()
		{
				string userId = PlayerPrefs.GetString (DataManager.KeyPlayerIdStoreKey, string.Empty);
				if (string.IsNullOrEmpty (userId)) {
						Debug.Log (">>>> Can't Find UserID");
				}

				playerID = userId;
		}

		public void DeletePlayerID ()
		{
				PlayerPrefs.DeleteKey (DataManager.KeyPlayerIdStoreKey);
				PlayerPrefs.Save ();
		}

		//--------------
		//Manage UI in GameScene
		//--------------
		List<BaseDebugUI> uiList;

		/// <summary>
		/// Pushes the current isShowDebugUI to each registered widget, skipping entries whose
		/// objects were destroyed.
		/// </summary>
		public void UpdateDebugUI ()
		{
				if (uiList != null) {
						foreach (BaseDebugUI ui in uiList) {
								if (ui != null) {
										ui.isActive = isShowDebugUI;
								}
						}
				}
		}

		public void AddUI (BaseDebugUI ui)
		{
				if (uiList == null) {
						uiList = new List<BaseDebugUI> ();
				}

				// Keeps each widget listed once, even if it registers more than once.
				if (!uiList.Contains (ui)) {
						uiList.Add (ui);
				}
		}

		public void RemoveUI (BaseDebugUI ui)
		{
				if (uiList != null && uiList.Contains (ui)) {
						uiList.Remove (ui);
				}
		}

		//--------
		//Command code check, the right sequence enables the command line
		//--------
		int cmdCodeAMin = 20;
		/// <summary>
		/// A counts presses without limit, B cycles 0, 1, 2, 0 and C cycles 0, 1, 0.
		/// </summary>
		int cmdCodeA;
		int cmdCodeB;
		int cmdCodeC;

		public void ShowCommandLine ()
		{
				isShowCommandLine = true;
				commandLine.enabled = true;
		}

		public void ResetCMDCode ()
		{
				cmdCodeA = 0;
				cmdCodeB = 0;
				cmdCodeC = 0;
		}

		public void SetCMDCodeA ()
		{
				cmdCodeA ++;
				CheckCMDCode ();
		}

		public void SetCMDCodeB ()
		{
				cmdCodeB++;
				if (cmdCodeB > 2) {
						cmdCodeB = 0;
				}
				CheckCMDCode ();
		}

		public void SetCMDCodeC ()
		{
				cmdCodeC ++;
				if (cmdCodeC > 1) {
						cmdCodeC = 0;
				}
				if (!CheckCMDCode ()) {
						ResetCMDCode ();
				}
		}

		/// <summary>
		/// Passes when A exceeds cmdCodeAMin (20), B is 2 and C is 1; e.g. 21 A presses, then two B
		/// presses, then one C press. C must be the last press, since a C press that fails this
		/// check resets all three counters, C included.
		/// </summary>
		public bool CheckCMDCode ()
		{
				if (cmdCodeA > cmdCodeAMin && cmdCodeB > 1 && cmdCodeC > 0) {
						ShowCommandLine ();
						ResetCMDCode ();
						return true;
				}
				return false;
		}

		void OnDestroy ()
		{
				Dispose ();
		}

		public void Dispose ()
		{
				// Clears the static reference so the next Instance access builds a fresh object
				// from the prefab.
				instance = null;
				m_gcInstance = null;
		}
}
