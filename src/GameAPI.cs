/*
 * Serves as the scene object through which purchases and coin spending are made. Currency
 * purchases are forwarded to PurchaseManager with a completion callback. Hard and soft coin
 * purchases are settled at once by ChangeCoin against the balances on DataManager's user data, and
 * any item is granted through DataManager. The outcome is reported through HardTransactionCB
 * callbacks that carry 404 on failure. Two fields, curGiftpackSettings and boosterBuyData, link a
 * purchase call to the callback that completes it, and each is replaced by the next call of its
 * kind.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;



public class GameAPI : MonoBehaviour {
	/// <summary>
	/// Set by Awake and by the Instance getter; a later Awake replaces it with the newest GameAPI
	/// component.
	/// </summary>
	private static GameAPI _instance;
	// 初始化  标识
	private bool didInitOnce = false;
	// UserData 数据类 : DataManager中的成员变量，主要负责游戏数据
	private UserData _userData;
	private DataManager _dataManager;
	private float delayStep = 0;
	
	/// <summary>
	/// Outcome passed to HardTransactionCB callbacks, where 404 marks a failure. Because this is a
	/// struct, new HTResult() zero-fills and skips the optional-parameter constructor. Success
	/// therefore arrives as 0 from calls written that way and as -1 from HTResult(-1) and
	/// RaiseHardRequestCallback, so test for 404, not for -1.
	/// </summary>
	public struct HTResult
	{
		public int errorMessageType;
		
		public HTResult(int errorType = -1)
		{
			this.errorMessageType = errorType;
		}
	}
	
	public delegate void HardCoinTransactionCB(HTResult result, BoosterType type);
	public delegate void HardTransactionCB(HTResult result);
	

	#region Accesor  get data
	/// <summary>
	/// When none exists, creates a GameObject named GameAPI carrying this component. AddComponent
	/// runs Awake, which also stores the instance, so either route leaves _instance set.
	/// </summary>
	public static GameAPI Instance
	{
		get 
		{
			if(_instance == null)
			{
				GameObject gObject = new GameObject("GameAPI");
				_instance = gObject.AddComponent<GameAPI>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reads through DataManager on every access rather than from _userData, so coin checks see
	/// whatever DataManager holds even if Init was never called.
	/// </summary>
	public UserData userData
	{
		get
		{
			return dataManager.userData;
		}
	}

	private DataManager dataManager{
		get{
			if(_dataManager == null)
			{
				_dataManager = DataManager.Instance;
			}
			return _dataManager;
		}
	}

	// 长时间无响应的处理
	private float nextUpdateMinTime = -1.0f;

	public bool IsOnPurchasing{
		get{
			return PurchaseManager.IsOnPurchasing;
		}
	}

	#endregion
	
	private GiftPackSettings curGiftpackSettings;

	private Hashtable boosterBuyData;


	#region **************************************************  public "init"  function 

	/// <summary>
	/// Raises the Awake event 
	/// </summary>
	void Awake()
	{
		_instance = this;
	}
	/// <summary>
	/// Init the specified userData. 设置_userData类，
	/// </summary>
	/// <param name="userData">User data.</param>
	public void Init(UserData userData)
	{
		// A null argument is ignored and leaves earlier data and the init flag as they were.
		// Non-null data is what lets LateUpdate run its deadline check.
		if (userData == null) {
			return;	
		}
		if (!didInitOnce) 
		{
			didInitOnce = true;
		}
		if(_userData != userData)
		{
			_userData = userData;
		}
	}


	#endregion

	#region ========================= "non-public"  function
	/// <summary>
	/// Only ever pushes the deadline later. With the deadline at 12 and unscaledTime 10.5, a delay
	/// of 1 gives max(12, 11.5) = 12, while a delay of 3 moves it to 13.5. Unscaled time keeps the
	/// wait independent of Time.timeScale.
	/// </summary>
	private void DelayNextUpdate(float delayTime){
		this.nextUpdateMinTime = Mathf.Max(this.nextUpdateMinTime, Time.unscaledTime + delayTime);
	}
	
	private void ResetUpdateMinTime(){
		this.nextUpdateMinTime = -1.0f;
	}

	/// <summary>
	/// Clears the deadline on the first frame at or after it. Does nothing while Init has not
	/// supplied data or while the deadline is -1.
	/// </summary>
	private void LateUpdate(){
		if(_userData == null || this.nextUpdateMinTime < 0){
			return;
		}
		if(Time.unscaledTime < this.nextUpdateMinTime){
			return;
		}
		ResetUpdateMinTime();
	}
	
	void OnDestroy(){
	}
	
	void OnApplicationPause(bool status){
	}
	#endregion

	#region ================== Callback function
	public bool CanMakeIAP{
		get{
			return PurchaseManager.CanMakeIAP;
		}
	}

	public void OnLoadingScene(){}


	public bool GetGameProgress()
	{
		return false;
	}
	#endregion

	#region Hard coin use
    /// <summary>
	/// Buys the hard coin with currency.,购买金币
	/// </summary>
	/// <returns><c>true</c>, if hard coin with currency was bought, <c>false</c> otherwise.</returns>
	/// <param name="coinPackName">Coin pack name.</param>
	/// <param name="callback">Callback, bool 参数代表 购买 结果</param>
    public bool BuyHardCoinWithCurrency(string coinPackName, System.Action<bool, PurchaseCallBackVO> callback, PayType type){
        // Returns true as soon as a matching action is handed to PurchaseManager; whether the
        // purchase went through is reported later, only through callback.
        PurchaseAction action = PurchaseManager.GetAction(coinPackName);

        if (action != null) {
			action.payType = type;
            action.completeCB = callback;
            PurchaseManager.Purchase(action);
            return true;
        }
        return false;
    }

    public bool BuySaveMeWithCurrency(bool isDiscount, System.Action<bool, PurchaseCallBackVO> callback, PayType type)
    {
        PurchaseAction action = PurchaseManager.GetAction("SaveMe", isDiscount);
        if (action != null) {
            action.completeCB = callback;
			action.payType = type;
            PurchaseManager.Purchase(action);
            return true;
        }
        return false;
    }

    public bool BuyEnergySPWithCurrency(System.Action<bool, PurchaseCallBackVO> callback, PayType type)
    {
        PurchaseAction action = PurchaseManager.GetAction("RefillEnergyFirst");
        if (action != null) {
            action.completeCB = callback;
			action.payType = type;
            PurchaseManager.Purchase(action);
            return true;
        }
        return false;
    }

	public bool BuyEnergyInfiniteWithCurrency(System.Action<bool, PurchaseCallBackVO> callback, PayType type)
	{
		PurchaseAction action = PurchaseManager.GetAction("EnergyInfiniteBuff");
		if (action != null) {
			action.completeCB = callback;
			action.payType = type;
			PurchaseManager.Purchase(action);
			return true;
		}
		return false;
	}

    public bool BuyExtraSlashWithCurrency(bool isDiscount, System.Action<bool, PurchaseCallBackVO> callback, PayType type)
    {
        PurchaseAction action = PurchaseManager.GetAction("SaveMe", isDiscount);
        if (action != null) {
            action.completeCB = callback;
			action.payType = type;
            PurchaseManager.Purchase(action);
            return true;
        }
        return false;
    }

    public bool BuySaveMeFirstWithCurrency(System.Action<bool, PurchaseCallBackVO> callback)
    {
        // Unlike the other currency buys, payType is not set here, so the action's payType is left
        // as GetAction returned it.
        PurchaseAction action = PurchaseManager.GetAction("SaveMeFirst");
        if (action != null) {
            action.completeCB = callback;
            PurchaseManager.Purchase(action);
            return true;
        }
        return false;
    }

	#endregion
	/// <summary>
	/// Buys the gift pack.
	/// </summary>
	/// <returns><c>true</c>, if gift pack was bought, <c>false</c> otherwise.</returns>
	/// <param name="packageName">Package name.</param>
	/// <param name="type">Pay type.</param>
	/// <param name="hardTCB">Hard coin callback.</param>
    public bool BuyGiftPack(string packageName, PayType type, HardTransactionCB hardTCB = null)
	{
		// Looks the pack up by name and routes the currency path to OnIAPGiftPackPuchaseComplete,
		// which grants the pack once PurchaseManager reports success.
		GiftPackSettings settings = dataManager.GetGiftPackSettingsByName(packageName);
		if (settings != null) {
			return BuyGiftPack(settings, type,new System.Action<bool,PurchaseCallBackVO>(OnIAPGiftPackPuchaseComplete), hardTCB);
		}
		Debug.LogError("API===== Can't purchase Package: " + packageName);
		return false;
	}
	
	public bool BuyGiftPack(GiftPackSettings settings, PayType type, System.Action<bool, PurchaseCallBackVO> callback = null, HardTransactionCB hardTCB = null)
	{
		if (settings == null) {
			Debug.LogError("API===== Can't Find package Settings: ");
			return false;	
		}
		
		// Stored before either path so both completion handlers know which pack to grant. A second
		// BuyGiftPack must not start before the first currency purchase completes, or that
		// completion grants the newer pack.
		curGiftpackSettings = settings;
		

        if (settings.coinType == CoinType.Currency)
        {
            PurchaseAction action = PurchaseManager.GetAction(settings.name);
            if (action == null) {
                Debug.LogError("Buy GiftPack Error >>> " + settings.id);
                return false;
            }
			action.payType = type;
            action.completeCB = callback;
            // Returns PurchaseManager.Purchase's own result, unlike the coin path below, which
            // returns true whatever the outcome.
            return PurchaseManager.Purchase(action);
        }
        else
        {
            // Non-currency packs are paid at once: cost is negated so ChangeCoin deducts it, and
            // on success the pack is granted before hardTCB is called. Example: cost 30 against 20
            // hard coins fails, nothing is granted, and hardTCB receives 404.
            bool result = this.ChangeCoin(-settings.cost, settings.coinType);
            OnHardCoinGiftPackPuchaseComplete(result);
            if (result == true)
            {
                if (hardTCB != null)
                {
                    hardTCB(new HTResult());
                }
            }
            else
            {
                if (hardTCB != null)
                {
                    hardTCB(new HTResult(404));
                }
            }

            return true;
        }
	}
	
	private void OnIAPGiftPackPuchaseComplete(bool success, PurchaseCallBackVO reslut)
	{
		if (success == true && curGiftpackSettings != null) {
			dataManager.OnGetGiftPack(curGiftpackSettings.name);	
		}
	}
	
	private void OnHardCoinGiftPackPuchaseComplete(bool success) {
		if (success == true && curGiftpackSettings != null) {
			dataManager.OnGetGiftPack(curGiftpackSettings.name);	
		}
	}
	
	public void BuyShopProp(ShopPropSettings settings, System.Action<bool> callback = null) {
		
	}
	#region Rec: bouys/booster 推荐提升
	/// <summary>
	/// Buys the booster with currency.
	/// </summary>
	/// <returns><c>true</c>, if booster with currency was bought, <c>false</c> otherwise.</returns>
	/// <param name="itemName">Item name.</param>
	/// <param name="count">Count.</param>
	public bool BuyBoosterWithCurrency(string itemName, int count, PayType type, bool isDiscount = false, System.Action<bool, PurchaseCallBackVO> callback = null){
		// A missing action returns false before boosterBuyData is touched, so data from an earlier
		// purchase stays in place.
		PurchaseAction action = PurchaseManager.GetAction(itemName, isDiscount);
		if (action == null) {
			return false;	
		}
		action.payType = type;
		// callback runs first and OnBuyBoosterComplete then grants the items; combining a null
		// callback adds nothing to the chain.
		action.completeCB += callback;
        action.completeCB += OnBuyBoosterComplete;
		// Replaced on each call and read by OnBuyBoosterComplete, so only the latest booster
		// purchase's item, count, bonus and pay type are applied. The bonus line relies on
		// GetQuickItem returning an item for itemName.
		boosterBuyData = new Hashtable();
		boosterBuyData["key"] = itemName;
		boosterBuyData["count"] = count;
		boosterBuyData ["countBouns"] = dataManager.GetQuickItem(itemName).settings.bouns;
		boosterBuyData["payType"] = type;
		return PurchaseManager.Purchase(action);
	}
	
	private void OnBuyBoosterComplete(bool success, PurchaseCallBackVO reslut) {
		if (success && boosterBuyData != null) {
			string itemKey = (string)boosterBuyData["key"];
			int count = (int)boosterBuyData["count"];
			int bouns = (int)boosterBuyData["countBouns"];
			// The value is stored as a boxed PayType and is unboxed straight back to it.
			PayType payType = (PayType)boosterBuyData["payType"];
			print ("aaaaaaaaaaaaaaa   " + payType + " aaaaaaaaaaaaaaaaa  " + bouns);
			// Only channel payments add the bonus: count 3 with bonus 2 grants 5 for
			// PayType.channel and 3 otherwise.
			if (payType == PayType.channel)
			{
				dataManager.AddInGameItemCountByName(itemKey, count + bouns);
			}
			else
			{
				dataManager.AddInGameItemCountByName(itemKey, count);
			}
		}
	}
	/// <summary>
	/// Users the now has energy.
	/// </summary>
	public void UserNowHasEnergy() {
		
	}
	
#endregion

	public void UserHasNoEnergy() {
		
	}


	#region PushId注册
	public void RegisterPushId(string pushId)
	{
	}
	#endregion
	
	#region   booster 购买道具
	/// <summary>
	/// Buys the booster with hard coins.
	/// </summary>
	/// <returns><c>true</c>, if booster with hard coins was bought, <c>false</c> otherwise.</returns>
	/// <param name="boosterName">Booster name.</param>
	/// <param name="numBoosters">Number boosters.</param>
	/// <param name="hCost">H cost.</param>
	/// <param name="successCB">Success C.</param>
	/// <param name="failCB">Fail C.</param>
	public bool BuyBoosterWithHardCoins(string boosterName, int numBoosters, int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		// Returns true whatever happened. The outcome goes to successCB with -1 or to failCB with
		// 404, either of which may be null, and analytics is sent only on success.
		if (BuyBooster(boosterName, numBoosters, hCost, CoinType.Hard)) {
			RaiseHardRequestCallback(successCB);
			Yodo1SDK.EventPurchaseAnalytics(boosterName, numBoosters, hCost);
		} else {
			RaiseHardRequestCallback(failCB, 404);
		}
		return true;
	}

	public bool BuyBoosterWithHardCoins(BoosterType boosterType, int numBoosters, int hCost, HardCoinTransactionCB successCB, HardCoinTransactionCB failCB){
		// Both callbacks are invoked without null checks, so callers must supply both; a null one
		// would throw NullReferenceException when its case occurs.
		if (BuyBooster(boosterType, numBoosters, hCost, CoinType.Hard)) {
			successCB(new HTResult(-1), boosterType);
            Yodo1SDK.EventPurchaseAnalytics(boosterType.ToString(), numBoosters, hCost);
		} else {
			failCB(new HTResult(404), boosterType);
		}
		return true;
	}
	#endregion
	
	#region   Energy  体力相关

	public bool BuyEnergyWithHardCoin(int count, int cost, HardTransactionCB successCB, HardTransactionCB failCB){
		// Analytics fires only on success. The return is true in both cases, so callers learn the
		// outcome only from the callbacks.
		if(BuyEnergy(count, cost, CoinType.Hard)){
			if(successCB != null){
				successCB(new HTResult());
			}
            Yodo1SDK.EventPurchaseAnalytics("BuyEnergyWithHardCoin", count, cost);
		}else{
			if(failCB != null){
				failCB(new HTResult(404));
			}
		}
		return true;
	}
	
	public bool BuyEnergyRefillWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		if(BuyFullEnergy(hCost, CoinType.Hard)){
			if(successCB != null){
				successCB(new HTResult());
			}
            Yodo1SDK.EventPurchaseAnalytics("BuyEnergyRefillWithHardCoins", 1, hCost);
		}else{
			if(failCB != null){
				failCB(new HTResult(404));
			}
		}
		return true;
	}



	public bool BuyEnergyInfiniteWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		// Success here means only that hCost was deducted, since BuyInfiniteEnergy makes no item
		// change.
		if(BuyInfiniteEnergy(hCost, 1, CoinType.Hard)){
			if(successCB != null){
				successCB(new HTResult());
			}
		}else{
			if(failCB != null){
				failCB(new HTResult(404));
			}
		}
		return true;
	}
	
	public bool BuyEnergySlotWithHardCoins(int numSlots, int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		return true;
	}
	
	#endregion

	#region Road Block  路障
	public bool BuyRoadBlockPassWithHardCoins(string roadBlockId,  int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		// The spend outcome reaches only the callbacks; analytics is sent and true returned in
		// either case.
		SpendCoin(hCost, CoinType.Hard, successCB, failCB);
        Yodo1SDK.EventPurchaseAnalytics("BuyRoadBlockPassWithHardCoins", 1, hCost);
		return true;
	}
	#endregion

	#region Save Me  继续消除
	public bool BuySaveMeWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		// The spend result is only logged; the caller gets true either way and learns the outcome
		// from the callbacks.
		bool result = SpendCoin(hCost, CoinType.Hard, successCB, failCB);
		Debug.Log("GameAPI: BuySaveMeWithHardCoins: " + hCost + "res: " + result);
		Yodo1SDK.EventPurchaseAnalytics("BuySaveMeWithHardCoins", 1, hCost);
		return true;
	}
	
	public bool BuyExtraSlashWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB){
		SpendCoin(hCost, CoinType.Hard, successCB, failCB);
        Yodo1SDK.EventPurchaseAnalytics("BuyExtraSlashWithHardCoins", 1, hCost);
		return true;
	}
	#endregion


	#region  例外情况
	public bool BuySoftCoinsWithHardCoins(int hCost, int sGain, string exchangePackageName, HardTransactionCB successCB, HardTransactionCB failCB){
		// Soft coins are credited only when the hard balance covers hCost, the same test
		// ChangeCoin applies, and SpendCoin then deducts and calls back. Example: 50 hard coins
		// and hCost 50 credits sGain and leaves 0 hard; hCost 60 credits nothing and failCB gets
		// 404.
		if (userData != null && userData.hardCoin - hCost >= 0) {
			ChangeCoin(sGain, CoinType.Soft);
		}
		SpendCoin(hCost, CoinType.Hard, successCB, failCB);
        Yodo1SDK.EventPurchaseAnalytics("BuySoftCoinsWithHardCoins", sGain, hCost);
		return true;
	}
	public bool BuySoftCoinsWithHardCoins(int hCost, int sGain){
		if(userData == null){ return false;}
		// Hard coins are deducted first and soft coins are credited only after that succeeds. The
		// return value is the soft credit's result.
		if (ChangeCoin(-hCost, CoinType.Hard)) {
            Yodo1SDK.EventPurchaseAnalytics("BuySoftCoinsWithHardCoins", sGain, hCost);
            return ChangeCoin(sGain, CoinType.Soft);
		}
		return false;
	}
	
	public bool BuyEnergyPackWithHardCoins(string itemName, int count, int cost, HardTransactionCB successCB, HardTransactionCB failCB){
		// Callbacks run inside SpendCoin before the pack counter rises, so a success callback
		// still sees the old count. Names other than the three listed spend the coins without
		// changing any counter.
		if (SpendCoin(cost, CoinType.Hard, successCB, failCB)) {
			switch (itemName) {
				case "EnergyPackSmall": dataManager.energyPackSmallCount += count; break;
				case "EnergyPackMid": dataManager.energyPackMidCount += count; break;
				case "EnergyPackLarge": dataManager.energyPackLargeCount += count; break;
			}
            Yodo1SDK.EventPurchaseAnalytics(itemName, count, cost);
            return true;
		}
		return false;
	}
	
	#endregion
	
	
	#region Other events 
	public void ChangeLanguageCode(string languageCode) {
	
	}
	
	public void ProcessGift(string giftPrefix, long giftParameter, long hGain, long sGain, Dictionary<string, int> vGoods, Dictionary<string,string> otherActions)
	{
		
	}
	
	/// <summary>
	/// Boughts the booster with soft coins.
	/// </summary>
	/// <param name="bName">B name.</param>
	/// <param name="count">Count.</param>
	/// <param name="sCost">S cost. 软金币的消耗</param>
	public void BoughtBoosterWithSoftCoins(string bName, int count, int sCost) {
		
	}
	
	public void BoughtBossHelpWithSoftCoins(string helpLevel, int sCost) {
		
	}

	#endregion

	#region Level Actions
	public void LevelComplete(string levelSetName, LevelMode levelMode, long levelNumber, long stars, long score, long SGain, long numFailsBeforeWin) {
	   
	}

	public void DidStartLevel(string levelSetName, LevelMode levelMode, long levelNumber) {
	   
	}
	#endregion
	#region Unlock Activities

	public void BonusesUnlocked(string bonusName) {
		
	}
	public void BoosterUnlocked(string bName, long boostersToAward) {
			 
	}

	public void RoadBlockUnlocked(string roadBlockID, string unlockReason) {
	}
	#endregion

	#region ******************************************************Using Activites *********************************
	public void BoosterUsed(string bName, long numBoosters) {
		
	}
	
	public void SaveMeUsed() {
		
	}
	
	public void ExtraSlashUsed() {
		
	}

	public void EnergyRefillUsed() {
		
	}
	#endregion

	#region Method drafts
	/// <summary>
	/// count is signed: positive adds, negative spends, and a change that would leave the balance
	/// below zero is refused with nothing altered. Example: softCoin 30 with count -40 gives -10,
	/// so it returns false; count -20 leaves 10, fires SoftCoinCountChanged and returns true.
	/// Currency has no balance here and is refused with an error log.
	/// </summary>
	public bool ChangeCoin(int count, CoinType coinType = CoinType.Hard){
		if(userData == null){ return false;}
		switch(coinType){
			case CoinType.Currency:
				Debug.LogError("Using MakeIAP to purchase with Currency!!");
				return false;
			case CoinType.Soft:
				if(userData.softCoin + count < 0){
					return false;
				}
				userData.softCoin += count;
				EventManager.SoftCoinCountChanged();
				return true;
			case CoinType.Hard:
				if(userData.hardCoin + count < 0){
					return false;
				}
				userData.hardCoin += count;
				EventManager.HardCoinCountChanged();
				return true;
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Negates cost for ChangeCoin, so cost is given as a positive amount. The success result is
	/// built with new HTResult(), which carries 0.
	/// </summary>
	public bool SpendCoin(int cost, CoinType coinType, HardTransactionCB successCB, HardTransactionCB failCB){
		if(ChangeCoin(-cost, coinType)){
			if(successCB != null){
				successCB(new HTResult());
			}
			return true;
		}else{
			if(failCB != null){
				failCB(new HTResult(404));
			}
		}
		return false;
	}
	
	public bool BuyBooster(BoosterType bName, int count, int cost, CoinType coinType = CoinType.Hard){
		return BuyBooster(bName.ToString(), count, cost, coinType);
	}


	public bool BuyBooster(string bName, int count, int cost, CoinType coinType = CoinType.Hard){
		// The item is looked up and granted only when the deduction succeeds; a failed deduction
		// returns false without touching any item.
		if(ChangeCoin(-cost, coinType)){
			InGameItem item = dataManager.GetInGameItem(bName);
			if(item != null){
				AddCurrentBuyBoosterNum(item, count);
				return true;
			}else{
				Debug.LogError(">>> Can't Find Booster: " + bName);
			}
		}
		return false;
	}

	public void AddCurrentBuyBoosterNum(InGameItem item, int count){
		if(item != null){
			// Negative counts are ignored, so this can only raise a count: item.count 4 and count
			// 3 sets 7 through DataManager.
			if(count < 0){
				return;
			}
			int oldNum = item.count;
			int newNum = oldNum + count;
			dataManager.ChangeInGameItemCount(item, newNum, true);
		}
	}
	
	public bool BuyEnergy(int count, int cost, CoinType coinType = CoinType.Hard){
		// Deducts first, then hands count to the energy item and raises InGameItemChanged so
		// listeners see the updated item.
		if (ChangeCoin(-cost, coinType)) {
            dataManager.ChangeEnergyItemCount(count, true);
            EventManager.InGameItemChanged(dataManager.energyItem);
			return true;
		} else {
			return false;
		}
	}

	public bool BuyInfiniteEnergy(int cost, int count=1, CoinType coinType = CoinType.Hard){
		if (ChangeCoin(-cost, coinType)) {
			return true;
		} else {
			return false;
		}
	}
	
	public bool BuyFullEnergy(int cost, CoinType coinType = CoinType.Hard){
		if(userData == null){ return false;}
		// The amount requested is the energy item's maxAmount. For Currency, BuyEnergy runs with
		// cost 0 and the default Hard type, since ChangeCoin refuses Currency; a zero change
		// passes whenever the hard balance is not negative.
		int count = userData.energyItem.settings.maxAmount;
		
		if(coinType == CoinType.Currency){
			return BuyEnergy(count, 0);
		}else{
			return BuyEnergy(count, cost, coinType);	
		}
	}
	
	public static PublishChannelCode ChannelCode{
		get{
			return Yodo1SDK.publishChannelCode;	
		}
	}
	
	public string ChannelName{
		get{
			return ChannelCode.ToString();	
		}
	}
	
	public static bool IsAndroidMainChannel{
		get{
			PublishChannelCode code = ChannelCode;
			switch(code){
				case PublishChannelCode.CMCC:
				case PublishChannelCode.CT:
				case PublishChannelCode.CU:
					return true;
				default:
					return false;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// The default -1 is the success value and failures pass 404; a null callback is skipped.
	/// </summary>
	private void RaiseHardRequestCallback(HardTransactionCB callback, int errorType = -1){
		if(callback != null){
			callback(new HTResult(errorType));
		}
	}
	
	public void LevelFailed(string levelSetName, LevelMode levelMode, long levelNumber, long numFails){
		
	}

}
