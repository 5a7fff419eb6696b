/*
 * Tracks play-session and app-wide ad counters for analytics. Each tracked property is first
 * written to PlayerPrefs under the key DPlusData.DPS builds from property and event, and is then
 * passed to Yodo1U3dAnalytics. Instance methods change counters held in DPlusData.Instance and
 * save-track the new totals. onSubmitTrack adds a momo-tracking property and then submits the
 * event. Because every value is kept in PlayerPrefs, ReloadLastDataSaveTarckAndSubmit can resend
 * the last saved values from storage and then write defaults through InitAllPlayerValue.
 */
using UnityEngine;

/// <summary>
/// DPlus event manager. DP+事件管理器。
/// </summary>
public class DPlusEventManager{
	
	/// <summary>
	/// A private constructor makes Instance the only way to get an object.
	/// </summary>
	private DPlusEventManager(){
		
	}
	
	private static DPlusEventManager _instance = null;
	/// <summary>
	/// Taking this lock around the null check makes the lazy creation happen once, even when
	/// several threads read Instance first at the same moment.
	/// </summary>
	private static readonly object padlock = new object();
	public static DPlusEventManager Instance
	{
		get {
			lock (padlock) {
				if (_instance == null) 
				{
					_instance = new DPlusEventManager ();
				}  
				return _instance;
			}
		}
	}

	/// <summary>
	/// slash and time_play are saved before the submit so they become part of that event. The play
	/// values are cleared only after submitting, because clearing first would send the emptied
	/// values. The submit also clears isItPlayGameDPlusing, so ReloadLastDataSaveTarckAndSubmit no
	/// longer resends this session.
	/// </summary>
	public void DPPlayGameEventSubmitTrack(){
		onSaveTrack(DPlusData.playGame,DPEvent.slash, DPlusData.Instance.playGameVO.slash );
		onSaveTrack(DPlusData.playGame,DPEvent.time_play, DPlusData.Instance.playGameVO.time_play  );
		onSubmitTrack(DPlusData.playGame);
		DPlusData.Instance.playGameVO.EmptyPlayGameAllEventArg (); 
		DPlusData.Instance.playGameVO.EmptyPlayGameBoosterBuyArg (); 
	}
	
	public void DPEventFinishRetryAndSubmit(){
		// Incrementing before tracking includes this retry in the sent value: a stored count of 2
		// is sent as 3.
		DPlusData.Instance.playGameVO.retry++;
		onSaveTrack(DPlusData.playGame,DPEvent.retry, DPlusData.Instance.playGameVO.retry );
		
		// The result is stored as the text of DPGamePlayResult.retry and goes out with the submit
		// that follows.
		onSaveTrack(DPlusData.playGame,DPEvent.result, DPGamePlayResult.retry );
		
		DPPlayGameEventSubmitTrack();
	}
	
	public void DPEventFinishSoftCoinArgSetting(){
		// Refreshes the play values before get_softcoin is read for tracking.
		DPlusData.Instance.playGameVO.SetFinishEnergyAndCoinArgSetting();
		
		onSaveTrack(DPlusData.playGame,DPEvent.get_softcoin, DPlusData.Instance.playGameVO.get_softcoin );
	}
	
	public void DPEventFinishLoseRetrySetting(){
		// The coin call comes first so get_softcoin is already saved when the retry path submits
		// the play event.
		DPEventFinishSoftCoinArgSetting();
		DPEventFinishRetryAndSubmit();
	}
	
	/// <summary>
	/// Only slices with correntSlice true are counted. The total goes to PlayerPrefs alone, with no
	/// analytics call, and is sent when DPPlayGameEventSubmitTrack save-tracks slash.
	/// </summary>
	public void DPEventSliceSetting(bool correntSlice){
		if(correntSlice){
			DPlusData.Instance.playGameVO.slash++;
			PlayerAddKeyValue(DPlusData.DPS(DPEvent.slash,DPlusData.playGame),DPlusData.Instance.playGameVO.slash);
		}
		
	}
	
	public void DPEventSliceSettingClear(){
	}
	
	/// <summary>
	/// Each Add method increments one counter in applicationVO and save-tracks the new running
	/// total under the application event, so the third show sends 3. Every method below follows the
	/// same pattern for its own counter.
	/// </summary>
	public void AddApplicationSavemeShow(){
		DPlusData.Instance.applicationVO.Application_saveme_show++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_saveme_show,DPlusData.Instance.applicationVO.Application_saveme_show);
	}
	
	public void AddApplicationSavemeAd(){
		DPlusData.Instance.applicationVO.Application_saveme_ad++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_saveme_ad,DPlusData.Instance.applicationVO.Application_saveme_ad);
	}
	
	
	public void AddApplicationSavemeAdFinish(){
		DPlusData.Instance.applicationVO.Application_saveme_ad_finish++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_finish,DPlusData.Instance.applicationVO.Application_saveme_ad_finish);
	}
	
	public void AddApplicationSavemeAdSucceed(){
		DPlusData.Instance.applicationVO.Application_saveme_ad_succeed++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_succeed,DPlusData.Instance.applicationVO.Application_saveme_ad_succeed);
	}
	
	public void AddApplicationSavemeAdFail(){
		DPlusData.Instance.applicationVO.Application_saveme_ad_fail++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_fail,DPlusData.Instance.applicationVO.Application_saveme_ad_fail);
	}
	
	/// <summary>
	/// Coin-ad counters use the same ad, finish, succeed and fail steps as the save-me ad counters
	/// above.
	/// </summary>
	public void AddApplicationCoinAd(){
		DPlusData.Instance.applicationVO.Application_coin_ad++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_coin_ad,DPlusData.Instance.applicationVO.Application_coin_ad);
	}
	
	public void AddApplicationCoinAdFinish(){
		DPlusData.Instance.applicationVO.Application_coin_ad_finish++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_coin_ad_finish,DPlusData.Instance.applicationVO.Application_coin_ad_finish);
	}
	
	public void AddApplicationCoinAdSucceed(){
		DPlusData.Instance.applicationVO.Application_coin_ad_succeed++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_coin_ad_succeed,DPlusData.Instance.applicationVO.Application_coin_ad_succeed);
	}
	
	public void AddApplicationCoinAdFail(){
		DPlusData.Instance.applicationVO.Application_coin_ad_fail++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_coin_ad_fail,DPlusData.Instance.applicationVO.Application_coin_ad_fail);
	}
	
	/// <summary>
	/// Energy counters add a show count to the same ad steps.
	/// </summary>
	public void AddApplicationEnergyShow(){
		DPlusData.Instance.applicationVO.Application_energy_show++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_energy_show,DPlusData.Instance.applicationVO.Application_energy_show);
	}
	
	public void AddApplicationEnergyAd(){
		DPlusData.Instance.applicationVO.Application_energy_ad++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_energy_ad,DPlusData.Instance.applicationVO.Application_energy_ad);
	}
	
	public void AddApplicationEnergyAdFinish(){
		DPlusData.Instance.applicationVO.Application_energy_ad_finish++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_energy_ad_finish,DPlusData.Instance.applicationVO.Application_energy_ad_finish);
	}
	
	public void AddApplicationEnergyAdSucceed(){
		DPlusData.Instance.applicationVO.Application_energy_ad_succeed++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_energy_ad_succeed,DPlusData.Instance.applicationVO.Application_energy_ad_succeed);
	}
	
	public void AddApplicationEnergyAdFail(){
		DPlusData.Instance.applicationVO.Application_energy_ad_fail++;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_energy_ad_fail,DPlusData.Instance.applicationVO.Application_energy_ad_fail);
	}
	
	public void SetOpenTime(){
		// The static flag lets only the first call after it is set track the open time; nothing in
		// this file clears it.
		if(DPEventApplicationVO.isOnTrackSaveOpenTime)	return;
		
		DPEventApplicationVO.isOnTrackSaveOpenTime = true;
		onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_time_open,DPEventApplicationVO.GameRealTimeCost);
	}
	
	
	public static void SetUserDPlusAppData(){
		PlayerPrefs.HasKey(DPEvent.Application_coin_ad.ToString());
	}
	
	
	
	//-----------------------------------//
	//  PlayerPrefs Key Exist
	//-----------------------------------//
	
	public static bool PlayerWithKey(DPEvent eventName){
		// Checks the bare enum name, not a DPS-built key; isUserHasAppData relies on this to find
		// the key InitAllPlayerValue writes.
		return PlayerPrefs.HasKey(eventName.ToString());
	}
	
	public static bool PlayerWithKey(string eventName){
		return PlayerPrefs.HasKey(eventName);
	}
	
	
	//-----------------------------------//
	//  PlayerPrefs Key value save
	//-----------------------------------//
	
	private static void PlayerAddKeyValue(DPEvent key,int value){
		// Enum-keyed writes store under the bare enum name; InitAllPlayerValue uses them for the
		// application counters.
		PlayerPrefs.SetInt(key.ToString(),value);
	}
	
	private static void PlayerAddKeyValue(DPEvent key,float value){
		PlayerPrefs.SetFloat(key.ToString(),value);
	}
	
	private static void PlayerAddKeyValue(DPEvent key,string value){
		PlayerPrefs.SetString(key.ToString(),value);
	}
	
	
	//-----------------------------------//
	// -- no need DPEvent Override --
	//-----------------------------------//
	
	private static void PlayerAddKeyValue(string key,int value){
		PlayerPrefs.SetInt(key,value);
	}
	
	private static void PlayerAddKeyValue(string key,float value){
		PlayerPrefs.SetFloat(key,value);
	}
	
	private static void PlayerAddKeyValue(string key,string value){
		PlayerPrefs.SetString(key,value);
	}
	
	//-----------------------------------//
	//  isNewUser = Application_time_open miss		// = 0 is offline..
	//-----------------------------------//
	
	public static bool isUserHasAppData{
		// The getter has a side effect. When the open-time key is missing, it writes every default
		// and returns false. Because that write creates the key, the next read returns true.
		get{
			bool hasAppData = PlayerWithKey(DPEvent.Application_time_open);
			if(!hasAppData) InitAllPlayerValue();
			return hasAppData;
		}
	}
	
	private static void onSaveTrackWithEventAndKeyInt(string eventName, DPEvent propertyKey){
		// Reads the value last saved under the DPS key, with 0 when absent, and save-tracks it
		// again. The string and float versions below do the same with empty text and 0f.
		string key = DPlusData.DPS(propertyKey,eventName);
		int propertyValue = PlayerWithKey (key) ? PlayerPrefs.GetInt(key) : 0 ;
		onSaveTrack( eventName, propertyKey, propertyValue);
	}
	
	private static void onSaveTrackWithEventAndKeyString(string eventName, DPEvent propertyKey){
		string key = DPlusData.DPS(propertyKey,eventName);
		string propertyValue = PlayerWithKey (key) ? PlayerPrefs.GetString(key) : string.Empty ;
		onSaveTrack( eventName, propertyKey, propertyValue);
	}
	
	private static void onSaveTrackWithEventAndKeyFloat(string eventName, DPEvent propertyKey){
		string key = DPlusData.DPS(propertyKey,eventName);
		float propertyValue = PlayerWithKey (key) ? PlayerPrefs.GetFloat(key) : 0f ;
		onSaveTrack( eventName, propertyKey, propertyValue);
	}
	
	public static void InitAllPlayerValue(){
		// -- APP --
		
		PlayerAddKeyValue(DPEvent.Application_time_open,0); // = 0 is unknow error, can't measure application use time...
		PlayerAddKeyValue(DPEvent.Application_saveme_show,0);
		PlayerAddKeyValue(DPEvent.Application_saveme_ad,0);
		PlayerAddKeyValue(DPEvent.Application_saveme_ad_finish,0);
		PlayerAddKeyValue(DPEvent.Application_saveme_ad_succeed,0);
		PlayerAddKeyValue(DPEvent.Application_saveme_ad_fail,0);
		
		PlayerAddKeyValue(DPEvent.Application_coin_ad,0);
		PlayerAddKeyValue(DPEvent.Application_coin_ad_finish,0);
		PlayerAddKeyValue(DPEvent.Application_coin_ad_succeed,0);
		PlayerAddKeyValue(DPEvent.Application_coin_ad_fail,0);
		
		PlayerAddKeyValue(DPEvent.Application_energy_show,0);
		PlayerAddKeyValue(DPEvent.Application_energy_ad,0);
		PlayerAddKeyValue(DPEvent.Application_energy_ad_finish,0);
		PlayerAddKeyValue(DPEvent.Application_energy_ad_succeed,0);
		PlayerAddKeyValue(DPEvent.Application_energy_ad_fail,0);
		
		// -- PlayGame --
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.level,DPlusData.playGame), 0); 
		// Text properties such as mode default to empty text and are reloaded through the string
		// reader.
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.mode,DPlusData.playGame), string.Empty);
		// bosslevel is the only default here that is neither zero nor empty.
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.bosslevel,DPlusData.playGame), -1);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.energy,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.softcoin,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.hardcoin,DPlusData.playGame), 0);
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_bomb,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_thunderbolt,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_powerslash,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_sheild,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_bamboo,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.booster_slash,DPlusData.playGame), string.Empty);
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.boss_atk_1,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.boss_atk_2,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.boss_atk_3,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.slash,DPlusData.playGame), 0);
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.use_sheild,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.use_bomb,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.use_thunderbolt,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.use_powerslash,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.use_dragonbreath,DPlusData.playGame), 0);
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.buy_sheild,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.buy_bomb,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.buy_thunderbolt,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.buy_powerslash,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.buy_dragonbreath,DPlusData.playGame), 0);
		
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.saveme_show,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.saveme_ad,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.saveme_coin,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.saveme_cancel,DPlusData.playGame), 0);
		
		// result is kept as text because onSaveTrack stores DPGamePlayResult values by their
		// ToString name.
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.result,DPlusData.playGame), string.Empty);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.retry,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.finish_count,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.get_softcoin,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.get_star,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.get_score,DPlusData.playGame), 0);
		PlayerAddKeyValue(DPlusData.DPS(DPEvent.time_play,DPlusData.playGame), 0);
		
	}
	
	
	//use for Application Quit, if Game had interrupted return save all value..
	public static void ReloadLastDataSaveTarckAndSubmit(){
		//reload all value save and submit... final
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_time_open);
		// Application counters are reread from the keys onSaveTrack wrote, with 0 for missing
		// keys, and re-tracked, and then submitted together as one application event.
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_saveme_show);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_saveme_ad);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_finish);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_succeed);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_saveme_ad_fail);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_coin_ad);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_coin_ad_finish);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_coin_ad_succeed);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_coin_ad_fail);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_energy_show);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_energy_ad);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_energy_ad_finish);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_energy_ad_succeed);
		onSaveTrackWithEventAndKeyInt(DPlusData.applicationEvent,DPEvent.Application_energy_ad_fail);
		
		onSubmitTrack(DPlusData.applicationEvent);
		
		
		// The play-game block runs only while a session is marked as tracking;
		// onSubmitTrack(playGame) clears that mark, so an already submitted session is skipped.
		if(DPlusData.isItPlayGameDPlusing){
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.level);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.mode);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.bosslevel);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.energy);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.softcoin);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.hardcoin);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_bomb);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_thunderbolt);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_powerslash);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_sheild);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_bamboo);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.booster_slash);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.boss_atk_1);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.boss_atk_2);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.boss_atk_3);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.slash);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.use_sheild);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.use_bomb);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.use_thunderbolt);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.use_powerslash);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.use_dragonbreath);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.buy_sheild);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.buy_bomb);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.buy_thunderbolt);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.buy_powerslash);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.buy_dragonbreath);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.saveme_show);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.saveme_ad);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.saveme_coin);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.saveme_cancel);
			onSaveTrackWithEventAndKeyString(DPlusData.playGame,DPEvent.result);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.retry);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.finish_count);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.get_softcoin);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.get_star);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.get_score);
			onSaveTrackWithEventAndKeyInt(DPlusData.playGame,DPEvent.time_play);
			
			// After this submit the method writes the defaults through InitAllPlayerValue.
			onSubmitTrack(DPlusData.playGame);
		}
		
		
		
		
		//reset run time to zero...
		InitAllPlayerValue();
		
	}
	
	//-----------------------------------//
	// Yodo1U3di Track
	//-----------------------------------//
	
	/*
	 * In some situation, there is no properties to track
	 */
	public static void onTrack(string eventName){
		// Sends an event with no properties; unlike onSaveTrack, nothing is written to
		// PlayerPrefs.
		Yodo1U3dAnalytics.onTrack(eventName);
	}
	
	/// <summary>
	/// Every onSaveTrack overload writes the value to PlayerPrefs first, then forwards the same
	/// DPS-built key and value to analytics.
	/// </summary>
	public static void onSaveTrack(string eventName, DPEvent propertyKey, string propertyValue){
		
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue);
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue);
	}
	
	public static void onSaveTrack(string eventName, DPEvent propertyKey, int propertyValue){
		
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue);
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue);
	}
	
	public static void onSaveTrack(string eventName, DPEvent propertyKey, float propertyValue){
		
		
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue);
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue);
	}
	
	public static void onSaveTrack(string eventName, DPEvent propertyKey, double propertyValue){
		
		
		// PlayerPrefs has no double setter, so storage keeps the float-rounded value while
		// analytics receives the full double.
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), (float)propertyValue);
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue);
	}
	
	public static void onSaveTrack(string eventName, DPEvent propertyKey, bool propertyValue){
		
		// bool values are stored and sent as their text, "True" or "False".
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
	}
	
	/// <summary>
	/// Enum values are stored and sent by their member name.
	/// </summary>
	public static void onSaveTrack(string eventName, DPEvent propertyKey, DPGameModel propertyValue){
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
	}
	
	public static void onSaveTrack(string eventName, DPEvent propertyKey, DPGamePlayResult propertyValue){
		PlayerAddKeyValue(DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
		Yodo1U3dAnalytics.onSaveTrack(eventName, DPlusData.DPS(propertyKey,eventName), propertyValue.ToString());
	}
	
	//-----------------------------------//
	// Yodo1U3di Submit
	//-----------------------------------//
	
	public static void onSubmitTrack(string eventName){
		
		// The comparison is string equality. For the two known events a freshly computed
		// momo-tracking property is saved into the event before it is submitted, and the play
		// event also ends the tracking mark. Any other event name is submitted as it is.
		if(eventName == DPlusData.playGame){
			DPlusData.isItPlayGameDPlusing = false;
			DPEventPlayGameVO.UpdateMomoTracking();
			onSaveTrack(DPlusData.playGame,DPEvent.momo_tracking,DPEventPlayGameVO.momoTracking);
		}else if(eventName == DPlusData.applicationEvent){
			DPEventApplicationVO.UpdateMomoTracking();
			onSaveTrack(DPlusData.applicationEvent,DPEvent.Application_momo_tracking,DPEventApplicationVO.momoTracking);
		}
		
		// Submitting last makes sure the momo-tracking property just saved is included in the
		// event.
		Yodo1U3dAnalytics.onSubmitTrack(eventName);
	}
}
