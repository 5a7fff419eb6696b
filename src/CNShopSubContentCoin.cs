using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class CNShopSubContentCoin : CNShopSubContent
{
	public delegate void ShopSubContentEvent ();
	
	public GameObject listItemPrefab;
	public GameObject listItemPrefabAndroid;

	private HardCoinBuySettings hardCoinToPurchase;
	private string currentPurchaseReceipt;

	#region HardCoin
	[Header("Hard Coin")]
	public GameObject removeAds;
	public TextMeshPro removeAdsLabel;
	public ShopSubContentEvent updatePurchaseButton;
	#endregion

	private HardCoinBuySettings[] purchaseSettings;
	protected List<CNCoinBuyPopupItem> items;
	protected List<CNCoinBuyPopupItemAndroid> itemsAndroid;

	public Scroller coinScroller;
	public GameObject scrollContent;
	public GameObject scrollMask;
	public CNShopSpriteLib itemSpriteLib;
	private HardCoinBuyButtonShowState buttonShowState;
	private bool scrollStopIndex = true;
	private Popup infoPopup;
	private string spriteName = string.Empty;
	private HardCoinBuySettings coinItemSetting;
	private HardCoinBuySettings curSettings;
	
	public Sprite iconSprite {
		get {
			return itemSpriteLib.GetCoinSpriteWithName (spriteName);
		}
	}
	
	/// <summary>
	/// Init with the specified referer info.
	/// </summary>
	/// <param name="refererInfo">Referer info.</param>
	public override void Init (string refererInfo) {

		base.Init(refererInfo);

		purchaseSettings = DataManager.Instance.hardCoinBuySettings;

		float spacingHeight = 1.2f;
		spacingHeight = 1.32f;
		
		coinScroller.SetScrollCamera(Camera.main);
		coinScroller.contentSize = purchaseSettings.Length*spacingHeight;
		Scroller.OnScrollStart += OnScrollStart;
		Scroller.OnScrollStop += OnScrollStop;
				
		InitAnalyticsArgs (refererInfo);
		coinType = CoinType.Hard;
		
		items = new List<CNCoinBuyPopupItem>();
		itemsAndroid = new List<CNCoinBuyPopupItemAndroid>();
		
		if(!dataManager.userDidSpendMoney){
			removeAdsLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/REMOVE_ADS");
		}
		
		SetRemoveAd();
		
		GameObject usingPrefab = null;
		bool isAndroidPlatform = CNUIShowHelper.IsAndroidPlatform;
		usingPrefab = listItemPrefabAndroid;
		
		
		int itemCount = 0;
		float spacingHeightTmp = 1.1f;
		float startHeight = -1.2f;
		
		if(isAndroidPlatform){
			spacingHeightTmp = 1.32f;
			startHeight = -1.28f;
		}
		
		for ( int i = 0; i < purchaseSettings.Length; i++ ) {
			if(purchaseSettings[i].amount >= 0
			   && purchaseSettings[i].enabled
			   ){
				bool isShow = CNUIShowHelper.IsPurchaseItemShow(purchaseSettings[i].cost);
				if(!isShow)
				{
					continue;
				}
			
				GameObject instantiatedListItemPrefab = Instantiate (usingPrefab);
		
				instantiatedListItemPrefab.name = "hardCoinBuyItem_"+i;
				instantiatedListItemPrefab.transform.parent = coinScroller.content.transform;
				instantiatedListItemPrefab.transform.localPosition = new Vector3(0, startHeight-itemCount*spacingHeightTmp, -0.1f);
	
				if(isAndroidPlatform){
				
					CNCoinBuyPopupItemAndroid cnCoinBuyPopupItemAndroid = instantiatedListItemPrefab.GetComponent<CNCoinBuyPopupItemAndroid>();
					cnCoinBuyPopupItemAndroid.Init(i);
					buttonShowState = CNUIShowHelper.GetShowPurchaseButtonState(purchaseSettings[i].cost);
					cnCoinBuyPopupItemAndroid.SetButtonPositionWithState(buttonShowState);


					updatePurchaseButton += cnCoinBuyPopupItemAndroid.UpdatePurchaseButton;
					cnCoinBuyPopupItemAndroid.onItemButtonClick += OnItemButtonClick;

					itemsAndroid.Add (cnCoinBuyPopupItemAndroid);
					
				}else{
			
					CNCoinBuyPopupItem cnCoinBuyPopupItem = instantiatedListItemPrefab.GetComponent<CNCoinBuyPopupItem>();
					cnCoinBuyPopupItem.Init(i);

					updatePurchaseButton += cnCoinBuyPopupItem.UpdatePurchaseButton;
					cnCoinBuyPopupItem.onItemButtonClick += OnItemButtonClick;


					items.Add (cnCoinBuyPopupItem);
		
				}
				itemCount++;
			}
		}
		
	}
	
	void SetRemoveAd(){
	
		removeAds.SetActive(false);
		Vector3 scrollMaskPos = scrollMask.transform.localPosition;
		Vector3 scrollMaskScale = scrollMask.transform.localScale;
		
		float scrollMaskY = -0.76f;
		float scrollMaskScaleY = 18.2f;
		scrollMask.transform.localPosition = new Vector3(scrollMaskPos.x, scrollMaskY, scrollMaskPos.z);
		scrollMask.transform.localScale = new Vector3(scrollMaskScale.x , scrollMaskScaleY, scrollMaskScale.z);
		
	}

	void OnItemButtonClick (int index, string hardCoinCost, bool isUsingCarrires = false){
		Debug.Log("Unity>>>>>>>>>>>>>>>>>>> OnItemButtonClick: index:"+index);
		coinItemSetting = DataManager.Instance.hardCoinBuySettings[index];
		if (scrollStopIndex) {
			curSettings = purchaseSettings [index];
			Yodo1SDK.CustomEvent( "Package_Hard_Coin_Buy_" + curSettings.amount );
			string hardCoinName = curSettings.id;
			if (gameAPI.CanMakeIAP && hardCoinCost != CNCoinBuyPopupItem.notAvailableString) {
				hardCoinToPurchase = purchaseSettings [index];
				PayType type = PayType.appStore;
				#if UNITY_ANDROID
				type = PayType.channel;
				#endif

				if (isUsingCarrires) {
					type = PayType.carriers;
				}

				gameAPI.BuyHardCoinWithCurrency (curSettings.name, OnPurchaseComplete, type);
				LogEvent ("Select", hardCoinName);
			} else {
				OnShopSubContentCoinChannelBuy (false);
				ShowCNErrorPopup ();
				LogEvent ("PurchaseNotReadyError", null);
				hardCoinToPurchase = null;
			}
		}
	}

	void OnPurchaseComplete(bool success , PurchaseCallBackVO reslut){
		Debug.Log(">>>> Purchase success: "+success+"curSettings: "+(curSettings != null ? curSettings.name : "null"));
		if (!success) {
			if (reslut != null) {
				Debug.LogError("OnPurchaseFail --- "+reslut.status.ToString());
			}
			return;
		}
		if(curSettings != null){

			int buyAmount = curSettings.amount;
			int bonusAmout = curSettings.bonus;

			if (CNShopDataManager.Instance.GetHardCoinBuyWithBonus())
			{
				buyAmount += bonusAmout;
				CNShopDataManager.Instance.CleanHardCoinBuyWithBonus();
			}
			dataManager.hardCoin += buyAmount;
			curSettings = null;
		}
	}
	/// <summary>
	/// Ons the IAP receipt received.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	void OnIAPReceiptReceived (DLPurchase purchase) {
		if (hardCoinToPurchase == null) {
			return;
		}
		currentPurchaseReceipt = purchase.receipt;
	}
	
	/// <summary>
	/// Ons the hard coin transaction success.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	void OnIAPPurchaseSucceed (DLPurchase purchase) {
		if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt) {
			return;
		}
		
		PurchaseCompleted (true);
		
		LogEvent ("PurchaseComplete", hardCoinToPurchase.id);
		hardCoinToPurchase = null;
		currentPurchaseReceipt = null;
	}
	
	/// <summary>
	/// Ons the hard coin transaction failed.
	/// </summary>
	void OnIAPPurchaseFailed (DLPurchase purchase) {
		
		if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt) {
			return;
		}
		
		PurchaseCompleted (false);
		hardCoinToPurchase = null;
		currentPurchaseReceipt = null;
	}
	
	/// <summary>
	/// Purchases the completed.
	/// </summary>
	/// <param name="succesfully">If set to <c>true</c> succesfully.</param>
	protected void PurchaseCompleted (bool succesfully) {
		
		if (infoPopup != null) {
			infoPopup.Destroy();
		}
		

		
		spriteName = coinItemSetting.sprite;
		Sprite itemSprite = iconSprite;
		infoPopup = PopupManager.CreateItemBuyInfoPopup ();
		ItemBuyInfoPopupContent itemBuyPopupContent = (ItemBuyInfoPopupContent)infoPopup.content;
		IconBadgeSettings iconBadgeSettings = new IconBadgeSettings (succesfully ? IconBadgeType.Complete : IconBadgeType.Failed, 1);
		
		string itemName = string.Format (I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoinToPurchase.amount);
		string itemNumberAndCoin = string.Empty;
		itemBuyPopupContent.AddItem (itemName, itemSprite, iconBadgeSettings, succesfully, itemNumberAndCoin);
		infoPopup.SetNextPopup (parentShopContent.popup, true);
		parentShopContent.popup.SetNextPopup (infoPopup, true);
		parentShopContent.popup.Close (succesfully);
	}

	#region Eror Handle
	private void ShowCNErrorPopup(){
		
		Popup cnErrorPopup = PopupManager.CreateCNError();
		((CNErrorPopupContent)cnErrorPopup.content).Init(true);
		((CNErrorPopupContent)cnErrorPopup.content).onCNErrorPopupClose += onShopCoinErrorClose;
		cnErrorPopup.Show();
	}
	#endregion

	protected override void SubscribeEvents () {
		base.SubscribeEvents ();
		GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
		EventManager.OnShopSubContentCoinChannelBuy += OnShopSubContentCoinChannelBuy;
	}
	
	protected override void UnsubscribeEvents () {
		base.UnsubscribeEvents ();
		GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
		EventManager.OnShopSubContentCoinChannelBuy -= OnShopSubContentCoinChannelBuy;
	}

	private void OnScrollStart (Scroller scroller) {
		if (scroller == coinScroller) {
			scrollStopIndex = false;
		}
	}
	
	private void OnScrollStop (Scroller scroller) {
		if (scroller == coinScroller) {
			scrollStopIndex = true;
		}
	}


	private void onShopCoinErrorClose () {
		OnShopSubContentCoinChannelBuy (true);
	}

	private void OnShopSubContentCoinChannelBuy (bool showIndex) {
		parentShopContent.SetTabTouchable (showIndex);
		coinScroller.gameObject.SetActive (showIndex);
	}
}
