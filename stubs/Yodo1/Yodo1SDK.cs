// Stand-in for the publisher's SDK facade Yodo1SDK (billing, ads, sign-in, CD keys, share, online
// parameters, analytics, more games, exit). Nothing leaves the machine. Answers come on the next frame,
// as the SDK's would come back later:
// - billing answers unpaid (PayFail) unless a test sets testPayAnswer;
// - no video ad is available or watched unless a test sets testVideoAdFinishes;
// - the CD-key server refuses every key unless a test sets testCDKeyAnswer;
// - sign-in fails unless a test sets testLoginUser;
// - share fails, online parameters are empty, analytics events are only logged.
using System;
using System.Collections;
using System.Collections.Generic;
using AndroidLogStates;
using UnityEngine;

public class Yodo1SDK : MonoBehaviour
{
	// Test hooks (only tests set them).
	// The status every purchase answers with.
	public static Yodo1U3dConstants.PayStatus testPayAnswer = Yodo1U3dConstants.PayStatus.PayFail;
	// True: a video ad is available and finishes watched.
	public static bool testVideoAdFinishes;
	// The CD-key server's response to every key; null: it refuses the key.
	public static string testCDKeyAnswer;
	// The user every sign-in answers with (Success); null: sign-in fails.
	public static GameUserVO testLoginUser;

	// The build's channel code (a package setting the SDK reports; "TXWX" = the WeiXin channel).
	public static string channelCode = "Default";
	// The build's publish channel (a package setting the SDK reports: a carrier, or Others).
	public static PublishChannelCode publishChannelCode = PublishChannelCode.Others;

	public static Action<LoginStates, GameUserVO> loginDelegate;
	public static Action<LogoutStates> logoutDelegate;

	private static Yodo1SDK _instance;
	private static int _lastOrderId;
	private static bool _isLogin;

	public static Yodo1SDK Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("Yodo1SDK");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Yodo1SDK>();
			}
			return _instance;
		}
	}

	internal static void Later(Action answer)
	{
		Instance.StartCoroutine(Answer(answer));
	}

	private static IEnumerator Answer(Action answer)
	{
		yield return null;
		answer();
	}

	#region Channel

	public static bool isReady
	{
		get { return true; }
	}

	public static string ChannelCodeKey
	{
		get { return channelCode; }
	}

	public static string BundleVersion
	{
		get { return Application.version; }
	}

	public static string DeviceId
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string GetOnlineParams(string key)
	{
		return string.Empty;
	}

	#endregion

	#region Billing

	// Returns the order id; the answer comes on the next frame.
	public static string Purchase(string productId, Action<PurchaseCallBackVO> callback, PayType payType)
	{
		_lastOrderId++;
		string orderId = _lastOrderId.ToString();
		Yodo1U3dConstants.PayStatus status = testPayAnswer;
		Later(() => {
			if (callback != null)
				callback(new PurchaseCallBackVO(status, orderId, productId));
		});
		return orderId;
	}

	#endregion

	#region Ads

	public static bool IsVideoAdsEnabled
	{
		get { return true; }
	}

	public static bool HasVideoAds
	{
		get { return testVideoAdFinishes; }
	}

	public static void ShowVideoAds(Action<bool> callback)
	{
		bool finished = testVideoAdFinishes;
		Later(() => {
			if (callback != null)
				callback(finished);
		});
	}

	public static bool IsFullScreenAdsEnabled
	{
		get { return true; }
	}

	public static void ShowFullScreenAds()
	{
	}

	public static void ShowMoreGames()
	{
	}

	#endregion

	#region Sign-in

	public static bool isLogin
	{
		get { return _isLogin; }
	}

	public static void Login(LoginType type)
	{
		GameUserVO user = testLoginUser;
		Later(() => {
			_isLogin = user != null;
			if (loginDelegate != null)
				loginDelegate(user != null ? LoginStates.Success : LoginStates.Failed, user ?? new GameUserVO());
		});
	}

	public static void Logout(LoginType type)
	{
		Later(() => {
			_isLogin = false;
			if (logoutDelegate != null)
				logoutDelegate(LogoutStates.Success);
		});
	}

	#endregion

	#region CD key, share, exit

	public void AskCDKey(string key, Action<string> callback)
	{
		string answer = testCDKeyAnswer ?? "{\"code\":0}";
		Later(() => {
			if (callback != null)
				callback(answer);
		});
	}

	public static Yodo1U3dShareInfo GetShareInfo(string imagePath, string text)
	{
		return new Yodo1U3dShareInfo();
	}

	public static void Share(Action<bool> callback, Yodo1U3dShareInfo shareInfo)
	{
		Later(() => {
			if (callback != null)
				callback(false);
		});
	}

	public void OnExit()
	{
		Application.Quit();
	}

	#endregion

	#region Analytics (logged, sends nothing)

	public static void CustomEvent(string eventId, Dictionary<string, string> parameters = null)
	{
		Log("CustomEvent", eventId, parameters == null ? "" : string.Join(" ", parameters));
	}

	public static void EventStartLevel(string level)
	{
		Log("EventStartLevel", level);
	}

	public static void EventFinishLevel(string level)
	{
		Log("EventFinishLevel", level);
	}

	public static void EventFailLevel(string level, string cause)
	{
		Log("EventFailLevel", level, cause);
	}

	public static void EventUserLevelId(int level)
	{
		Log("EventUserLevelId", level);
	}

	public static void EventUseItem(string item, int number, double price)
	{
		Log("EventUseItem", item, number, price);
	}

	public static void EventPurchaseAnalytics(string item, int number, double price)
	{
		Log("EventPurchaseAnalytics", item, number, price);
	}

	public static void EventReward(double virtualCurrencyAmount, string reason, int source)
	{
		Log("EventReward", virtualCurrencyAmount, reason, source);
	}

	public static void EventChargeRequst(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		Log("EventChargeRequst", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	}

	public static void EventChargeSuccess(string orderId, int source)
	{
		Log("EventChargeSuccess", orderId, source);
	}

	private static void Log(string eventName, params object[] values)
	{
		Debug.Log("Yodo1 analytics " + eventName + ": " + string.Join(", ", values));
	}

	#endregion
}
