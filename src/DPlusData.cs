/*
 * Lazily creates one shared holder for the play-game and application event data. It also builds
 * event names, parses the stored game mode, and persists a yes/no play-game flag in PlayerPrefs.
 */
using UnityEngine;
using System;

public class DPlusData
{
	private DPlusData ()
	{
		InitDPDataItems ();
	}

	private static DPlusData _instance = null;

	private static readonly object padlock = new object ();

	private static string _isItPlayGameDPlusingKey = "IS_IT_PLAY_GAME_DPLUSING_KEY";

	/// <summary>
	/// Locks so that concurrent first accesses build only one instance. The constructor creates
	/// both event objects, so they are non-null once this returns.
	/// </summary>
	public static DPlusData Instance {
		get {
			lock (padlock) {
				if (_instance == null) {
					_instance = new DPlusData ();
				}
				return _instance;
			}
		}
	}

	public static bool isItPlayGameDPlusing {
        get {
			if (!PlayerPrefs.HasKey (_isItPlayGameDPlusingKey)) {
				PlayerPrefs.SetInt (_isItPlayGameDPlusingKey, 0);
			}
			int intResult = PlayerPrefs.GetInt (_isItPlayGameDPlusingKey);
			if (intResult == 1) {
				return true;
			}
			return false;
		}
		set {
			if (value) {
				PlayerPrefs.SetInt (_isItPlayGameDPlusingKey, 1);
			} else {
				PlayerPrefs.SetInt (_isItPlayGameDPlusingKey, 0);
			}
		}
	}

	public DPEventPlayGameVO playGameVO;
	public DPEventApplicationVO applicationVO;

	void InitDPDataItems () {
		playGameVO = new DPEventPlayGameVO ();
		applicationVO = new DPEventApplicationVO ();
	}

	public static string playGame = "Game_Play";
	public static string applicationEvent = "Application";

	/// <summary>
	/// Only the play-game type gets a prefix: eType "Game_Play" with event X gives "Game_Play_X",
	/// and any other type gives just "X".
	/// </summary>
	public static string DPS (DPEvent e, string eType) {
		if (eType == playGame) {
			return playGame + "_" + e.ToString ();
		}
		return e.ToString ();
	}

	/// <summary>
	/// Enum.Parse is case-sensitive here and throws for a name DPGameModel lacks, so DPCurrentMode
	/// needs start_gameModel to hold a valid member name.
	/// </summary>
	public DPGameModel GetGameModeWithString (string name) {
		
		return (DPGameModel) Enum.Parse (typeof(DPGameModel), name);;
	}

	public DPGameModel DPCurrentMode {
		get {
			return GetGameModeWithString (playGameVO.start_gameModel);
		}
	}
}
