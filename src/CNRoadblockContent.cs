/*
 * Drives the popup that blocks progress at a roadblock until it is unlocked, either for free once
 * the player has enough stars or a full friend pass, or by paying its cost in hard coins. Init
 * loads the settings and star total and refreshes the view, and UpdateContent reruns whenever
 * user, roadblock or Facebook events arrive. A purchase goes to the server through GameAPI with
 * success and failure callbacks; when coins run short it opens the shop, hands over through popup
 * chaining, and retries once CoinBuyPopupContent reports a finished top up. isPurchased,
 * isWaitingCoinPurchase and the two coin popup fields carry that state across callbacks.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class CNRoadblockContent : PopupContent
{
	private DataManager dataManager;
	private GameAPI gameAPI;
	private string roadblockId;
    private string roadblockIdWithPrefix;
    private LevelMode levelMode;
	/// <summary>
	/// Set when a purchase is attempted and cleared on failure or error; while set and the pass is
	/// not full, UpdateContent only greys out the purchase button.
	/// </summary>
	private bool isPurchased = false;
	/// <summary>
	/// True while the player is in the shop; it decides whether a purchase result closes this popup
	/// directly or goes through the coin popups.
	/// </summary>
	private bool isWaitingCoinPurchase = false;
	private CoinBuyPopupContent coinBuyPopup;
	private Popup coinBuyInfoPopup;
	[Header("Linked Objects")]
	public TextMeshPro labelTitle;
	public TextMeshPro labelDesc;
	public CNRoadLockBar roadLockBar;
	[Space(10)]
	public PurchaseButton buttonPurchase;
	public StandardButton buttonUnlock;
	[Header("Sprites")]
	public Sprite roadblockIconSprite;
	private int allStarsNumber = 0;
	private RoadblockSettings roadBlockSettings;

	/// <summary>
	/// Init relies on these singletons being cached here first.
	/// </summary>
	void Awake ()
	{
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;
	}

	public void Init (string aRoadblockId,LevelMode aLevelMode) {
		roadBlockSettings = dataManager.GetRoadblockSettings (aRoadblockId);
		allStarsNumber = dataManager.GetStarsAmount (aLevelMode);
		roadblockId = aRoadblockId;
		levelMode = aLevelMode;
		// The prefixed id is what the server purchase uses; the plain id goes to local data,
		// events and analytics.
		roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix (levelMode, roadblockId);

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));//设置PopUP的标题
		labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_MORE_LEVELS");//正文标签

		//判断液位情况并且进行更新。
		UpdateContent ();
		
		// Because this runs after UpdateContent, the buttons shown at open follow the star count
		// alone, e.g. 30 needed and 30 owned shows the free pass button.
		if (allStarsNumber >= roadBlockSettings.stars) {
			buttonPurchase.gameObject.SetActive (false);
			buttonUnlock.gameObject.SetActive (true);
			buttonUnlock.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
		} else {
			buttonPurchase.gameObject.SetActive (true);
			buttonUnlock.gameObject.SetActive (false);
		}
		roadLockBar.Init (allStarsNumber, roadBlockSettings.stars);

		LogEvent("Open");
		
		Yodo1SDK.CustomEvent("Tutorial_CheckPost_" + roadblockId, null);
	}
	/// <summary>
	/// 更新内容说明，主要是状态改变了这里进行更新。
	/// </summary>
	private void UpdateContent ()
	{
		// A full friend pass takes priority over every other state and offers the free unlock.
		if (dataManager.IsRoadblockPassFull (roadblockId, levelMode)) {
			labelDesc.text = string.Format("<#ffd800>" + I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/YOUR_FRIEND_HELPED") + "</color>\\n\\n" + I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT"));
			labelDesc.lineSpacing = 0;
			buttonPurchase.gameObject.SetActive (false);
			buttonUnlock.gameObject.SetActive (true);
			buttonUnlock.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
		} else {
			if (isPurchased) {
				buttonPurchase.isActive = false;
			} else {
				if (allStarsNumber < roadBlockSettings.stars) {
					// The text gets the missing star count and the cost, e.g. 30 needed and 22
					// owned gives 8.
					labelDesc.text = string.Format (I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/GET_HELP_FROM_FRIEND_TEXT"), roadBlockSettings.stars - allStarsNumber,roadBlockSettings.cost);
					labelDesc.lineSpacing = 22;
				} else {
					labelDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT");
					labelDesc.lineSpacing = 22;
				}
				buttonPurchase.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/UNLOCK");
				buttonPurchase.SetPriceWithPriceNumAndCoinType (roadBlockSettings.cost,roadBlockSettings.coinType);
			}
		}
	}

	void PurchaseButtonPressed() {
		PurchaseStatus purchaseStatus = PurchaseItem();

		if (purchaseStatus == PurchaseStatus.NotEnoughCoin) {
			PurchaseViaCoinPopup();
		}

		LogEvent("Select");
	}

	/// <summary>
	/// Only hard coin roadblocks can be bought; any other coin type is reported as an error without
	/// contacting the server.
	/// </summary>
	private PurchaseStatus PurchaseItem () {
		if (roadBlockSettings.coinType == CoinType.Hard) {
			if (roadBlockSettings.cost <= dataManager.hardCoin) {
				isPurchased = true;
				bool isSubmitted = gameAPI.BuyRoadBlockPassWithHardCoins (roadblockIdWithPrefix, roadBlockSettings.cost, OnPurchaseSucceed, OnPurchaseFailed);

				// A request GameAPI refuses to submit is handled at once like a server error.
				if (!isSubmitted) {
					OnPurchaseError ();
				}

                return isSubmitted ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
			} else {
				return PurchaseStatus.NotEnoughCoin;
			}
		} else {
			Debug.LogWarning ("User trying purchase Roadblock by Soft Coin!");
			return PurchaseStatus.Error;
		}
	}
	
	void PurchaseViaCoinPopup () {
		if (roadBlockSettings.coinType == CoinType.Hard) {
			// Hard coin roadblocks open the hard coin tab and flag it with
			// ItemWaitingForCoinPurchase; other coin types open the prop tab and listen for its
			// drag event.
			Popup coinPopup = PopupManager.ShowCNShopTab (CNShopTab.HardCoin);
			coinBuyPopup = (CoinBuyPopupContent)coinPopup.content;
			coinBuyPopup.ItemWaitingForCoinPurchase();

			// The shop is set as this popup's next popup before this one closes, so the shop
			// follows it.
			popup.SetNextPopup(coinPopup, true);
			popup.Close(false, true);
			isWaitingCoinPurchase = true;
		} else {
			Popup shopPopup =  PopupManager.ShowCNShopTab(CNShopTab.Prop);
			CNShopContent shopContent = shopPopup.content as CNShopContent;
			shopContent.OnDragContent += OnDragContent;
			popup.SetNextPopup(shopPopup, true);
			popup.Close(false, true);
			isWaitingCoinPurchase = true;
		}
	}

	/// <summary>
	/// Any popup other than this one that the shop reports gets this popup chained after it,
	/// leading back here.
	/// </summary>
	private void OnDragContent(Popup argPopup)
	{
		if (argPopup != popup) {
			argPopup.SetNextPopup (popup, true);
		}
	}
	
	void OnPurchaseSucceed (GameAPI.HTResult result) {
		// Read before ClearPurchaseStatus below resets the flag.
		if (!isWaitingCoinPurchase) {
			// A direct purchase closes after half a second; one made after a top up instead
			// reports the item to the info and coin popups and destroys this popup at once.
			StartCoroutine (ClosePopup (0.5f));
		} else {
			if (coinBuyPopup != null) {
				IconBadgeSettings iconBadgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
				((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/NAME"), roadblockIconSprite, iconBadgeSettings);
				
				coinBuyPopup.ItemPurchaseSuccessfuly();
			}
			
			popup.Destroy(); //关闭主界面 
		}
		
		ClearPurchaseStatus();

		// The unlock is recorded locally only after the server confirms the purchase.
		dataManager.userData.RoadblockUnlocked (levelMode, roadblockId, true);
		
		LogEvent("PurchaseComplete");
		
		//金币消耗统计
		AnalyticsManager.ResourceCurrency resourceCurrency = roadBlockSettings.coinType == CoinType.Hard ? AnalyticsManager.ResourceCurrency.HardCoin : AnalyticsManager.ResourceCurrency.SoftCoin;
		AnalyticsManager.LoseResource(resourceCurrency, roadBlockSettings.cost, AnalyticsManager.ResourceItemType.RoadblockUnlock, roadblockId);
	}
	
	/// <summary>
	/// Outside the shop this shows an error popup; after a top up the info popup is chained back
	/// here and the coin popup is told the item failed.
	/// </summary>
	void OnPurchaseFailed (GameAPI.HTResult result) {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup();
		} else if (coinBuyPopup != null) {
			if (coinBuyInfoPopup != null) {
				coinBuyInfoPopup.SetNextPopup(popup, true);
			}
			
			coinBuyPopup.ItemPurchaseFailed();
		}
		
		ClearPurchaseStatus();
		
		isPurchased = false;
		
		LogEvent("PurchaseFail");
	}
	
	/// <summary>
	/// Same handling as a server failure, for a request that was never submitted.
	/// </summary>
	void OnPurchaseError() {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup();
		} else {
			if (coinBuyPopup) {
				coinBuyPopup.ItemPurchaseFailed();
			}
			
			if (coinBuyInfoPopup) {
				coinBuyInfoPopup.SetNextPopup(popup, true);
			}
		}

		ClearPurchaseStatus();
		
		isPurchased = false;
		
		LogEvent("PurchaseError");
	}
	
	void ClearPurchaseStatus () {
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}
	
	/// <summary>
	/// Called once the coin top up finishes, this retries the unlock with the new balance; the info
	/// popup is set first, since the answer may come before the call returns, and dropped on an error.
	/// </summary>
	public void OnCoinPurchaseCompleted (Popup coinPopup, Popup infoPopup) {
		coinBuyInfoPopup = infoPopup;
		PurchaseStatus purchaseStatus = PurchaseItem();
		
		if (purchaseStatus == PurchaseStatus.Error) {
			coinBuyInfoPopup = null;
		}
	}
	
	/// <summary>
	/// Only chains the coin popup back here; the shop state stays set until a cancel or purchase
	/// result clears it.
	/// </summary>
	public void OnCoinPurchaseFailed (Popup coinPopup, Popup infoPopup) {
		coinPopup.SetNextPopup(popup, true);
	}
	
	public void OnCoinPurchaseCanceled (Popup coinPopup) {
		ClearPurchaseStatus();
		
		// Guarded so this popup is never chained after itself.
		if (coinPopup != popup) {
			coinPopup.SetNextPopup (popup, true);
		}
	}

	void ShowFriendPopup () {
	}
	
	void ShowErrorPopup () {
		Popup err = PopupManager.CreateError ();
		err.Show(true, true);
	}
	
	/// <summary>
	/// Buttons are matched by name; "Unlock" records the unlock through DataManager and closes the
	/// popup without any purchase.
	/// </summary>
	void On_ButtonUp (Button button) {
		string buttonName = button.buttonName;
		if (buttonName == "Purchase") {
			Yodo1SDK.CustomEvent("Tutorial_PassByCoin_"+roadblockId, null);
			PurchaseButtonPressed ();
		} else if (buttonName == "AskFriends") {
			ShowFriendPopup ();
		} else if (buttonName == "Unlock") {
			Debug.Log(roadblockId);
			Yodo1SDK.CustomEvent("Tutorial_FreePass_"+roadblockId, null);

			dataManager.RoadblockUnlocked (levelMode, roadblockId, "PASS", true);
			popup.Close (true, true);
		}
	}

	IEnumerator ClosePopup (float delay) {
		// Buttons are disabled first so nothing can be pressed during the delay.
		popup.ChangeButtonStatus (false);
		
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		popup.Close(true, true);
	}

	private void LogEvent(string eventName) {
        AnalyticsManager.LogEvent("Purchase:Roadblock:" + roadblockId + ":" + eventName);
	}

	public override void OnButtonStatusChanged (bool enabled){
		buttonPurchase.isActive = enabled;
		buttonUnlock.isActive = enabled;
	}

	public override void OnCloseButtonPressed () {
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}

	private void OnUserChanged (string playerId, UserData userData) {
		UpdateContent ();
	}
	
	void OnRoadblockUnlocked (LevelMode aLevelMode, string aRoadblockId) {
		// Events for other roadblocks or level modes are ignored.
		if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
			UpdateContent ();
		}
	}
	
	void OnRoadblockFriendPassReceived (LevelMode aLevelMode, string aRoadblockId) {
		if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
			UpdateContent ();
		}
	}

	private void OnFacebookStatusChange (bool status) {
		UpdateContent ();
	}
	
	private void OnEnable () {
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
		EventManager.OnRoadblockFriendPassReceived += OnRoadblockFriendPassReceived;
		
		// These events are static, so every enabled roadblock popup receives each coin purchase
		// result.
		CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
		
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
	}
	
	void OnDisable () {
		UnsubscribeEvent ();
	}
	
	void OnDestroy () {
		UnsubscribeEvent ();
	}
	
	/// <summary>
	/// Called from both OnDisable and OnDestroy; removing a handler that is no longer attached does
	/// nothing in C#, so the second call is harmless.
	/// </summary>
	private void UnsubscribeEvent () {
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
		EventManager.OnRoadblockFriendPassReceived -= OnRoadblockFriendPassReceived;
		
		CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
		
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
	}

	/// <summary>
	/// Result of PurchaseItem; PurchaseButtonPressed reacts only to NotEnoughCoin, and
	/// OnCoinPurchaseCompleted only to Error.
	/// </summary>
	private enum PurchaseStatus {
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}
}
