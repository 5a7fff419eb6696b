/*
 * Adds the rewarded-video side of AdManager: play counters kept in PlayerPrefs, static
 * rewarded-video events and delegate types, the singleton accessor and a delayed request path.
 * OnEnable attaches OnAdsChanged to GSEventManager.OnAdsChanged, and OnDisable and OnDestroy both
 * detach it, so the ads reload runs only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using Ixtefen;
using System.Collections.Generic;

public partial class AdManager
{
		/// <summary>
		/// Sum of both persisted counters, read from PlayerPrefs on each access; e.g. 3 energy
		/// plays and 2 coin plays give 5.
		/// </summary>
		public int videoAdPlayTime {
				get {
						return energyVideoAdPlay + coinVideoAdPlay;
				}
		}

		public int energyVideoAdPlay {
				get {
						// GetInt returns 0 for a key that was never written, so a fresh install
						// counts from zero.
						return PlayerPrefs.GetInt ("EnergyVideoAdPlay");
				}
				set {
						PlayerPrefs.SetInt ("EnergyVideoAdPlay", value);
				}
		}

		public int coinVideoAdPlay {
				get {
						return PlayerPrefs.GetInt ("CoinVideoAdPlay");
				}
				
				set {
						PlayerPrefs.SetInt ("CoinVideoAdPlay", value);
				}
		}

		public static event AdManager.RewardedVideoStatusDelegate OnRewardedVideoStatusChanged;
		public static event AdManager.RewardedVideoStartDelegate OnRewardedVideoStart;
		public static event AdManager.RewardedVideoFinishDelegate OnRewardedVideoDidFinish;

		private static AdManager _instance = null;

		private static Dictionary<AdLocation, string> interstitialIds;
		private int _interstitialImpressions = 0;

		public static AdManager Instance {
				get { return _instance; }
		}

		public int interstitialImpressions {
				get { return _interstitialImpressions; }
		}

		private RewardedVideoFinishDelegate _onRewardedVideoDidFinish;
		[System.NonSerialized]
		public float _invokeRequestAd;

		private void InitRewardedVideo ()
		{
				string appID = "YOUR_APP_ID";
				string userID = "YOUR_USER_ID";
		}

		public enum RewardedVideoStatus : int
		{
				Ok,
				Error,
				/// <summary>
				/// Complete has the same value as Ok, so the two compare equal and cannot both
				/// appear as switch cases.
				/// </summary>
				Complete = Ok
		}

		public enum RewardedVideoWatchStatus : int
		{
				Completed,
				Aborted,
				/// <summary>
				/// Succeed has the same value as Completed.
				/// </summary>
				Succeed = Completed
		}

		public delegate void RewardedVideoStatusDelegate (bool available);

		public delegate void RewardedVideoStartDelegate ();

		public delegate void RewardedVideoFinishDelegate (RewardedVideoStatus status, RewardedVideoWatchStatus watchStatus);

		public bool isRewardedVideoReady {
				get { return false; }
		}

		void RequestRewardedVideo (float delay)
		{
				StartCoroutine (_RequestRewardedVideo (delay));
		}

		IEnumerator _RequestRewardedVideo (float delay)
		{
				// Delay runs in unscaled time, so pausing with Time.timeScale does not stall the
				// request.
				yield return StartCoroutine (Ixtefen.Utils.WaitForSecondsIgnoreTimeScale (delay));
				RequestRewardedVideo ();
		}

		void RequestRewardedVideo ()
		{
				
		}

		public bool ShowRewardedVideo (RewardedVideoFinishDelegate onDidFinish = null)
		{
				return false;
				
		}

		void OnEnable ()
		{
				SubscribeEvents ();
		}

		void OnDisable ()
		{
				UnsubscribeEvents ();
		}

		void OnDestroy ()
		{
				// OnDisable runs before OnDestroy, so this removal usually finds no handler;
				// removing a handler that is not attached is a no-op.
				UnsubscribeEvents ();
		}

		void SubscribeEvents ()
		{
				GSEventManager.OnAdsChanged += OnAdsChanged;
		}

		void UnsubscribeEvents ()
		{
				GSEventManager.OnAdsChanged -= OnAdsChanged;
		}
}
