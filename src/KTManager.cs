/*
 * Wraps the KTPlay SDK in a singleton that is created on first use and kept inactive. Instance
 * loads a prefab from Resources and instantiates it; Init records the object as the instance and
 * deactivates it. The deeplink and reward handlers filter SDK data and pass it to static callbacks
 * that callers register. ShowInterstitial maps a game place to an interstitial name, but shows it
 * only when energy is unlocked, the game runs on iOS and the online KT flag is on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KTManager : MonoBehaviour
{
    public const string INSTANCE_NAME = "KTPlay";
    public const string PREFAB_PATH = "KT/KTPlay";

    public const string APP_KEY = "YOUR_KTPLAY_APP_KEY";
    public const string APP_SECRET = "YOUR_KTPLAY_APP_SECRET";

	#region Static

    /// <summary>
    /// Each value maps to its own lowercase interstitial name in ShowInterstitial.
    /// </summary>
    public enum ShowInterstitialPlace
    {
		GameMain = 0,
		SaveMe = 1,
		Faild = 2,
		NoEnoughEnergy = 3,
    }

	static KTManager instance;
	/// <summary>
	/// Awake and the Instance getter both call Init; this flag lets its body run only once per
	/// object.
	/// </summary>
	bool didInitOnce = false;

	static Action<string> onGetDeeplinkCB;
	static Action<List<KTPlayRewardsItem>> onGetDidDispatchRewardsCB;

	public static KTManager Instance
	{
		get
		{
			// If the prefab is active, Instantiate runs Awake and therefore Init first, so the
			// explicit Init call below returns at once.
			if (instance == null)
			{
				var handle = Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
				handle.name = INSTANCE_NAME;
				instance = handle.GetComponent<KTManager>();
				instance.Init();
			}
			return instance;
		}
	}

	public static bool IsIOSDeviceRuntime
	{
		get
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}

	public static bool IsIOSAndroidDeviceRuntime
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);
		}
	}

	/// <summary>
	/// False on every platform but iOS, Android included; on iOS the online parameter decides.
	/// </summary>
	public static bool IsKTEnabled
	{
		get{
			if(IsIOSDeviceRuntime){
				return OnlineParams.GetBool(OnlineKeys.KT);
			}else{
				return false;
			}
		}
	}

	#endregion
   

	#region MonoUtils

	void Awake(){
		Init ();
	}

	public void Init(){
		if (didInitOnce) {
			return;
		}
		didInitOnce = true;
		instance = this;

		// rename
		gameObject.name = INSTANCE_NAME;
		// The object is deactivated after renaming, but the instance is still returned and its
		// methods are still called.
		gameObject.SetActive(false);

	}

	#endregion Mono

    #region Deeplink

	public static void SetDeeplinkCallback(Action<string> callback){
		onGetDeeplinkCB = callback;
	}

	void OnDeeplinkCallback(string raw){
		// Only OnDeepLink events are forwarded, and only their link scheme; other events, or a
		// missing callback, do nothing.
		KTPlayCallbackParams para = new KTPlayCallbackParams(raw);

		if(para != null &&
            para.KTPlayEventResult == KTPlayCallbackParams.KTPlayEvent.OnDeepLink){
            string scheme = para.linkScheme;

            if(onGetDeeplinkCB != null){
                onGetDeeplinkCB(scheme);
            }

        }
	}

    #endregion Deeplink


    #region Rewards

	public static void SetDidDispatchRewardsCallback(Action<List<KTPlayRewardsItem>> callback){
		onGetDidDispatchRewardsCB = callback;
	}

    /// <summary>
    /// Raises the did dispatch rewards callback event.
    /// </summary>
    /// <param name="rewards">Rewards.</param>
	void OnDidDispatchRewardsCallback(KTPlayReward rewards){

        // Copies the SDK items into a typed list and drops null entries. An empty reward still
        // produces an empty list, which goes to the callback if one is set.
        int count = rewards.items.Count;
        List<KTPlayRewardsItem> itemList = new List<KTPlayRewardsItem>();
		for(int i = 0; i < count; i++){
			KTPlayRewardsItem item  = (KTPlayRewardsItem)rewards.items[i];
			if(item != null){
                itemList.Add(item);
            }
		}

        if(onGetDidDispatchRewardsCB != null){
            onGetDidDispatchRewardsCB(itemList);
        }

	}

    #endregion Rewards


    #region Ad

    void OnInterstitialShow(string interstitialID, KTPlay.KTInterstialNotificationEvent interstialNotificationEvent)
    { 
        switch (interstialNotificationEvent)
        { 
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationWillAppear: 
                break; 
            
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidFinish: 
                break; 
            
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidCancel: 
                break; 
            
            case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationUnknown: 
                break; 
            
        } 
    }

	public void ShowInterstitial(ShowInterstitialPlace place){

        // Returns silently when the gate is closed, so no interstitial is requested off iOS.
        if(!isTimeToShowInterstitialNotification){
            return;
        }

        if(place == ShowInterstitialPlace.GameMain){
            KTPlay.ShowInterstitialNotification("gamemain", OnInterstitialShow);
        }else if(place == ShowInterstitialPlace.SaveMe){
            KTPlay.ShowInterstitialNotification("saveme", OnInterstitialShow);
        }else if(place == ShowInterstitialPlace.Faild){
            KTPlay.ShowInterstitialNotification("faild", OnInterstitialShow);
        }else if(place == ShowInterstitialPlace.NoEnoughEnergy){
            KTPlay.ShowInterstitialNotification("noenoughenergy", OnInterstitialShow);
        }else{
            Debug.LogError("Error Place!!!!!!!!!!!!!");
        }
	}

	/// <summary>
	/// True only when all three hold: energy is unlocked in DataManager, the runtime is iOS, and
	/// the online KT flag is on.
	/// </summary>
	bool isTimeToShowInterstitialNotification{

		get{
			bool result = false;

			DataManager dataManager = DataManager.Instance;
			if(dataManager.IsEnergyUnlocked &&
                IsIOSDeviceRuntime &&
                IsKTEnabled){

				result = true;
			}
			return result;
		}
	}

    #endregion Ad

}
