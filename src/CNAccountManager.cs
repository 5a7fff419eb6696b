/*
 * Tracks which login type the player uses with the Yodo1 SDK and stores it in PlayerPrefs under
 * loginTypeKey, reading back Offline when nothing is stored. UserLogin keeps the requested type in
 * tmpLoginType before calling Yodo1SDK.Login, and UpdateLoginType later writes it as the current
 * type only when the state is Success; any other state writes Offline. For that reason
 * UpdateLoginType must run after UserLogin. Login status and the login and logout callbacks are
 * passed through to Yodo1SDK, and the player id is read from and written to DataManager.
 */
using UnityEngine;


public class CNAccountManager {
	
	public const string loginTypeKey = "CurrentPlayerLoginType";

	#region -> live cycle

	private CNAccountManager()
	{
	}
	
	private static CNAccountManager _instance = null;
	private static readonly object padlock = new object();
	
	public static CNAccountManager Instance
	{
		get
		{
			lock (padlock)
			{
				if (_instance == null)
				{
					_instance = new CNAccountManager();
				}
				return _instance;
			}
		}
	}

	#endregion

	/// <summary>
	/// Only a cache: isLogin overwrites it from Yodo1SDK.isLogin on every read.
	/// </summary>
	public static bool _isLogin = false;
	private static bool _hadAutoLogin = false;


	/// <summary>
	/// Holds the type of the login request still in progress until UpdateLoginType commits it or
	/// drops it.
	/// </summary>
	public static AndroidLogStates.LoginType tmpLoginType = AndroidLogStates.LoginType.Offline;

	/// <summary>
	/// Runs once per process. The first call sends a LastLogin request and returns true, and every
	/// later call returns false without logging in.
	/// </summary>
	public static bool AutoLogin() {
		if (hadAutoLogin) {
			return false;
		}
		UserLogin(AndroidLogStates.LoginType.LastLogin);
		hadAutoLogin = true;
		return true;
	}

	#region propety
	public static bool hadAutoLogin {
		get {return _hadAutoLogin; }
		set {_hadAutoLogin = value; }
	}
	
	public static AndroidLogStates.LoginType currentPlayerLoginType {
		get {
			AndroidLogStates.LoginType temp = AndroidLogStates.LoginType.Offline;
			if (PlayerPrefs.HasKey(loginTypeKey)) {
				temp = (AndroidLogStates.LoginType)PlayerPrefs.GetInt(loginTypeKey);
			}
			Debug.LogWarning("1q84 currentPlayerLoginType>>>>>>>>" + temp + "<<<<<<<<");
			return temp;
		}
		set {
			PlayerPrefs.SetInt(loginTypeKey, (int)value);
		}
	}


	public static bool isUserOffline {
		get {
			return currentPlayerLoginType == AndroidLogStates.LoginType.Offline;
		}
	}

	#endregion

	#region

	public static void SetLoginTypeOffline() {
		currentPlayerLoginType = AndroidLogStates.LoginType.Offline;
	}

	public static void UpdateLoginType(AndroidLogStates.LoginStates state) {
		if (state == AndroidLogStates.LoginStates.Success) {
			currentPlayerLoginType = tmpLoginType;
		} else {
			currentPlayerLoginType = AndroidLogStates.LoginType.Offline;
		}
	}
	
	public static void UserLogin(AndroidLogStates.LoginType type) {
		// LastLogin resolves to the stored type; from Offline a Guest login is sent and recorded.
		if (type == AndroidLogStates.LoginType.LastLogin) {
			tmpLoginType = currentPlayerLoginType;
			if (tmpLoginType == AndroidLogStates.LoginType.Offline) {
				type = AndroidLogStates.LoginType.Guest;
				tmpLoginType = type;
			}
		}
		else {
			tmpLoginType = type;
		}
		// For LastLogin with a stored non-Offline type, the SDK still receives LastLogin, while
		// tmpLoginType holds the concrete stored type that UpdateLoginType will write.
		Yodo1SDK.Login(type);	
	}
	
	public static void UserLogout() {
		// Does nothing unless the SDK reports an active login.
		if (!isLogin) {
			return;
		}
		// The SDK is given the stored type before it is reset to Offline; swapping these two lines
		// would always send Offline.
		Yodo1SDK.Logout(currentPlayerLoginType);	
		currentPlayerLoginType = AndroidLogStates.LoginType.Offline;
        EventManager.WeiXinAccountUserLogout();
	}

	public static bool isLogin {
		get {
			_isLogin = Yodo1SDK.isLogin;
			return _isLogin;
		}
	}

	#endregion

	#region  DELEGATE

	/// <summary>
	/// Write-only. The callback is stored only in Yodo1SDK, which invokes it with the login state
	/// and user data.
	/// </summary>
	public static System.Action<AndroidLogStates.LoginStates,GameUserVO> loginDelegate {
		set {
			Yodo1SDK.loginDelegate = value;
		}
	}

	public static System.Action<AndroidLogStates.LogoutStates> logoutDelegate {
		set {
			Yodo1SDK.logoutDelegate = value;
		}
	}

	public static string CurrentPlayerID
	{
		get { return DataManager.CurrentPlayerID; }
		set { DataManager.CurrentPlayerID = value; }
	}

	/// <summary>
	/// After DataManager switches to the given player, the Menu scene is loaded so screens rebuild
	/// from the new data.
	/// </summary>
	public UserData SwitchLocalPlayer(string playerId)
	{
		UserData userData = DataManager.Instance.SwitchLocalPlayer(playerId);
		SceneController.LoadScene("Menu");
		return userData;
	}

	public static bool IsGuestPlayer
	{
		get { return CurrentPlayerID == UserData.guestPlayerName; }
	}
	
	#endregion
}
