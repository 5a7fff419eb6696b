/*
 * Popup content that offers an in-game item (the save-me item or the extra slash booster) partway
 * through a level, with an optional skip. Init looks up the item and its cost, then fills the
 * title, the progress bar and the price button. A purchase press disables input, and PurchaseItem
 * picks a GameAPI request by item key. If hard coins are short, a shop tab opens and the static
 * CoinBuyPopupContent events come back here to retry the purchase. Every server outcome ends in
 * OnPurchaseSucceed, OnPurchaseFailed or OnPurchaseError, which close the popup or re-enable input
 * and then reset the shared coin-wait state through ClearPurchaseStatus.
 */
using UnityEngine;
using System.Collections;

public class GameHelperContent : PopupContent {
	/// <summary>
	/// Result of PurchaseItem. WaitingForServer means a request was sent and a callback will
	/// follow. NotEnoughCoin makes the callers open the shop. Error from a failed send has already
	/// gone through OnPurchaseError.
	/// </summary>
	private enum PurchaseStatus {
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}
	
	/// <summary>
	/// Kept out of Unity serialization, so the controller is only ever the one passed to Init.
	/// </summary>
	[System.NonSerialized]
	public GameController gameController;
	protected DataManager dataManager;
	private GameAPI gameAPI;
	
	#region Linked Objects
	[Header("Sprites")]
	public Sprite bambooSprite;
	public Sprite energySprite;
	
	[Header("Linked Objects")]
	public TMPro.TextMeshPro titleLabel;
	public TargetPercentShowcase percentShowcase;
	public PurchaseButton purchaseButton;
	public StandardButton skipButton;
	public TMPro.TextMeshPro skipLabel;
	#endregion
	
	protected InGameItem inGameItem;
	protected InGameItemCost inGameItemCost;
	protected bool useSpecialCost; //if there is a sepecial offer,you should find the special cost first.
	protected string itemKey;
	/// <summary>
	/// Set by PurchaseViaCoinPopup and cleared by ClearPurchaseStatus. It decides whether a result
	/// shows the error popup or is forwarded to the coin shop popup.
	/// </summary>
	private bool isWaitingCoinPurchase; //if is waiting for coin purchase,then we should not pop-out info popup.
	private CoinBuyPopupContent coinBuyPopup; //must purchase via coin popup
	/// <summary>
	/// Assigned only in OnCoinPurchaseCompleted, from the info popup the coin shop passes along. It
	/// is used to chain closing or reopening this popup after the server answers.
	/// </summary>
	private Popup coinBuyInfoPopup;
	/// <summary>
	/// Also gates On_TouchDown, so a tap cannot dismiss the popup while a purchase is in flight.
	/// </summary>
	private bool interactionEnabled = true;
	/// <summary>
	/// Used only for the price shown on the purchase button; PurchaseViaCoinPopup branches on the
	/// cost's own coin type instead.
	/// </summary>
	private CoinType helperContentCoinType = CoinType.Currency;
	
	#region Init and Awake
	/// <summary>
	/// Caches the singletons that Init and the purchase paths read, so Init must run after Awake.
	/// </summary>
	protected virtual void Awake() {
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;
	}
	
	/// <summary>
	/// With useSpecialOffer set, the item's special cost replaces its normal cost for the price
	/// display. iconPosIndex is passed unchanged to both purchase button setters.
	/// </summary>
	protected void Init(GameController gameCtrl, string title, string purchaseButtonText, string skipButtonText, string inGameItemKey, bool useSpecialOffer = false, CoinType argCoinType = CoinType.Currency, bool iconPosIndex = false) {
		gameController = gameCtrl;
		itemKey = inGameItemKey;
		useSpecialCost = useSpecialOffer;
		helperContentCoinType = argCoinType;
		
		inGameItem = dataManager.GetInGameItem(inGameItemKey);
		inGameItemCost = useSpecialOffer ? inGameItem.settings.specialCost : inGameItem.settings.cost;
		if(inGameItem == null)
			Debug.LogError("In Game Item has not set!");
		
		titleLabel.text = title;
		// Target mode shows shapePercent against targetPercent; every other mode shows leftPercent
		// in a hit point bar.
		if(gameCtrl.gameMode == GameMode.Target) {
			percentShowcase.InitBambooBar(gameCtrl.shapePercent, gameCtrl.targetPercent);
		}else {
			percentShowcase.InitHitPointBar(gameCtrl.leftPercent);
		}
		
		purchaseButton.SetPriceWithPriceNumAndCoinType(inGameItemCost.cost, helperContentCoinType, iconPosIndex);
		purchaseButton.SetText(purchaseButtonText, iconPosIndex);
		
		// In forced mode the skip button is hidden. Dismissal is then left to the back button and
		// to taps on non-button objects in On_TouchDown.
		if(dataManager.basicSettings.forceUserToPurchase) {
			skipButton.gameObject.SetActive(false);
		}else {
			skipButton.gameObject.SetActive(true);
			skipButton.SetText(skipButtonText);
		}
		// Stays hidden until OnEnterScreen shows it, and only in forced mode.
		skipLabel.gameObject.SetActive(false);
		
		this.popup.backgroundAlpha = 0.5f;
		LogEvent("Open");
	}
	#endregion
	
	#region Show & Dismiss
	/// <summary>
	/// Sends the cancel events, with a second event split by level mode. It then runs the subclass
	/// hook before closing.
	/// </summary>
	private void Dismissed() {
		Yodo1SDK.CustomEvent("Revive_Cancel", null);
		if(dataManager.currentLevelMode == LevelMode.Normal) {
			Yodo1SDK.CustomEvent("Revive_Cancel_Panda", null);
		} else {
			Yodo1SDK.CustomEvent("Revive_Cancel_Master", null);
		}
		OnItemPurchaseDismissed();
		
		popup.Close(true, true);
	}
	#endregion
	
	#region Enable/Disable Interactions
	protected virtual void SetInterractions(bool enabled) {
		interactionEnabled = enabled;
		SetButtonsEnabled(enabled);
	}
	
	/// <summary>
	/// Also reached through OnButtonStatusChanged, so disabling the popup's buttons also blocks
	/// touch dismissal.
	/// </summary>
	protected virtual void SetButtonsEnabled(bool enabled) {
		interactionEnabled = enabled;
		purchaseButton.isActive = enabled;
		skipButton.isActive = enabled;
	}
	#endregion
	
	#region Popup Controller
	protected void ClosePopup() {
		popup.Close(true, true);
	}
	
	/// <summary>
	/// Gives a 0.3 s pause after a success before the popup closes.
	/// </summary>
	private IEnumerator ClosePopup(float delay) {
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		ClosePopup();
	}
	#endregion
	
	#region Purchase
	//purchase Item
	private void OnPurchaseButtonPressed(PayType type) {
		// Input is disabled before the request so repeated taps cannot send it twice. Failure,
		// error and coin-shop cancel or failure re-enable it; success closes the popup instead.
		SetInterractions(false);
		
		PurchaseStatus status = PurchaseItem(type);
		
		// Only the extra slash path can return NotEnoughCoin, and input stays disabled while the
		// shop is open.
		if(status == PurchaseStatus.NotEnoughCoin)
			PurchaseViaCoinPopup();
		LogEvent("Select");
	}
	
	/// <summary>
	/// The special flag goes to the save-me request, or for the extra slash booster switches the
	/// price from costOriginal to cost.
	/// </summary>
	private void OnSpecialPurchaseButtonPressed(PayType type)
	{
		SetInterractions(false);
		
		PurchaseStatus status = PurchaseItem(type, true);
		
		if(status == PurchaseStatus.NotEnoughCoin)
			PurchaseViaCoinPopup();
		LogEvent("Select");
	}
	
	//Purchase item with these extra operations
	private PurchaseStatus PurchaseItem(PayType type, bool isSpecial = false){
		bool sentToServer = false;
		if (itemKey == InGameItemKeys.GetSaveMeKey())
		{
			if(dataManager.saveMeFirstBuyCount == 0)
			{
				sentToServer = gameAPI.BuySaveMeFirstWithCurrency(OnAndroidPurchaseComplete);
			}else
				sentToServer = gameAPI.BuySaveMeWithCurrency(isSpecial, OnAndroidPurchaseComplete, type);
		}
		else if(itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash))
		{
			QuickItem quickItem = dataManager.GetQuickItem(itemKey);
			// A missing quick item leaves -1, and that returns Error without showing the error
			// popup.
			int price = -1;
			if(quickItem != null)
			{
				price = quickItem.settings.costOriginal;
				if(isSpecial)
				{
					price = quickItem.settings.cost;
				}
			}
			if(price == -1)
			{
				return PurchaseStatus.Error;
			}
			// Example: a price of 30 with 20 hard coins returns NotEnoughCoin before any request
			// is sent.
			if(price > dataManager.hardCoin)
			{
				return PurchaseStatus.NotEnoughCoin;
			}
			if(itemKey == InGameItemKeys.GetSaveMeKey())
			{
				Debug.Log("GameHelperContent >>> Buy SaveMe ");
				sentToServer = gameAPI.BuySaveMeWithHardCoins(price, OnPurchaseSucceed, OnPurchaseFailed);
			}
			else if(itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash))
			{
				sentToServer = gameAPI.BuyExtraSlashWithHardCoins(price, OnPurchaseSucceed, OnPurchaseFailed);
			}
			
			// A request that could not be sent shows the error and re-enables input right away.
			if(!sentToServer) OnPurchaseError();
			
			return sentToServer ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
		}
		
		if(!sentToServer) OnPurchaseError();
		
		return sentToServer ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
	}
	
	//for android
	private void OnAndroidPurchaseComplete(bool success, PurchaseCallBackVO reslut)
	{
		if(success)
			OnPurchaseSucceed();
		else
			OnPurchaseFailed();
	}
	#endregion
	
	#region Purchase via Coin
	private void PurchaseViaCoinPopup() {
		// Hard-coin items open the hard coin tab and mark the coin popup as holding a waiting
		// item, keeping a reference for the later result. Other coin types open the Prop tab with
		// no reference, so a later success takes the delayed-close path.
		if(inGameItemCost.coinType == CoinType.Hard) {
			//coin popup in game is inside this popup
			Popup popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);
			coinBuyPopup = (CoinBuyPopupContent)popup.content;
			coinBuyPopup.ItemWaitingForCoinPurchase();
			popup.Show(true, true);
			isWaitingCoinPurchase = true;				
		}
		else {
			//soft popup in game is outside this popup
			Popup popup = PopupManager.ShowCNShopTab(CNShopTab.Prop);
			popup.Show(true, true);
			isWaitingCoinPurchase = true;
		}

	}
	#endregion
	
	#region On Purchase Complete
	/// <summary>
	/// Adapts the GameAPI result callback signature to the parameterless handler.
	/// </summary>
	private void OnPurchaseSucceed(GameAPI.HTResult res) {
		OnPurchaseSucceed();
	}
	
	private void OnPurchaseSucceed() {
		Debug.Log("Unity>>>purchaseSucceed GameHelperContent");
		// Incremented on any success, which moves later save-me purchases off the first-buy
		// request.
		dataManager.saveMeFirstBuyCount ++;
		OnItemSuccesfulyPurchased();
		
		if(!isWaitingCoinPurchase) {
			StartCoroutine(ClosePopup(0.3f));
		}else {
			// While a coin purchase is pending, ClosePopup is set as the info popup's close
			// callback, so this popup closes once the shop's success info is dismissed.
			if(coinBuyPopup != null) {
				coinBuyInfoPopup.SetCloseCallBack(gameObject, "ClosePopup");
				//this will poup Info
				coinBuyPopup.ItemPurchaseSuccessfuly();
			}else {
				StartCoroutine(ClosePopup(0.3f));
			}
		}
		
		// Resets the coin-wait state so that a later attempt starts fresh.
		ClearPurchaseStatus();
		LogEvent("PurchaseComplete");
	}
	#endregion
	
	#region On Purchase Fail
	private void OnPurchaseFailed(GameAPI.HTResult res) {
		OnPurchaseFailed();
	}
	
	private void OnPurchaseFailed() {
		SetInterractions(true);
		
		if(!isWaitingCoinPurchase) {
			ShowErrorPopup();
		}else {
			if(coinBuyPopup != null) {
				// Makes the shop's info popup lead back to this popup, so the player can try again
				// after the failure message.
				if(coinBuyInfoPopup != null) {
					coinBuyInfoPopup.SetNextPopup(this.popup, true);
				}
				coinBuyPopup.ItemPurchaseFailed();
			}
		}
		
		ClearPurchaseStatus();
		LogEvent("PurchaseFail");
	}

	private void OnPurchaseError() {
		SetInterractions(true);
		
		if(!isWaitingCoinPurchase) {
			ShowErrorPopup();
		}else {
			// Unity's object truth test also treats destroyed popups as absent.
			if(coinBuyPopup) {
				coinBuyPopup.ItemPurchaseFailed();
			}
			if(coinBuyInfoPopup) {
				coinBuyInfoPopup.SetNextPopup(this.popup, true);
			}
		}
		
		ClearPurchaseStatus();
		LogEvent("PurchaseError");
	}
	#endregion
	
	#region Purchase State Control
	private void ClearPurchaseStatus() {
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}
	#endregion
	
	#region Buy via Coins
	private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
		// Retries the item purchase once coins arrive, paying by carriers. The info popup is kept
		// only if a request actually went out.
		PurchaseStatus status = PurchaseItem(PayType.carriers);
		if(status == PurchaseStatus.Purchased || status == PurchaseStatus.WaitingForServer) {
			this.coinBuyInfoPopup = infoPopup;
		}
	}
	
	private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
		SetInterractions(true);
	}
	
	private void OnCoinPurchaseCanceled(Popup coinPopup) {
		SetInterractions(true);
	}
	#endregion
	
	#region Analytics
	/// <summary>
	/// For item key K and event "Open", this logs "Purchase:K:Open".
	/// </summary>
	private void LogEvent(string eventName) {
		AnalyticsManager.LogEvent("Purchase:" + itemKey + ":" + eventName);
	}
	#endregion
	
	#region Popup Base Events
	public override void OnButtonStatusChanged (bool enabled)
	{
		SetButtonsEnabled(enabled);
	}
	
	public override void OnCloseButtonPressed() {
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}
		
	/// <summary>
	/// Dismisses like Skip, but does not increment the cancel counter.
	/// </summary>
	public override void OnPhysicalBackButtonPressed() {
		Dismissed();
	}
	
	protected virtual void OnItemSuccesfulyPurchased() { }
	
	protected virtual void OnItemPurchaseDismissed() { }
	#endregion
	
	#region Error Popup
	private void ShowErrorPopup() {
		Popup popup = PopupManager.CreateError();
		popup.Show(true, true);
	}
	#endregion
	
	#region Popup Life Cycle
	public override void OnEnterScreen() {
		base.OnEnterScreen();
		// Forced mode shows the localized skip hint in place of the hidden skip button;
		// OnWillExitScreen hides it again.
		if(dataManager.basicSettings.forceUserToPurchase){
			skipLabel.gameObject.SetActive(true);
			skipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SKIP");
		}
	}
	
	public override void OnWillExitScreen() {
		base.OnWillExitScreen();
		skipLabel.gameObject.SetActive(false);
	}
	#endregion
	
	#region Button Events
	private void On_TouchDown(Gesture gesture)
	{
		Debug.Log("On_TouchDown  interactionEnabled: "+interactionEnabled+" orceUserToPurchase : " + dataManager.basicSettings.forceUserToPurchase);
		// Tap dismissal works only in forced mode and only while interaction is enabled.
		if(!interactionEnabled || !dataManager.basicSettings.forceUserToPurchase)
			return;	
		
		GameObject obj = gesture.GetCurrentPickedObject();
		Debug.Log("On_TouchDown1");
		// Tapping empty space, or an object the override allows, dismisses the popup.
		if(obj == null||CanUserDismissByTouch(obj))
		{
			Debug.Log("On_TouchDown2");
			Dismissed();
		}
	}
	
	/// <summary>
	/// Routes by button name. Purchase and Quick Purchase pay by channel, Msg Purchase by carriers,
	/// and SpecialPrice uses the special price. Unknown names are ignored.
	/// </summary>
	protected virtual void On_ButtonUp(Button button) {
		
		string name = button.buttonName;
		if(name == "Purchase") {
			Yodo1SDK.CustomEvent("Revive_Cost_Coin", null);
			OnPurchaseButtonPressed(PayType.channel);
		}else if(name == "Msg Purchase") {
			OnPurchaseButtonPressed(PayType.carriers);
		}else if(name == "Quick Purchase"){
			OnPurchaseButtonPressed(PayType.channel);
		}else if(name == "SpecialPrice") {
			OnSpecialPurchaseButtonPressed(PayType.channel);
		}else if(name == "Skip") {
			Yodo1SDK.CustomEvent("Revive_Cancel", null);
			DPEventGameSaveMeCancelSetting();
			Dismissed();
		}
	}
	
	/// <summary>
	/// By default, any touched object without a Button component counts as outside the popup's
	/// controls.
	/// </summary>
	protected virtual bool CanUserDismissByTouch(GameObject gameObject){
				return gameObject.GetComponent<Button>() == null;
	}
	
	/// <summary>
	/// The events are static, so handlers are removed on both disable and destroy; removing a
	/// delegate that is not subscribed does nothing.
	/// </summary>
	private void OnEnable() {
		CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
		EasyTouch.On_TouchDown += On_TouchDown;
	}
	
	private void OnDisable() {
		UnsubscribeEvent();
	}
	
	private void OnDestroy() {
		UnsubscribeEvent();
	}
	
	private void UnsubscribeEvent() {
		CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
		EasyTouch.On_TouchDown -= On_TouchDown;
	}
	#endregion
	
	#region DP Stuffs
	

	private void DPEventGameSaveMeCoinSetting()
	{
		DPlusData.Instance.playGameVO.saveme_coin ++;
		DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.saveme_coin, DPlusData.Instance.playGameVO.saveme_coin);
	}
	
	/// <summary>
	/// Increments the shared cancel counter and records the new total.
	/// </summary>
	private void DPEventGameSaveMeCancelSetting()
	{
		DPlusData.Instance.playGameVO.saveme_cancel ++;
		DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.saveme_cancel, DPlusData.Instance.playGameVO.saveme_cancel);
	}
	
	private void DPEventGameFinishCountSetting()
	{
		DPlusData.Instance.playGameVO.finish_count ++;
		DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.finish_count, DPlusData.Instance.playGameVO.finish_count);
	}
	
	#endregion
}
