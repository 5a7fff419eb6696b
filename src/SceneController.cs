/*
 * Routes scene changes through static state. LoadGame and LoadMap pack their arguments with Hash
 * and call LoadSceneWithLoader, which stores the target scene name and arguments in static fields
 * and then loads the Loader scene. Those values stay readable through GetSceneNameToLoad and
 * GetSceneArguments until the next such call. LoadScene and LoadSceneAsync record the scene name
 * first and raise EventManager.SceneChanged only when it differs.
 */
using System.Collections;
using UnityEngine.SceneManagement;


public static class SceneController
{
    #region Game Loop Functions

	/// <summary>
	/// The order is tracking setup, then CostEnterGame, then EventManager.LevelLoadStart, then the
	/// loader. The default bossBoosterLevel of -1 is passed unchanged to both the tracking and the
	/// Game scene's arguments.
	/// </summary>
	public static void LoadGame(int level, int bossBoosterLevel = -1)
    {
        DPEventStartSetting(level, bossBoosterLevel);
        
        if (KTManager.IsIOSDeviceRuntime)
            KTPlay.SetNotificationEnabled(false);

        DataManager.Instance.CostEnterGame();
        EventManager.LevelLoadStart(level);
        LoadSceneWithLoader("Game", Hash("level", level,
                                         "boss_booster", bossBoosterLevel));
    }

    #endregion

    public static void LoadMap(int levelToShow, bool openNewLevel, MapMenu.ShowReason showReason)
    {
        LoadSceneWithLoader("Menu", SceneController.Hash("show", "map",
                                                          "level_to_show", levelToShow,
                                                          "open_new_level", openNewLevel,
                                                          "show_reason", showReason));
    }

	#region Simple Functions

	public static void LoadScene(string sceneName)
	{
        ChangeCurrentSceneName(sceneName);
		SceneManager.LoadScene(sceneName);
	}

    public static void LoadSceneAsync(string sceneName)
    {
        ChangeCurrentSceneName(sceneName);
        SceneManager.LoadSceneAsync(sceneName);
    }

    public static string currentSceneName{
        get { return _currentSceneName; }
    }

	#endregion

    #region Game Loading Functions

    /// <summary>
    /// Static, so it outlives the scene change; every LoadSceneWithLoader call overwrites it.
    /// </summary>
    public static Hashtable sceneArguments;

    static string sceneNameToLoad = null;

    public static void LoadSceneWithLoader(string sceneName, Hashtable arguments)
    {
        sceneNameToLoad = sceneName;
        sceneArguments = arguments;
        // The current scene name becomes Loader here, not the target; the target is recorded only
        // when LoadScene or LoadSceneAsync is later called with it.
        LoadScene("Loader");
    }

    static string _currentSceneName;
    static void ChangeCurrentSceneName(string sceneName) {
        if (_currentSceneName == sceneName)
            return;

        _currentSceneName = sceneName;
        EventManager.SceneChanged(sceneName);
    }

	public static Hashtable GetSceneArguments()
	{
		return sceneArguments;
	}

	public static string GetSceneNameToLoad()
	{
		return sceneNameToLoad;
	}

    /// <summary>
    /// Turns alternating key and value arguments into a Hashtable; for example, Hash("level", 5,
    /// "boss_booster", -1) gives two entries. An odd count logs an error and returns null, and a
    /// repeated key makes Hashtable.Add throw ArgumentException.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashtable = new Hashtable(args.Length/2);
        if (args.Length % 2 != 0)
        {
            UnityEngine.Debug.LogError("Scene Manager Error: Hash requires an even number of arguments!");
            return null;
        }
        else
        {
            for (int i = 0; i < args.Length - 1; i += 2)
                hashtable.Add(args[i], args[i + 1]);
            return hashtable;
        }
    }

    #endregion

    #region Game and DPlus

    /// <summary>
    /// Clears the previous play record, counts this start and takes the start snapshot before the
    /// coin, booster and mode values are tracked; the play start time is set last.
    /// </summary>
    static void DPEventStartSetting(int level, int bossBoosterLevel)
    {
        DPlusData.isItPlayGameDPlusing = true;

        DPlusData.Instance.playGameVO.EmptyPlayGameAllEventArg();
        DPlusData.Instance.playGameVO.startCount += 1;
        DPlusData.Instance.playGameVO.SetStartGameArg();

        DPEventStartBoosterBuySetting();

        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.energy, DPlusData.Instance.playGameVO.energy);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.softcoin, DPlusData.Instance.playGameVO.softcoin);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.hardcoin, DPlusData.Instance.playGameVO.hardcoin);

        DPEventStartGameModeSetting(level, bossBoosterLevel);

        DPlusData.Instance.playGameVO.time_play_start = Ixtefen.Utils.GetGMTInSeconds();
    }

    static void DPEventStartBoosterBuySetting()
    {
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_bomb, DPlusData.Instance.playGameVO.booster_bomb);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_thunderbolt, DPlusData.Instance.playGameVO.booster_thunderbolt);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_powerslash, DPlusData.Instance.playGameVO.booster_powerslash);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_sheild, DPlusData.Instance.playGameVO.booster_sheild);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_bamboo, DPlusData.Instance.playGameVO.booster_bamboo);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.booster_slash, DPlusData.Instance.playGameVO.booster_slash);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.boss_atk_1, DPlusData.Instance.playGameVO.boss_atk_1);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.boss_atk_2, DPlusData.Instance.playGameVO.boss_atk_2);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.boss_atk_3, DPlusData.Instance.playGameVO.boss_atk_3);
    }

    static void DPEventStartGameModeSetting(int level, int bossBoosterLevel)
    {
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.level, level);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.mode, DPlusData.Instance.DPCurrentMode);
        // The tracked bosslevel value is a bool, true when bossBoosterLevel is the default -1.
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.bosslevel, bossBoosterLevel == -1);
    }

    #endregion
}
