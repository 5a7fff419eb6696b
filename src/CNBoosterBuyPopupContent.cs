/*
 * Shows a popup that lets the player buy a booster. Init reads the quick-item and in-game item
 * data, picks the regular or special cost, and fills the title, description, icon, badge, price
 * and bonus labels before choosing which purchase components to show. Button presses go through
 * On_ButtonUp, which records the pay type and calls PurchaseItem; that starts a currency,
 * hard-coin or soft-coin purchase whose outcome arrives in OnPurchaseSucceed, OnPurchaseFailed or
 * OnPurchaseError. When coins are short, a shop popup opens, isWaitingCoinPurchase is set, and the
 * static CoinBuyPopupContent events subscribed in OnEnable drive a retry. ClearPurchaseStatus
 * resets that waiting state after each outcome.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CNBoosterBuyPopupContent : PopupContent
{
	/// <summary>
	/// Result of PurchaseItem: NotEnoughCoin makes PurchaseButtonPressed open the coin shop, and
	/// Error means no purchase was started or the cost type was not one of the handled ones.
	/// </summary>
	private enum PurchaseStatus
	{
		Purchased = 0,
		WaitingForServer = 1,
		NotEnoughCoin = 2,
		Error = 3
	}

	private DataManager dataManager;

	private GameAPI gameAPI;

	private BoosterType boosterType;

	private InGameItem inGameItem;

	private InGameItemCost inGameItemCost;

	/// <summary>
	/// True from the moment the coin shop is opened for a shortfall until ClearPurchaseStatus runs;
	/// it decides whether purchase outcomes update this popup or are passed on to the coin-buy
	/// popups.
	/// </summary>
	private bool isWaitingCoinPurchase;

	/// <summary>
	/// Set only on the hard-coin shortfall path in PurchaseViaCoinPopup.
	/// </summary>
	private CoinBuyPopupContent coinBuyPopup;

	/// <summary>
	/// Assigned in OnCoinPurchaseCompleted once the retried purchase has not returned Error.
	/// </summary>
	private Popup coinBuyInfoPopup;

	private bool isPreBooster;

	/// <summary>
	/// When true, PurchaseItem ignores inGameItemCost and starts a real-currency purchase instead.
	/// </summary>
	private bool useCurrency;

	[Header("Sprites")]
	public List<BoosterSpriteItem> boosterSprites;

	[Header("Linked Objects")]
	public TextMeshPro descLabel;

	public ItemBuyPopupIcon icon;

	public StandardButton continueButton;

	public Sprite hardCoin;

	public Sprite rmbCoin;

	public GameObject specialIcon;

	public SpriteRenderer priceIcon;

	public TextMeshPro priceLabel;

	private QuickItem quickItem;

	public bool isDiscount;

	[Header("Old Purchase Components")]
	public GameObject twoChoise;

	public GameObject oneChoise;

	public StandardButton oneMsgPurchaseButton;

	public StandardButton msgPurchaseButton;

	public StandardButton quickPurchaseButton;

	public GameObject bonusObj;

	public TextMeshPro bonusLable;

	public TextMeshPro bonusCountLable;

	[Header("Purchase Components")]
	public GameObject PurchaseComponent;

	public GameObject HardCoinPurchaseComponent;

	public GameObject RMBPurchaseComponent;

	public GameObject iOSPurchaseComponent;

	public GameObject androidPurchaseComponent;

	public StandardButton hardCoinPurchaseButton;

	public StandardButton iOSPurchaseButton;

	public TextMeshPro hardCoinPayLabel;

	public TextMeshPro iOSPayLabel;

	[Header("Android Purchase Components")]
	public GameObject componentCarriers;

	public GameObject componentChannel;

	public GameObject componentCarriersAndChannel;

	public TextMeshPro componentCarriersLabel;

	public TextMeshPro componentChannelLabel;

	public TextMeshPro componentCCCarriersLabel;

	public TextMeshPro componentCCChannelLabel;

	public GameObject ChannelBonus;

	public TextMeshPro ChannelBonusTitle;

	public TextMeshPro ChannelBonusNum;

	public GameObject CCChannelBonus;

	public TextMeshPro CCChannelBonusTitle;

	public TextMeshPro CCChannelBonusNum;

	/// <summary>
	/// Route last chosen in On_ButtonUp; OnPurchaseSucceed adds the bonus to the badge only when
	/// this is channel.
	/// </summary>
	private PayType payType = PayType.channel;

	/// <summary>
	/// Decides which purchase component SetPurchaseButtonView shows; Init overwrites it with
	/// Currency before that call.
	/// </summary>
	private CoinType coinType = CoinType.Hard;

	/// <summary>
	/// SKU price for the current discount state, passed to SetPurchaseComponentsShow to decide
	/// which pay routes appear.
	/// </summary>
	private float boosterPrice;

	protected virtual void Awake()
	{
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;
	}

	public void Init(BoosterType type, bool anIsPreBooster, bool useSpecialOffer = false, bool aUseCurrency = false)
	{
		// Fetched here as well as in Awake, so Init does not depend on Awake having run first.
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;
		specialIcon.SetActive(false);
		boosterType = type;
		quickItem = dataManager.GetQuickItem(boosterType);
		// Copied from the quick item; it selects the discounted SKU price and whether the special
		// icon is shown.
		isDiscount = quickItem.isOnDiscount;
		isPreBooster = anIsPreBooster;
		useCurrency = aUseCurrency;
		
		inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
		InGameItemSettings settings = inGameItem.settings;
		// This cost decides the hard-coin or soft-coin branch in PurchaseItem and the item count
		// granted on those paths.
		inGameItemCost = (useSpecialOffer ? settings.specialCost : settings.cost);
		popup.SetTitleText(Booster.GetLocalizedName(type));
		SetDescription(Booster.GetLocalizedInfo(type));
		icon.SetIcon(BoosterSpriteItem.GetSprite(boosterSprites, type));
		icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, quickItem.settings.itemCount));
		// Hides the continue button and shows PurchaseComponent.
		SetButtonVisibility(true, false);
		SetPurchaseButton(type);

		// Same SKU lookup that SetPurchaseButton uses for the price label.
		boosterPrice = IAPSettings.GetSettings(type.ToString ()).GetSKUSettings (isDiscount).price;

		// Forces the currency layout, so the hard-coin component is hidden whatever inGameItemCost
		// says.
		coinType = CoinType.Currency;
		SetPurchaseButtonView();
		ShowBonus ();

		LogEvent("Open");

		priceIcon.sprite = rmbCoin;

		// For example, a bonus of 2 shows the bonus object with the label "2"; a bonus of 0 hides
		// it.
		if (quickItem.settings.bouns > 0) {
			bonusObj.SetActive (true);
			bonusLable.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/BONUS_STRING_MORE");
			bonusCountLable.text = quickItem.settings.bouns.ToString();
		} else {
			bonusObj.SetActive (false);
		}
	}

	/// <summary>
	/// Runs after SetPurchaseButtonView, whose InBonusUI always turns both bonus objects on; here
	/// they are hidden again when the bonus is zero.
	/// </summary>
	private void ShowBonus()
	{
		if (quickItem.settings.bouns > 0) {
			ChannelBonus.SetActive (true);
			CCChannelBonus.SetActive (true);
		} else {
			ChannelBonus.SetActive (false);
			CCChannelBonus.SetActive (false);
		}
	}

	/// <summary>
	/// Swaps the purchase buttons for a green continue button named "Purchase_Complete", which
	/// On_ButtonUp handles by closing the popup.
	/// </summary>
	private void ShowPurchaseCompleteContent()
	{
		popup.SetTitleText(Booster.GetLocalizedName(boosterType));
		SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
		SetButtonVisibility(false, true);
		SetStandardButton(StandardButton.ButtonType.Green, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE"), "Purchase_Complete");
	}

	private void SetDescription(string text)
	{
		descLabel.text = text;
	}

	private void SetPurchaseButton(BoosterType type, string text = null)
	{
		specialIcon.SetActive(isDiscount);
		// For example, a price of 6 is shown as "6.00".
		priceLabel.text = IAPSettings.GetSettings(type.ToString()).GetSKUSettings(isDiscount).price.ToString("0.00");
	}

	private void SetStandardButton(StandardButton.ButtonType buttonType, string text, string buttonName)
	{
		continueButton.SetButtonType(buttonType);
		continueButton.SetText(text);
		continueButton.buttonName = buttonName;
	}

	/// <summary>
	/// Only the continue-only case moves the button, setting its world x to 0; the other cases
	/// leave its position unchanged.
	/// </summary>
	private void SetButtonVisibility(bool purchaseBtnVisible, bool standardBtnVisible)
	{
		if (purchaseBtnVisible && !standardBtnVisible)
		{
		}
		else if (!purchaseBtnVisible && standardBtnVisible)
		{
			Vector3 position = continueButton.transform.position;
			position.x = 0f;
			continueButton.transform.position = position;
		}
		else if (purchaseBtnVisible && standardBtnVisible)
		{
		}
		continueButtonSetActive(standardBtnVisible);
	}

	/// <summary>
	/// The continue button and PurchaseComponent are always shown one at a time, never together.
	/// </summary>
	private void continueButtonSetActive(bool showIndex)
	{
		continueButton.gameObject.SetActive(showIndex);
		PurchaseComponent.SetActive(!showIndex);
	}

	/// <summary>
	/// Only NotEnoughCoin needs handling here; every other status is already dealt with inside
	/// PurchaseItem or its callbacks.
	/// </summary>
	private void PurchaseButtonPressed(PayType type)
	{
		CNBoosterBuyPopupContent.PurchaseStatus purchaseStatus = PurchaseItem (type);

		if (purchaseStatus == CNBoosterBuyPopupContent.PurchaseStatus.NotEnoughCoin)
		{
			PurchaseViaCoinPopup();
		}
		LogEvent("Select");
	}

	private CNBoosterBuyPopupContent.PurchaseStatus PurchaseItem(PayType type)
	{
		bool currencyDiscount = false;
		if (useCurrency)
		{
			Debug.Log (">>>>>>>>>>>>>>>>>>>>RMB Buy Booster: " + boosterType.ToString());
			// Uses the quick item's count and the chosen pay type; a false return means nothing
			// started, so the error path runs at once and Error is returned.
			bool currencyPurchaseStarted = gameAPI.BuyBoosterWithCurrency(boosterType.ToString (), quickItem.settings.itemCount, type, currencyDiscount, OnCurrencyPurchaseComplete);
			if (!currencyPurchaseStarted)
			{
				OnPurchaseError();
			}
			return (!currencyPurchaseStarted) ? CNBoosterBuyPopupContent.PurchaseStatus.Error : CNBoosterBuyPopupContent.PurchaseStatus.WaitingForServer;
		}
		// Hard coins are checked locally first: with a cost of 30 and 25 coins held, NotEnoughCoin
		// is returned and the server is never called.
		if (inGameItemCost.coinType == CoinType.Hard)
		{
			if (inGameItemCost.cost <= dataManager.hardCoin)
			{
				bool hardCoinPurchaseStarted = gameAPI.BuyBoosterWithHardCoins(boosterType, inGameItemCost.itemCount, inGameItemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
				if (!hardCoinPurchaseStarted)
				{
					OnPurchaseError();
				}
				return (!hardCoinPurchaseStarted) ? CNBoosterBuyPopupContent.PurchaseStatus.Error : CNBoosterBuyPopupContent.PurchaseStatus.WaitingForServer;
			}
			return CNBoosterBuyPopupContent.PurchaseStatus.NotEnoughCoin;
		}
		if (inGameItemCost.coinType == CoinType.Soft)
		{
			// Soft coins are settled locally, which deducts the cost, adds the items and calls
			// OnPurchaseSucceed before returning, so the status is Purchased rather than
			// WaitingForServer.
			if (inGameItemCost.cost <= dataManager.softCoin)
			{
				gameAPI.BoughtBoosterWithSoftCoins(boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost);
				dataManager.softCoin -= inGameItemCost.cost;
				dataManager.ChangeInGameItemCount(inGameItem, inGameItemCost.itemCount);
				OnPurchaseSucceed();
				return CNBoosterBuyPopupContent.PurchaseStatus.Purchased;
			}
			return CNBoosterBuyPopupContent.PurchaseStatus.NotEnoughCoin;
		}
		// Reached for any coin type other than Hard or Soft.
		return CNBoosterBuyPopupContent.PurchaseStatus.Error;
	}
		
	/// <summary>
	/// A hard-coin shortfall opens the HardCoin tab and marks the coin popup as having an item
	/// waiting; any other shortfall opens the Prop tab and listens for its drag event. In both
	/// cases the shop is set as this popup's next popup before this one closes.
	/// </summary>
	private void PurchaseViaCoinPopup()
	{
		if (inGameItemCost.coinType == CoinType.Hard)
		{
			Popup popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);
			coinBuyPopup = (CoinBuyPopupContent)popup.content;
			coinBuyPopup.ItemWaitingForCoinPurchase();
			this.popup.SetNextPopup(popup);
			this.popup.Close(false, true);
			isWaitingCoinPurchase = true;
		}
		else
		{
			Popup popup2 = PopupManager.ShowCNShopTab(CNShopTab.Prop);
			CNShopContent cnShopContent = popup2.content as CNShopContent;
			cnShopContent.OnDragContent += OnDragContent;
			this.popup.SetNextPopup(popup2);
			this.popup.Close(false, true);
			isWaitingCoinPurchase = true;
		}
	}

	/// <summary>
	/// When the shop reports a popup other than this one, this popup is set as that popup's next
	/// popup.
	/// </summary>
	private void OnDragContent(Popup argPopup)
	{
		if (argPopup != popup)
		{
			argPopup.SetNextPopup(popup);
		}
	}

	/// <summary>
	/// The result object is only logged; success goes to OnPurchaseSucceed, and failure goes to
	/// OnPurchaseFailed with an HTResult built from 404.
	/// </summary>
	private void OnCurrencyPurchaseComplete(bool success, PurchaseCallBackVO reslut)
	{
		if (reslut != null) {
			Debug.LogError ("OnPurchaseComplete---" + reslut.status.ToString ());
		}

		if (success) {
			OnPurchaseSucceed ();
		} else {
			OnPurchaseFailed (new GameAPI.HTResult (404));
		}
	}
		
	/// <summary>
	/// Adapts the GameAPI callback signature; both arguments are ignored.
	/// </summary>
	private void OnPurchaseSucceed(GameAPI.HTResult result, BoosterType type)
	{
		OnPurchaseSucceed();
	}

	private void OnPurchaseSucceed(GameAPI.HTResult result)
	{
		OnPurchaseSucceed();
	}

	/// <summary>
	/// With the channel route, an item count of 3 and a bonus of 1 give a badge of 4; other routes
	/// show 3. The discount flag is cleared on the shared quick item.
	/// </summary>
	private void OnPurchaseSucceed()
	{
		if (payType == PayType.channel) {
			icon.SetBadge (new IconBadgeSettings (IconBadgeType.ItemCount, quickItem.settings.itemCount + quickItem.settings.bouns));
		} else {
			icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, quickItem.settings.itemCount));
		}
		quickItem.isOnDiscount = false;
		// Outside a coin-shop flow this popup shows its completion view; inside one, the item is
		// added to the info popup's list and this popup is destroyed.
		if (!isWaitingCoinPurchase)
		{
			ShowPurchaseCompleteContent();
		}
		else
		{
			if (coinBuyPopup != null)
			{
				IconBadgeSettings bagdge = new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount);
				((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(Booster.GetLocalizedName(boosterType), BoosterSpriteItem.GetSprite(boosterSprites, boosterType), bagdge, true);
				coinBuyPopup.ItemPurchaseSuccessfuly();
			}
			popup.Destroy();
		}
		ClearPurchaseStatus();
		LogEvent("PurchaseComplete");
	}

	private void OnPurchaseFailed(GameAPI.HTResult result, BoosterType type)
	{
		OnPurchaseFailed(result);
	}

	/// <summary>
	/// Outside a coin-shop flow an error popup is shown; inside one, the info popup is chained back
	/// to this popup and the coin popup is told the item failed.
	/// </summary>
	private void OnPurchaseFailed(GameAPI.HTResult result)
	{
		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else if (coinBuyPopup != null)
		{
			if (coinBuyInfoPopup != null)
			{
				coinBuyInfoPopup.SetNextPopup(popup);
			}
			coinBuyPopup.ItemPurchaseFailed();
		}
		ClearPurchaseStatus();
		LogEvent("PurchaseFail");
	}

	/// <summary>
	/// Reached when a purchase could not even start; each coin-buy popup is checked on its own with
	/// Unity's object truthiness.
	/// </summary>
	private void OnPurchaseError()
	{
		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else
		{
			if (coinBuyPopup)
			{
				coinBuyPopup.ItemPurchaseFailed();
			}
			if (coinBuyInfoPopup)
			{
				coinBuyInfoPopup.SetNextPopup(popup);
			}
		}
		ClearPurchaseStatus();
		LogEvent("PurchaseError");
	}

	/// <summary>
	/// Runs after every outcome, so a later purchase starts from the non-waiting state.
	/// </summary>
	private void ClearPurchaseStatus()
	{
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}

	/// <summary>
	/// Static event handler: once coins are bought, the purchase is retried with the channel pay
	/// type, and the info popup is kept unless the retry returns Error.
	/// </summary>
	public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
	{
		CNBoosterBuyPopupContent.PurchaseStatus purchaseStatus = PurchaseItem(PayType.channel);
		if (purchaseStatus != CNBoosterBuyPopupContent.PurchaseStatus.Error)
		{
			coinBuyInfoPopup = infoPopup;
		}
	}

	public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
	{
		// Chains the coin popup back to this popup.
		coinPopup.SetNextPopup(popup);
	}

	public void OnCoinPurchaseCanceled(Popup coinPopup)
	{
		// Clears the waiting state, then returns to this popup unless the canceled popup is this
		// one.
		ClearPurchaseStatus();
		if (coinPopup != popup)
		{
			coinPopup.SetNextPopup(popup);
		}
	}

	private void ShowErrorPopup()
	{
		Popup popup = PopupManager.CreateError();
		popup.Show(true);
	}

	/// <summary>
	/// "Msg Purchase" and "Carriers Button" both map to carriers, "Quick Purchase" and "Channel
	/// Button" both map to channel, and the hard-coin button uses unknow.
	/// </summary>
	public void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;
		switch (buttonName)
		{
			case "Msg Purchase":
				payType = PayType.carriers;
				PurchaseButtonPressed(PayType.carriers);
				break;
			case "Quick Purchase":
			{
				payType = PayType.channel;
				PurchaseButtonPressed (PayType.channel);
				break;
			}
	        case "Purchase_Complete":
				popup.Close(true, true);
				break;
			
			case "Hard Coin Purchase Button":
				payType = PayType.unknow;
				PurchaseButtonPressed (payType);
				break;

			case "iOS Purchase Button":
				payType = PayType.appStore;
				PurchaseButtonPressed(payType);
				break;
			
			case "Carriers Button":
				payType = PayType.carriers;
				PurchaseButtonPressed(payType);
				break;

			case "Channel Button":
				payType = PayType.channel;
				PurchaseButtonPressed(payType);
				break;

			default:
				break;
	    }
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}

	private void LogEvent(string eventName)
	{
	}
	
	
	/// <summary>
	/// The events are static, so each enabled instance gets every coin-purchase event; they are
	/// removed in both OnDisable and OnDestroy.
	/// </summary>
	private void OnEnable()
	{
		CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
	}

	private void OnDisable()
	{
		UnregisterEvents();
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
	}
		

	/// <summary>
	/// Sets the labels and turns every button on, then narrows: Hard shows only the hard-coin
	/// component, while Currency shows the platform component and a price-based subset of routes.
	/// </summary>
	private void SetPurchaseButtonView() {
		hardCoinPayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_NOW");
		iOSPayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_NOW");
		InitPurchaseButtonLabel ();

		SetAllButtonActive (true);
		HardCoinPurchaseComponent.gameObject.SetActive (coinType == CoinType.Hard);
		RMBPurchaseComponent.gameObject.SetActive (coinType == CoinType.Currency);
		if (coinType == CoinType.Hard) {
			return;
		}

		// Fixed to "ANDROID", so the iOS component is hidden and SetPurchaseComponentsShow always
		// runs on the currency path.
		string platformName = "ANDROID";
		if (coinType == CoinType.Currency) {
			iOSPurchaseComponent.gameObject.SetActive(platformName == "IOS");
			androidPurchaseComponent.gameObject.SetActive(platformName == "ANDROID");
			if (platformName == "IOS") {
				return;
			}
			SetPurchaseComponentsShow (boosterPrice);
		} else {
			// For any other coin type every purchase button is hidden.
			SetAllButtonActive (false);
		}
	}

	private void SetAllButtonActive(bool index) {
		hardCoinPurchaseButton.gameObject.SetActive (index);
		iOSPurchaseButton.gameObject.SetActive (index);

		SetPurchaseComponentActive (index);
	}

	private void SetPurchaseComponentActive(bool activeIndex) {
		componentCarriers.SetActive (activeIndex);
		componentChannel.SetActive (activeIndex);
		componentCarriersAndChannel.SetActive (activeIndex);
	}

	/// <summary>
	/// Fills the labels for both the single-route layouts and the combined carriers-and-channel
	/// layout.
	/// </summary>
	private void InitPurchaseButtonLabel () {
		componentCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_MES");
		componentChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_THIRD");
		componentCCCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_MES");
		componentCCChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/PAY_THIRD");
		InBonusUI ();
	}

	/// <summary>
	/// Turns both bonus objects on unconditionally; ShowBonus later hides them when the bonus is
	/// zero.
	/// </summary>
	private void InBonusUI() {
		ChannelBonus.SetActive (true);
		CCChannelBonus.SetActive (true);
		ChannelBonusNum.text = quickItem.settings.bouns.ToString();
		CCChannelBonusNum.text = quickItem.settings.bouns.ToString();
		ChannelBonusTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/BONUS_STRING_MORE");
		CCChannelBonusTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("STORE/BONUS_STRING_MORE");
	}

	/// <summary>
	/// If CNUIShowHelper says the price is not shown, every route is hidden. Otherwise the state
	/// shows at most one of the three components: ShowMainChannelCarriersBtn gives the same result
	/// as ShowCarriersBtn, and ShowNone and ShowIOSPurchaseBtn hide all three.
	/// </summary>
	private void SetPurchaseComponentsShow(float cost) {
		bool isShow = CNUIShowHelper.IsPurchaseItemShow(cost);
		if (!isShow) {
			SetPurchaseComponentActive (false);
			return;
		}

		HardCoinBuyButtonShowState showState = CNUIShowHelper.GetShowPurchaseButtonState(cost);
		switch (showState) {
		case HardCoinBuyButtonShowState.ShowNone:
			SetPurchaseComponentActive (false);
			break;

		case HardCoinBuyButtonShowState.ShowCarriersBtn:
			componentCarriers.SetActive (true);
			componentChannel.SetActive (false);
			componentCarriersAndChannel.SetActive (false);
			break;

		case HardCoinBuyButtonShowState.ShowChannelBtn:
			componentCarriers.SetActive (false);
			componentChannel.SetActive (true);
			componentCarriersAndChannel.SetActive (false);
			break;

		case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
			componentCarriers.SetActive (false);
			componentChannel.SetActive (false);
			componentCarriersAndChannel.SetActive (true);
			break;

		case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
			componentCarriers.SetActive (true);
			componentChannel.SetActive (false);
			componentCarriersAndChannel.SetActive (false);
			break;

		case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
			SetPurchaseComponentActive (false);
			break;
		default:
			break;
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		base.OnButtonStatusChanged(enabled);
		// Enables or disables every child Button after the base handling.
		Button[] buttons = GetComponentsInChildren<Button>();
		foreach (Button button in buttons)
		{
			button.SetActive(enabled);
		}
	}
}
