/*
 * Builds a hard-coin purchase row with two purchase buttons, a carrier one and a channel one. Both
 * buttons get the same coin key and this object as receiver. Init sets localized button labels and
 * copies the indexed settings into a CoinBuyPopupItemVO. It then fills the icon, the amount with a
 * currency icon placed after it, the badge, the bonus and the price. SetButtonPositionWithState
 * decides from outside which buttons and bonus are visible. On a press, the button's name decides
 * the carrier flag passed to onItemButtonClick, and a channel press also sets a flag on
 * CNShopDataManager. Badge events re-run SetOtherComponent while the row is enabled.
 */
using UnityEngine;
using System;

public class CNCoinBuyPopupItemAndroid : MonoBehaviour
{
    private HardCoinBuySettings coinItemSetting;
    
    public System.Action<int, string, bool>	onItemButtonClick;
    public static readonly string			notAvailableString = "N/A";				

	private	CoinBuyPopupItemVO				itemDataVO = new CoinBuyPopupItemVO();
    private string _coinKey;
    private string _hardCoinCost;				// price of the package. ready to pass to platform

	[Header ("Linked Objects")]
	public SpriteRenderer					icon;			// 硬币icon
	public TMPro.TextMeshPro				countLabel;		// 硬币数量
	public SpriteRenderer					countCurrencyIcon;
	public StandardButton					purchaseButtonCarrires;	// 购买硬币按钮 - ios
	public StandardButton					purchaseButtonChannel;	// 购买硬币按钮 - channel
	public GameObject						rmbPriceLabel;	// for rebirt the position of symbol and label
	public SpriteRenderer					currencyIcon;	// 按钮上货币的符号
	public SpriteRenderer					priceLabelBg;
	public TMPro.TextMeshPro				priceBroad;		// 硬币价格展示
	public TMPro.TextMeshPro				carrirePayLabel;// 特殊的Label 点击进入channelPay界面的按钮
	public TMPro.TextMeshPro				channelPayLabel;// 特殊的Label 点击进入channelPay界面的Channel按钮
	public CNHardCoinBadge					coinBadge;		// cutoff等 特殊标签
	public CNBonusCoin						bonusCoin;		// bonus
	public CNShopSpriteLib					spriteLib;

	#region Properties
    public string hardCoinCost {
        get {
            // this price string also passed to platform
            return _hardCoinCost;
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// set as a hard coin button
    /// </summary>
    /// <param name="index">Index.</param>
    public void Init(int index)
    {
		// Labels are filled from localization terms on every Init, before the settings lookup.
		carrirePayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
		channelPayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        // index must be valid for hardCoinBuySettings. The VO must be complete before
        // SetAsHardCoin, which reads it.
        coinItemSetting = DataManager.Instance.hardCoinBuySettings[index];
        itemDataVO.itemIndex = index;
        itemDataVO.itemName = coinItemSetting.name;
        itemDataVO.itemIsDiscount = coinItemSetting.isDiscount;
        itemDataVO.itemSpriteLib = spriteLib;

        itemDataVO.spriteName = coinItemSetting.sprite;
        itemDataVO.amount = coinItemSetting.amount;
        itemDataVO.coinKey = coinItemSetting.id;
        itemDataVO.container = gameObject;
        itemDataVO.coinBadgeShowIndex = coinItemSetting.useBadge;
        itemDataVO.bonusCoinNumber = coinItemSetting.bonus;

        SetAsHardCoin();
        SetOtherComponent();
        UpdatePurchaseButton();
    }
    
    /// <summary>
    /// set as a hard coin button
    /// </summary>
    public void SetAsHardCoin()
    {
        _coinKey = itemDataVO.coinKey;
        
        icon.sprite = itemDataVO.sprite;
        // Goes through SetCountLabelShow, so the small currency icon is repositioned after the new
        // amount text.
        SetCountLabelShow(itemDataVO.amount.ToString());
        
		// enble the Carriers button
        purchaseButtonCarrires.gameObject.SetActive(true);
        purchaseButtonCarrires.buttonName = itemDataVO.coinKey;

		purchaseButtonCarrires.useBroadcast = true;
		purchaseButtonCarrires.receiverGameObject = itemDataVO.container;

		// enble the Channel button
		purchaseButtonChannel.gameObject.SetActive(true);
		purchaseButtonChannel.buttonName = itemDataVO.coinKey;
		
		purchaseButtonChannel.useBroadcast = true;
		purchaseButtonChannel.receiverGameObject = itemDataVO.container;

		// Also called again by UpdatePurchaseButton at the end of Init.
		SetHardCoinCost();
 	}

	public void SetButtonPositionWithState(HardCoinBuyButtonShowState buttonShowState)
	{
		// The bonus is visible only in the ShowChannelBtn and ShowBothCarriersChannelBtn states.
		// This overrides the bonus > 0 choice made by SetOtherComponent until the next badge event
		// re-applies that choice.
		bonusCoin.gameObject.SetActive (buttonShowState == HardCoinBuyButtonShowState.ShowChannelBtn || buttonShowState == HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn);
		// ShowNone and ShowIOSPurchaseBtn hide both buttons. ShowCarriersBtn and
		// ShowMainChannelCarriersBtn show only the carrier button. ShowChannelBtn shows only the
		// channel button. Both-buttons mode shows both without moving them. Any other value
		// changes only the bonus.
		switch (buttonShowState) {
		case HardCoinBuyButtonShowState.ShowNone:
			SetChannelCarriesButtonActive(false);
			break;
		case HardCoinBuyButtonShowState.ShowCarriersBtn:
			JustShowCarriersBtn();
			break;
		case HardCoinBuyButtonShowState.ShowChannelBtn:
			JustShowChannelBtn();
			break;
		case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
			SetChannelCarriesButtonActive(true);
			break;
		case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
			JustShowCarriersBtn();
			break;	
		case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
			SetChannelCarriesButtonActive(false);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Both offsets are zero, so the only change to position is the carrier button's local y, set
	/// to 0 with x and z kept.
	/// </summary>
	void JustShowCarriersBtn()
	{
		purchaseButtonCarrires.gameObject.SetActive (true);
		purchaseButtonChannel.gameObject.SetActive (false);
		float offset_x = 0f;
		float offset_z = 0f;
		float tmp_x = purchaseButtonCarrires.transform.localPosition.x + offset_x;
		float tmp_y = 0f;
		float tmp_z = purchaseButtonCarrires.transform.localPosition.z + offset_z;
		purchaseButtonCarrires.transform.localPosition = new Vector3(tmp_x, tmp_y, tmp_z);

	}

	/// <summary>
	/// Same as the carrier case, but for the channel button: it is shown alone and its local y is
	/// set to 0.
	/// </summary>
	void JustShowChannelBtn()
	{
		purchaseButtonCarrires.gameObject.SetActive (false);
		purchaseButtonChannel.gameObject.SetActive (true);
		float offset_x = 0f;
		float offset_z = 0f;
		float tmp_x = purchaseButtonChannel.transform.localPosition.x + offset_x;
		float tmp_y = 0f;
		float tmp_z = purchaseButtonChannel.transform.localPosition.z + offset_z;
		purchaseButtonChannel.transform.localPosition = new Vector3(tmp_x, tmp_y, tmp_z);
	}

	/// <summary>
	/// Toggles both buttons together and leaves their positions unchanged.
	/// </summary>
	void SetChannelCarriesButtonActive(bool activeIndex)
	{
		purchaseButtonCarrires.gameObject.SetActive (activeIndex);
		purchaseButtonChannel.gameObject.SetActive (activeIndex);
	}

	void SetOtherComponent()
	{
		coinBadge.gameObject.SetActive(itemDataVO.coinBadgeShowIndex);
		coinBadge.Init("STORE/BADGES/MOST_POPULAR");
		bonusCoin.gameObject.SetActive(itemDataVO.bonusCoinNumber > 0);

		// This row uses a different bonus term from the single-button row.
		string showBonusTips = "STORE/BONUS_STRING_MORE";


		// The bonus is initialised even when hidden, so it already has its text if a state later
		// shows it.
		bonusCoin.Init(itemDataVO.bonusCoinNumber, showBonusTips);
	}
	
    // set price text
    public void SetHardCoinCost()
    {
        
		string skuName		= itemDataVO.itemName;
		bool isDiscount		= itemDataVO.itemIsDiscount;
        string priceString = string.Empty;
		
		// Looks up the SKU by item name and selects the discounted or regular entry by
		// itemIsDiscount.
		SKUSettings skuSetting = IAPSettings.GetSettings(skuName).GetSKUSettings(isDiscount);
		if (skuSetting != null)
		{
			// "#0.00" yields at least one integer digit and two decimals. For example, 12 gives
			// "12.00".
			priceString = skuSetting.price.ToString("#0.00");
		} else {
			priceString = notAvailableString;
		}
		
		SetPurchaseButtonShow(priceString);
        _hardCoinCost = priceString;
    }
	
	void SetPurchaseButtonShow(string argPriceStr)
	{
		if(argPriceStr != notAvailableString){
			Vector3 pos = rmbPriceLabel.transform.localPosition;
			float posX = pos.x;
			float posY = pos.y;
			float posZ = pos.z;
			rmbPriceLabel.transform.localPosition = new Vector3(posX, posY, posZ);
		}

		// The currency symbol is hidden when the price is "N/A".
		currencyIcon.gameObject.SetActive(argPriceStr != notAvailableString);
		Vector3 symbolPos = currencyIcon.transform.localPosition;
		Vector3 basePos = priceBroad.transform.localPosition;
		// This is measured before the text is replaced, so it is the width of the label's previous
		// text.
		float priceWidth = Duello.Utils.GetTextWidth(priceBroad, true);
		priceBroad.text = argPriceStr;
		float left = -0.08F;
		float top = 0.01F;
		float padding = 0F;
		float x, y, z;
		// The symbol goes left of the centred price. With base x 0.4 and width 0.2, x = 0.4 - 0.1
		// - 0.08 = 0.22, and y is raised by 0.01.
		x = basePos.x - priceWidth/2F + left;
		y = basePos.y + top;
		z = basePos.z + padding;
		currencyIcon.transform.localPosition = new Vector3(x, y, z);
	}

	/// <summary>
	/// The text is set before measuring, so the icon follows the new amount. With base x 0 and
	/// width 0.3, the icon x = 0 + 0.15 + 0.09 = 0.24, and y is lowered by 0.01. An empty string
	/// hides the icon.
	/// </summary>
	void SetCountLabelShow(string argCountStr)
	{
		countLabel.text = argCountStr;
		countCurrencyIcon.gameObject.SetActive (argCountStr != string.Empty);
		Vector3 symbolPos = countCurrencyIcon.transform.localPosition;
		Vector3 basePos = countLabel.transform.localPosition;
		float labelWidth = Duello.Utils.GetTextWidth(countLabel, true);
		float left = 0.09F;
		float top = -0.01F;
		float padding = 0F;
		float x, y, z;
		x = basePos.x + labelWidth/2F + left;
		y = basePos.y + top;
		z = basePos.z + padding;
		countCurrencyIcon.transform.localPosition = new Vector3(x, y, z);
	}
	#endregion

    #region Private Methods
    void On_ButtonUp(Button button)
    {
		if (onItemButtonClick != null) {
			bool isUsingCarriers = false;
			// The name is matched against the two literal strings. Any other name leaves
			// isUsingCarriers false and sets no flag.
			switch(button.name){
			case "Purchase Button Carrires":
				isUsingCarriers = true;
				break;
			case "Purchase Button Channel":
				isUsingCarriers = false;
				// Set before the callback runs so the handler can read it. It is never cleared
				// here.
				CNShopDataManager.Instance.isAndroidHardCoinBuyWithBonus = true;
				break;
			default:
				break;
			}
			// The price string is whatever SetHardCoinCost last stored, possibly "N/A".
			onItemButtonClick (itemDataVO.itemIndex, this.hardCoinCost, isUsingCarriers);
		} else {
            Debug.LogError("Item Do Not Exist Now!!!!!!!!!!");
        }
    }

    #endregion

	/// <summary>
	/// Recomputes only the price and its layout.
	/// </summary>
	public void UpdatePurchaseButton()
	{
		SetHardCoinCost();
	}

	/// <summary>
	/// Runs on each store-badge change event. It re-applies badge and bonus from the VO, ignoring
	/// the state last given to SetButtonPositionWithState.
	/// </summary>
	void UpdateCutOffMark()
	{
		SetOtherComponent();
	}

	#region View Lifecycle
	
	/// <summary>
	/// The subscription lasts only while enabled. Both OnDisable and OnDestroy remove it, which is
	/// harmless when it is already gone.
	/// </summary>
	protected virtual void OnEnable()
	{
		SubscribeEvents();
	}
	
	protected virtual void OnDisable()
	{
		UnsubscribeEvents();
	}
	
	protected virtual void OnDestroy()
	{
		UnsubscribeEvents();
	}
	
	
	#region Events
	
	protected virtual void SubscribeEvents()
	{
		GSEventManager.OnStoreBadgesChanged += UpdateCutOffMark;
	}
	
	protected virtual void UnsubscribeEvents()
	{
		GSEventManager.OnStoreBadgesChanged -= UpdateCutOffMark;
	}
	#endregion
	
	#endregion

}
