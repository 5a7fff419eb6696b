/*
 * Sells one prop for hard coins. Init stores the item, fills the labels and icon, and sends a view
 * event. Add and Minus keep buyNumber between 1 and maxBuyNumber, and Purchase calls PurchaseProp,
 * which checks dataManager.hardCoin and starts a server request whose callbacks either turn the
 * popup into a Continue view or show an error. When coins are short, the HardCoin shop tab opens
 * and this popup waits; the static CoinBuyPopupContent events then retry the purchase, while
 * isWaitingCoinPurchase, coinBuyPopup and coinBuyInfoPopup carry that state until
 * ClearPurchaseStatus resets them.
 */
using UnityEngine;
using System;
using TMPro;

/// <summary>
/// Prop purchase popup content.
/// </summary>
public class CNShopPropPopupContent : PopupContent
{
	/// <summary>
	/// Outcome of PurchaseProp; only NotEnoughCoin makes the Purchase button open the coin shop,
	/// and OnCoinPurchaseCompleted treats only Error as a failed retry.
	/// </summary>
	private enum PurchaseStatus
	{
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}
	
	#region LinkedObjects
	[Header("LinkedObjects")]
	public SpriteRenderer icon;
	public SpriteRenderer greenPropNumBg;
	public TextMeshPro greenPropNum;
	public TextMeshPro whiteBgPropNum;
	public TextMeshPro titleLabel;
	public TextMeshPro propItemCountLabel;
	public TextMeshPro propItemSum;
	public SpriteRenderer purchaseIcon;
	public CNCoinandRmbLabel purchaseLabelComponent;
	public GameObject addAndMinusComponent;
	public StandardButton buttonPurchase;
	public StandardButton addBtn;
	public StandardButton minusBtn;
	public SpriteRenderer addBg;
	public SpriteRenderer minusBg;
	#endregion
	
	#region Sprite
	[Header("Sprite")]
	#endregion
	
	private int contentIndex;
	/// <summary>
	/// Set by Init; every display and purchase method reads it, so Init must run before any of
	/// them.
	/// </summary>
	private SubContentPropItemVO itemData;
	/// <summary>
	/// Quantity chosen with Add and Minus, kept in the range 1 to maxBuyNumber.
	/// </summary>
	private int buyNumber = 1;
	/// <summary>
	/// Upper bound for buyNumber; SetItemData replaces it only when propMaxCount is positive, so a
	/// zero or negative count keeps the default of 2.
	/// </summary>
	private int maxBuyNumber = 2;
	
	/// <summary>
	/// Unit price in hard coins after the discount, computed in SetItemData.
	/// </summary>
	private int itemPrice;
	
	/// <summary>
	/// Invoked from OnExitScreen on a normal exit, not when the popup closes to hand over to the
	/// coin shop.
	/// </summary>
	public Action onShopPropClose;
	
	public CNShopSpriteLib spriteLib;
	
	private GameAPI gameAPI;
	private DataManager dataManager;
	
	/// <summary>
	/// True from the moment the coin shop is opened until ClearPurchaseStatus; it routes purchase
	/// callbacks to the coin-shop flow instead of this popup's own result and error views.
	/// </summary>
	private bool isWaitingCoinPurchase = false;
	
	// If the purchase requires going to the HardCoin tab.
	private CNHardCoinBuyContent coinBuyPopup = null;
	
	// The purchase info popup.
	private Popup coinBuyInfoPopup = null;
	
	/// <summary>
	/// False only between PurchaseViaCoinPopup and the next OnExitScreen, which then skips
	/// onShopPropClose once and sets it back to true.
	/// </summary>
	private bool popupDestoryIndex = true;

	protected virtual void Awake()
	{
		gameAPI = GameAPI.Instance;
		dataManager = DataManager.Instance;
	}

	/// <summary>
	/// Stores the item, builds the UI and sends the view analytics event; must be called before the
	/// popup is used.
	/// </summary>
	public void Init(SubContentPropItemVO aItemData){
		contentIndex = aItemData.index;
		itemData = aItemData;
		SetItemData();
		
		SendEventPointView();
	}

	public void SetItemData()
	{
		string itemName = string.Empty;
		itemName = itemData.propTitle;
		
		
		//set component
		popup.SetTitleText(itemName);
		titleLabel.text = itemData.propDesc;
		// Integer math truncates: cost 200 at discount 80 gives 16000/100 = 160, and cost 15 at
		// discount 33 gives 495/100 = 4.
		itemPrice = (itemData.propCost * itemData.propDiscount)/100; 
		if(itemData.propMaxCount > 0)
		{
			maxBuyNumber = itemData.propMaxCount;
		}
		
		icon.sprite = spriteLib.GetPropSpriteWithName(itemData.propName);
		
		SetPropCountAndTotalPrice();
		SetProNumShow();
		
		SetUIWithPropType();
		// Runs after SetProNumShow, so its text replaces the amount put in whiteBgPropNum:
		// SoftCoin and EnergyPack show the description there, and other types clear it and show
		// the description in titleLabel.
		SetItemDescription();
	}

	void SetItemDescription(){
		string strItemDescription = itemData.propDesc;
		switch(itemData.propType)
		{
			case PropType.SoftCoin:
			case PropType.EnergyPack:
				titleLabel.text = string.Empty;
				whiteBgPropNum.text = strItemDescription;
				break;
			default:
				titleLabel.text = strItemDescription;
				whiteBgPropNum.text = string.Empty;
				break;
		}
	}

		
	/// <summary>
	/// InGameItem shows its amount on the green badge; every other type hides the badge and title
	/// and uses the white label, and HardCoin and SoftCoin also hide the quantity stepper, so
	/// buyNumber stays 1.
	/// </summary>
	void SetProNumShow()
	{
		if(itemData.propType == PropType.InGameItem)
		{
			greenPropNum.text = itemData.propAmount.ToString();
			whiteBgPropNum.text = string.Empty;
			whiteBgPropNum.gameObject.SetActive(false);
		}
		else
		{
			whiteBgPropNum.text = itemData.propAmount.ToString();
			greenPropNum.text = string.Empty;
			greenPropNum.gameObject.SetActive(false);
			greenPropNumBg.gameObject.SetActive(false);
			titleLabel.gameObject.SetActive(false);
			if(itemData.propType == PropType.HardCoin
				|| itemData.propType == PropType.SoftCoin
				)
			{
				addAndMinusComponent.gameObject.SetActive(false);
				//center adjust
				float xPosition = 0.0f;
				float yPosition = buttonPurchase.transform.localPosition.y;
				float zPosition = buttonPurchase.transform.localPosition.z;
				// Only x is reset to 0 so the button is centered in its parent; y and z keep their
				// layout values.
				buttonPurchase.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
			}
		}
	}

	void SetUIWithPropType()
	{
		Vector3 pos = icon.transform.localPosition;
		// EnergyPack and SoftCoin icons are moved 0.31 units down from their layout position;
		// other types keep it.
		float picOffset = -0.31f;
		if(itemData.propType == PropType.EnergyPack
			||itemData.propType == PropType.SoftCoin
			)
		{
		 	icon.transform.localPosition = new Vector3(pos.x, pos.y + picOffset, pos.z);
		}
	}
	
	int GetTotalNumber ()
	{
		// Example: propAmount 3 bought twice gives 6 items sent to the server.
		return itemData.propAmount * buyNumber;
	}
	
	string GetBuyNumber ()
	{
		return buyNumber.ToString();
	}
	
	int GetTotalPrice ()
	{
		// Example: itemPrice 160 and buyNumber 2 cost 320 hard coins.
		int totalPrice = buyNumber * itemPrice;
		return totalPrice;
	}
	
	void SetPropCountAndTotalPrice ()
	{
		propItemCountLabel.text = GetBuyNumber ();
		// Refreshes both labels after any change to buyNumber; the price is always shown in hard
		// coins.
		purchaseLabelComponent.Init(CoinType.Hard, GetTotalPrice().ToString(), false);
	}
	
	void SetPurchaseLabelComponentToCenter ()
	{
		//center adjust
		float xPosition = 0.0f;
		float yPosition = purchaseLabelComponent.transform.localPosition.y;
		float zPosition = purchaseLabelComponent.transform.localPosition.z;
		purchaseLabelComponent.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
	}
	
	/// <summary>
	/// Buttons are told apart by buttonName; BuySuccess renames the purchase button to Continue, so
	/// after a success the same button closes the popup.
	/// </summary>
	void On_ButtonUp (Button button)
	{
		string buttonName = button.buttonName;
		if(buttonName == "Purchase"){
			PurchaseStatus status = PurchaseProp();
			if(status == PurchaseStatus.NotEnoughCoin)
			{
				// Only a coin shortage opens the coin shop; started purchases and errors are left
				// to the callbacks.
				PurchaseViaCoinPopup();
			}
			
			LogEvent("Select");

		}else if(buttonName == "Add"){
		
			// Clicks at either bound are ignored; CheckAddAndMinusBtn also disables the button
			// there.
			if(buyNumber<maxBuyNumber)
			{
				buyNumber++;
				SetPropCountAndTotalPrice();
			}
		}else if(buttonName == "Minus"){
			if(buyNumber >1)
			{
				buyNumber--;
				SetPropCountAndTotalPrice();
			}
		}else if(buttonName == "Continue"){
			popup.Close(true);
		}
		
	}
	
	/// <summary>
	/// Called every frame from Update while the stepper is visible, so the enabled state follows
	/// buyNumber without each change refreshing it.
	/// </summary>
	void CheckAddAndMinusBtn()
	{
		if(buyNumber < maxBuyNumber){
			SetAddOrMinusButtonTouch("addBtn",true);
		}else{
			SetAddOrMinusButtonTouch("addBtn",false);
		}
		
		if(buyNumber > 1){
			SetAddOrMinusButtonTouch("minusBtn",true);
		}else{
			SetAddOrMinusButtonTouch("minusBtn",false);
		}
	}

	void SetAddOrMinusButtonTouch(string btnName,bool touchIndex)
	{
		float r = 0.0f;
		float g = 0.0f;
		float b = 0.0f;
		float a = 0.0f;
		if(touchIndex){
			r = 1.0f;
			g = 1.0f;
			b = 1.0f;
			a = 1.0f;
		}else{
			// Disabled buttons get an opaque gray tint with each channel 0x6B/255, about 0.42;
			// enabled ones are drawn in white.
			r = 0x6B/255.0f;
			g = 0x6B/255.0f;
			b = 0x6B/255.0f;
			a = 1.0f;
		}
		// btnName must be exactly addBtn or minusBtn; any other string only computes the color.
		if(btnName == "addBtn"){
			addBtn.SetActive(touchIndex);
			addBg.color = new Color(r,g,b,a);
		}else if(btnName == "minusBtn"){
			minusBtn.SetActive(touchIndex);
			minusBg.color = new Color(r,g,b,a);
		}
	}
	
	void Update()
	{
		if(addAndMinusComponent.activeSelf){
			CheckAddAndMinusBtn();
		}
	}
	
	public override void OnExitScreen()
	{
		base.OnExitScreen();
		if(popupDestoryIndex)
		{
			if(onShopPropClose != null)
			{
				onShopPropClose();
			}
		}
		else
		{
			popupDestoryIndex = true;
		}		
	}

	void BuySuccess ()
	{
		SendEventPointBuy();

		// Switches to a result view: the stepper and coin icon are hidden, the button and its
		// label are centered and relabeled Continue, and the title shows the completion text.
		addAndMinusComponent.gameObject.SetActive(false);
		//center adjust
		float xPosition = 0.0f;
		float yPosition = buttonPurchase.transform.localPosition.y;
		float zPosition = buttonPurchase.transform.localPosition.z;
		buttonPurchase.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
		
		buttonPurchase.name = "Continue";
		buttonPurchase.buttonName = "Continue";
		purchaseIcon.gameObject.SetActive(false);
		SetPurchaseLabelComponentToCenter();
		propItemSum.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE");
		propItemSum.alignment = TextAlignmentOptions.Center;
		
		//center adjust
		float xPosition2 = 0.0f;
		float yPosition2 = propItemSum.transform.localPosition.y;
		float zPosition2 = propItemSum.transform.localPosition.z;
		propItemSum.transform.localPosition = new Vector3(xPosition2, yPosition2, zPosition2);
			
		titleLabel.gameObject.SetActive(true);
		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE");
		whiteBgPropNum.gameObject.SetActive(false);
	}
	
	#region Purchase
	/// <summary>
	/// Chains the HardCoin tab as the next popup and closes this one; clearing popupDestoryIndex
	/// keeps that close from firing onShopPropClose, and isWaitingCoinPurchase makes later
	/// callbacks report to the coin popup.
	/// </summary>
	private void PurchaseViaCoinPopup () {
		Popup coinPopup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);
		this.coinBuyPopup = (CNHardCoinBuyContent)coinPopup.content;
		this.coinBuyPopup.ItemWaitingForCoinPurchase();
		// Lets OnDragContent be hooked onto the info popup that the coin popup later creates.
		this.coinBuyPopup.OnSendBuyInfoPopupItemToOthers += OnSendBuyInfoPopupItemToOthers;
		popup.SetNextPopup (coinPopup, true);
		popup.Close (false);
		popupDestoryIndex = false;
		isWaitingCoinPurchase = true;
	}
	
	private void ShowErrorPopup () {
		Popup error = PopupManager.CreateError ();
		error.Show ();
	}
	
	/// <summary>
	/// Each branch compares the total price with dataManager.hardCoin before calling the server,
	/// and a false return from the API runs OnPurchaseError at once. Only InGameItem reports
	/// WaitingForServer; SoftCoin and EnergyPack report Purchased once the balance check passes,
	/// and other types fall through to Error.
	/// </summary>
	private PurchaseStatus PurchaseProp () {
		if (itemData.propType == PropType.InGameItem) {
			if (GetTotalPrice () <= dataManager.hardCoin) {
				// The booster type is sent by its enum name.
				string propType = itemData.propBoosterType.ToString ();
				int propCount = GetTotalNumber ();
				int propCost = GetTotalPrice ();
				bool purchaseStarted = gameAPI.BuyBoosterWithHardCoins (propType, propCount, propCost, OnPurchaseSucceed, OnPurchaseFailed);
				if (!purchaseStarted) {
					OnPurchaseError ();
				}
				return purchaseStarted ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
			} else {
				return PurchaseStatus.NotEnoughCoin;
			}
		} else if (itemData.propType == PropType.SoftCoin) {
			if (GetTotalPrice () <= dataManager.hardCoin) {
				
				bool purchaseStarted = gameAPI.BuySoftCoinsWithHardCoins (itemData.propCost, itemData.propAmount, itemData.propName, OnPurchaseSucceed, OnPurchaseFailed);
				if (!purchaseStarted) {
					OnPurchaseError ();
				}
				return PurchaseStatus.Purchased;
			} else {
				return PurchaseStatus.NotEnoughCoin;
			}
		} else if (itemData.propType == PropType.EnergyPack) {
			if (GetTotalPrice () <= dataManager.hardCoin) {
				Debug.LogWarning("unity>>>>EnergyPack");
				int propCount = GetTotalNumber ();
				int propCost = GetTotalPrice ();
				
				bool purchaseStarted = gameAPI.BuyEnergyPackWithHardCoins (itemData.propName, propCount, propCost, OnPurchaseSucceed, OnPurchaseFailed);
				if (!purchaseStarted) {
					OnPurchaseError ();
				}
				return PurchaseStatus.Purchased;
			}
			else {
				return PurchaseStatus.NotEnoughCoin;
			}
		}
		return PurchaseStatus.Error;
	}

	/// <summary>
	/// Raises the purchase succeed event.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnPurchaseSucceed (GameAPI.HTResult result) {
		// Outside the coin flow this popup shows its result view; inside it, the item is added to
		// the coin shop's info popup and this popup, already closed, is destroyed.
		if (!isWaitingCoinPurchase) {
			BuySuccess ();
		} else {
			if (coinBuyPopup != null) {
				PurchaseSuccessAfterOnCoinPurchaseCompleted ();
			}
			popup.Destroy ();
		}
		
		// Runs after the branch, so the branch still sees the coin-flow references.
		ClearPurchaseStatus();
		LogEvent("PurchaseComplete");
	}
	
	private void OnPurchaseFailed (GameAPI.HTResult result) {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup ();
		} else if (coinBuyPopup != null) {
			if (coinBuyInfoPopup != null) {
				// Makes this popup the one shown after the info popup.
				coinBuyInfoPopup.SetNextPopup (popup, true);
			}
			coinBuyPopup.ItemPurchaseFailed ();
		}
		ClearPurchaseStatus();
		LogEvent("PurchaseFail");
	}
	
	private void OnPurchaseError () {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup ();
		} else {
			if (coinBuyPopup) {
				coinBuyPopup.ItemPurchaseFailed ();
			}	
			if (coinBuyInfoPopup) {
				coinBuyInfoPopup.SetNextPopup (popup, true);
			}
		}
		
		ClearPurchaseStatus();
		LogEvent("PurchaseError");
	}
	
	/// <summary>
	/// Raises the coin purchase completed event.
	/// </summary>
	/// <param name="coinPopup">Coin popup.</param>
	/// <param name="infoPopup">Info popup.</param>
	public void OnCoinPurchaseCompleted (Popup coinPopup, Popup infoPopup) {
		coinBuyInfoPopup = infoPopup;
		PurchaseStatus purchaseStatus = PurchaseProp ();
		if (purchaseStatus == PurchaseStatus.Error) {
			coinBuyInfoPopup = null;
		}
	}
	
	public void OnCoinPurchaseFailed (Popup coinPopup, Popup infoPopup) {
		coinPopup.SetNextPopup (popup, true);
	}
	
	/// <summary>
	/// Ends the coin flow and, when the cancel came from another popup, makes this popup the next
	/// one shown.
	/// </summary>
	public void OnCoinPurchaseCanceled (Popup coinPopup) {
		ClearPurchaseStatus();
		if (coinPopup != popup) {
			coinPopup.SetNextPopup (popup, true);
		}
	}

	void OnEnable () {
		// These are static events, so every enabled instance receives each coin-shop result.
		CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
	}
	
	/// <summary>
	/// Disabling and destroying both unsubscribe; removing a handler that is not attached has no
	/// effect, so running this twice changes nothing.
	/// </summary>
	void OnDisable () {
		UnregisterEvents ();
	}
	
	void OnDestroy () {
		UnregisterEvents ();
	}

	void UnregisterEvents () {
		CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
	}

	/// <summary>
	/// Resets all coin-flow state; every purchase callback ends by calling it.
	/// </summary>
	void ClearPurchaseStatus () {
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}

	void PurchaseSuccessAfterOnCoinPurchaseCompleted () {
		// Needs coinBuyInfoPopup set by OnCoinPurchaseCompleted and holding an
		// ItemBuyInfoPopupContent; the badge shows the total item count from GetTotalNumber.
		string itemName = Booster.GetLocalizedName (itemData.propBoosterType, false);
		Sprite itemSprite = spriteLib.GetPropSpriteWithName (itemData.propName);
		IconBadgeSettings iconBadgeSettings = new IconBadgeSettings (IconBadgeType.ItemCount, GetTotalNumber ());
		ItemBuyInfoPopupContent itemBuyPopupContent = (ItemBuyInfoPopupContent)coinBuyInfoPopup.content;
		itemBuyPopupContent.AddItem (itemName, itemSprite, iconBadgeSettings, true);
		coinBuyPopup.ItemPurchaseSuccessfuly ();
	}
	#endregion
	#region Analytics
	void LogEvent (string eventName) {
		// Every event is prefixed, so Select is logged as "Purchase Prop: Select".
		AnalyticsManager.LogEvent ("Purchase Prop: " + eventName);
	}

	/// <summary>
	/// Raises the send buy info popup item to others event.
	/// </summary>
	/// <param name="buyInfoPopupItem">Buy info popup item.</param>
	void OnSendBuyInfoPopupItemToOthers (ItemBuyInfoPopupContent buyInfoPopupItem) {
		buyInfoPopupItem.OnDragContent += OnDragContent;
	}

	/// <summary>
	/// Raises the drag content event.
	/// </summary>
	/// <param name="argPopup">Argum popup.</param>
	void OnDragContent (Popup argPopup) {
		// Drags reported for this popup itself are ignored; for any other popup it chains back to
		// this one and ends the coin flow.
		if (argPopup != popup) {
			argPopup.SetNextPopup (popup, true);
			ClearPurchaseStatus();
		}
	}
		
	#endregion

	/// <summary>
	/// Sends a view event only for the listed prop names; any other name sends nothing.
	/// </summary>
	void SendEventPointView(){
		switch (itemData.propName) {
			case "Shield":
				Yodo1SDK.CustomEvent( "View_Shield" );
				break;
			case "Bomb":
				Yodo1SDK.CustomEvent( "View_Bomb" );
				break;
			case "Thunderbolt":
				Yodo1SDK.CustomEvent( "View_Thunderbolt" );
				break;
			case "DragonBreath":
				Yodo1SDK.CustomEvent( "View_Dragonrbeath" );
				break;
			case "PowerSlash":
				Yodo1SDK.CustomEvent( "View_PowerSlash" );
				break;
			case "SoftCoinMediumPack":
				Yodo1SDK.CustomEvent( "View_Yinyang10000" );
				break;
			case "SoftCoinLargePack":
				Yodo1SDK.CustomEvent( "View_Yinyang50000" );
				break;
			case "EnergyPackMid":
				Yodo1SDK.CustomEvent( "View_EnergyPackMid" );
				break;
			case "EnergyPackLarge":
				Yodo1SDK.CustomEvent( "View_EnergyPackLarge" );
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Same mapping with Buy_ names; called only from BuySuccess, so purchases finished through the
	/// coin shop send no buy event.
	/// </summary>
	void SendEventPointBuy(){
		switch (itemData.propName) {
		case "Shield":
			Yodo1SDK.CustomEvent( "Buy_Shield" );
			break;
		case "Bomb":
			Yodo1SDK.CustomEvent( "Buy_Bomb" );
			break;
		case "Thunderbolt":
			Yodo1SDK.CustomEvent( "Buy_Thunderbolt" );
			break;
		case "DragonBreath":
			Yodo1SDK.CustomEvent( "Buy_Dragonrbeath" );
			break;
		case "PowerSlash":
			Yodo1SDK.CustomEvent( "Buy_PowerSlash" );
			break;
		case "SoftCoinMediumPack":
			Yodo1SDK.CustomEvent( "Buy_Yinyang10000" );
			break;
		case "SoftCoinLargePack":
			Yodo1SDK.CustomEvent( "Buy_Yinyang50000" );
			break;
		case "EnergyPackMid":
			Yodo1SDK.CustomEvent( "Buy_EnergyPackMid" );
			break;
		case "EnergyPackLarge":
			Yodo1SDK.CustomEvent( "Buy_EnergyPackLarge" );
			break;
		default:
			break;
		}
	}
}
