/*
 * Keeps one AdManager per run and, on the first Awake only, runs network setup, then interstitial
 * setup, then rewarded-video setup, in that order. Interstitial ids are keyed by AdLocation. A
 * delayed LoadAd overload waits in unscaled time before loading one location, and OnAdsChanged
 * reloads every location.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class AdManager : MonoBehaviour
{
		public delegate void AdCloseDelegate ();

		public enum AdLocation
		{
				Map,
				LevelFail,
				LevelComplete,
				LevelQuit,
		}

		// Use this for initialization
		void Awake ()
		{
				// Only the first instance to wake becomes _instance and runs Init; later copies
				// skip all setup.
				if (_instance == null) {
						_instance = this;

						Init ();
				}
		}

		void Init ()
		{
				InitOtherNetworks ();
				InitAds ();
				InitRewardedVideo ();
		}

		void InitOtherNetworks ()
		{
				
		}

		void InitAds ()
		{
				interstitialIds = new Dictionary<AdLocation, string> ();
				LoadAllAds ();
		}

		void LoadAllAds ()
		{
				
		}

		void LoadAd (AdLocation location)
		{
				
		}

		/// <summary>
		/// Waits in unscaled time, so a zero Time.timeScale does not hold the load back.
		/// </summary>
		IEnumerator LoadAd (AdLocation location, float time)
		{
				yield return StartCoroutine (Ixtefen.Utils.WaitForSecondsIgnoreTimeScale (time));
				LoadAd (location);
		}

		public bool ShouldShowAdInLocation (AdLocation location)
		{
				return false;
				
		}

		public void ShowAdInLocation (AdLocation location, AdCloseDelegate onCloseEvent = null)
		{
				
		}

		private void OnAdsChanged ()
		{
				LoadAllAds ();
		}
}
