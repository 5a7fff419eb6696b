/*
 * Holds per-session app counters for analytics, along with static helpers that measure real play
 * time and build a tracking id. UpdateTimeStamp takes pause and resume notices: on pause it stamps
 * the time, and on every resume except the first it adds the elapsed seconds to timeOnBackground.
 * GameRealTimeCost subtracts that total from Unity's real time since startup. momoTracking joins a
 * counter persisted in PlayerPrefs with the device id, and UpdateMomoTracking advances that
 * counter.
 */
using UnityEngine;
using System;
using Ixtefen;

public class DPEventApplicationVO
{
	//本次使用app时间	Int32			
	public int Application_time_play;

	//本次点击‘提示复活’按钮的次数（填写点击次数）	Int32			‘提示复活’按钮弹出	
	public int Application_saveme_show;

	//本次激活saveme视频按钮的总次数	Int32			saveme视频按钮点击时	
	public int Application_saveme_ad;

	//本次激活saveme视频按钮，并且观看完整的次数	Int32			saveme视频按钮点击并且看完，收到复活回调的时候会加上
	public int Application_saveme_ad_finish;

	//本次激活saveme视频按钮，并且观看完整，并且视频代理回调‘RewardSuccess’的总次数	Int32			
	public int Application_saveme_ad_succeed;
	//本次激活saveme视频按钮，并且观看完整，并且视频代理回调‘OnAdError’的总次数	Int32			
	public int Application_saveme_ad_fail;
	//本次激活氪金按钮的准备观看视频的总次数（AdType=2）	Int32			
	public int Application_coin_ad;
	//本次激活氪金按钮观看视频的总次数	Int32			
	public int Application_coin_ad_finish;
	//本次激活氪金按钮观看视频，并且视频代理回调‘RewardSuccess’的总次数	Int32			
	public int Application_coin_ad_succeed;
	//本次激活氪金按钮观看视频，并且视频代理回调‘OnAdError’的总次数	Int32			
	public int Application_coin_ad_fail;
	//本次弹出可以观看视频获得体力的次数	Int32			
	public int Application_energy_show;
	//本次点击体力不足的时候可以观看视频获得体力的激活次数（AdType=3）	Int32			
	public int Application_energy_ad;
	//本次视频播放完成的次数（AdType=3）	Int32			
	public int Application_energy_ad_finish;
	//本次激活体力视频按钮观看视频，并且视频代理回调‘RewardSuccess’的总次数	Int32			
	public int Application_energy_ad_succeed;
	//本次激活体力视频按钮观看视频，并且视频代理回调‘OnAdError’的总次数	Int32			
	public int Application_energy_ad_fail;


	//本次统计实际游戏时间	Int32			
	//游戏开始-（进入背景总时长+未完成关卡中放弃关卡的时间总和）
	public static bool isOnTrackSaveOpenTime;
	//游戏开始-（进入背景总时长+未完成关卡中放弃关卡的时间总和）
	static int _timeOnBackground;
	public static int timeOnBackground {
		get {
            
			return _timeOnBackground;
		}
		set {
			_timeOnBackground = value;
		}
	}
	public static int lastTimeStamp = 0;

	static bool isGameFirstLogin = true;

	public static int nowTimeStamp {
		get {
			return ConvertDateTimeInt (System.DateTime.Now);
		}
	}

	/// <summary>
	/// Counts the seconds from the 1970-01-01 epoch, converted to local time, up to the given time,
	/// truncated to int.
	/// </summary>
	static int ConvertDateTimeInt (DateTime time) {
		DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime (new DateTime(1970, 1, 1));
		return (int)(time - startTime).TotalSeconds;
	}



	/// <summary>
	/// 目前已經過了多少秒的(未參與遊戲)
	/// </summary>
	public static void UpdateGameOnBackGround () {
		timeOnBackground += nowTimeStamp - lastTimeStamp;
	}

	public static void UpdateLastTimeStamp () {
		lastTimeStamp = nowTimeStamp;
	}

	/// <summary>
	/// A pauseStatus of true stamps the time on entering the background, and false adds the seconds
	/// since that stamp. The first false call is skipped because at launch there is no earlier
	/// stamp. Example: paused at 1000 and resumed at 1060, timeOnBackground grows by 60.
	/// </summary>
	public static void UpdateTimeStamp (bool pauseStatus) {

		if (pauseStatus) {
			UpdateLastTimeStamp ();
		} else {

			if (isGameFirstLogin) {
				//遊戲剛啟動的時候
				isGameFirstLogin = false;
				return;
			} else {
				//非遊戲開啟時的基礎上
				UpdateGameOnBackGround ();
			}
		}

	}
	/// <summary>
	/// Returns whole seconds since startup minus the summed background seconds.
	/// </summary>
	public static int GameRealTimeCost {
		get {
			return (int)Time.realtimeSinceStartup - timeOnBackground;
		}
	}

	//momo唯一TrackingID，红点追踪是否为重复玩家数据
	private static string _momoTrackingIdKey = "MOMO_TRACKING_ID_KEY_APPLICATION";
	private static string _momoTracking = string.Empty;

	static int _momoTrackingId {
		get {
			if (!PlayerPrefs.HasKey(_momoTrackingIdKey)) {
				PlayerPrefs.SetInt (_momoTrackingIdKey, 0);
			}
			return PlayerPrefs.GetInt (_momoTrackingIdKey);
		}
		set {
			if (!PlayerPrefs.HasKey (_momoTrackingIdKey)) {
				PlayerPrefs.SetInt (_momoTrackingIdKey, 0);
			} else {
				PlayerPrefs.SetInt (_momoTrackingIdKey, value);
			}
		}
	}

	public static string momoTracking {
		get {
			_momoTracking = "[" + _momoTrackingId.ToString () + "]_" + DPlusHelper.deviceID;
			return _momoTracking;
		}
	}

	/// <summary>
	/// 自身ID累增
	/// </summary>
	public static void UpdateMomoTracking () {
		// The getter runs first and creates the key with 0 if it is absent, so the setter then
		// finds the key and stores the incremented value.
		_momoTrackingId++;
	}
}
