/*
 * Builds one hard-coin purchase row. Init copies the indexed HardCoinBuySettings entry into a
 * CoinBuyPopupItemVO, then fills the icon, amount, badge, bonus and price from that VO. The price
 * comes from the IAPSettings SKU entry, formatted with two decimals, or "N/A" when there is none;
 * the same string is kept as hardCoinCost and passed to onItemButtonClick when On_ButtonUp runs.
 * While the row is enabled, it re-applies the badge and bonus each time OnStoreBadgesChanged
 * fires.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds per-row data copied from one HardCoinBuySettings entry. sprite resolves spriteName through
/// itemSpriteLib on every read, so itemSpriteLib must be set before sprite is used.
/// </summary>
public class CoinBuyPopupItemVO
{
	public int itemIndex;
	public string itemName;
	public CNShopSpriteLib itemSpriteLib;
	public bool itemIsDiscount;
	
	public string spriteName;
	public int amount;
	public string coinKey;
	public GameObject container;
	public bool coinBadgeShowIndex;
	public int bonusCoinNumber;
	public Sprite sprite {
		get {
			return itemSpriteLib.GetCoinSpriteWithName(spriteName);
		}
	}
}

public class CNCoinBuyPopupItem : MonoBehaviour
{
    private HardCoinBuySettings coinItemSetting;
    
    public System.Action<int, string, bool>	onItemButtonClick;
    /// <summary>
    /// Price text used when no SKU settings are found. SetPurchaseButtonShow compares against it to
    /// decide whether to show the currency icon.
    /// </summary>
    public static readonly string			notAvailableString = "N/A";				

	private	CoinBuyPopupItemVO				itemDataVO = new CoinBuyPopupItemVO();
    private string _coinKey;
    private string _hardCoinCost;				// price of the package. ready to pass to platform

	[Header ("Linked Objects")]

	public SpriteRenderer					icon;			// 硬币icon
	public TMPro.TextMeshPro				countLabel;		// 硬币数量
	public StandardButton					purchaseButton;	// 购买硬币按钮 - ios
	public GameObject						symbolAndLabel;	// for rebirt the position of symbol and label
	public SpriteRenderer					currencyIcon;	// 按钮上货币的符号
	public TMPro.TextMeshPro				priceLabel;		// 硬币价格展示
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
        // index must be a valid position in hardCoinBuySettings. All VO fields below have to be
        // filled before SetAsHardCoin runs, because it reads them.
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

        // SetAsHardCoin already calls SetHardCoinCost, and UpdatePurchaseButton calls it again, so
        // the price is computed and laid out twice during Init.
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
        countLabel.text = itemDataVO.amount.ToString();
        
        purchaseButton.gameObject.SetActive(true);
        // The button is named after the coin key. Its events go to this row's GameObject, set as
        // receiver below.
        purchaseButton.buttonName = itemDataVO.coinKey;
        
        SetHardCoinCost();
        
        purchaseButton.useBroadcast = true;
        purchaseButton.receiverGameObject = itemDataVO.container;

	}

	void SetOtherComponent()
	{
		coinBadge.gameObject.SetActive(itemDataVO.coinBadgeShowIndex);
		// The badge is initialised with its localization term even when it is hidden.
		coinBadge.Init("STORE/BADGES/MOST_POPULAR");
		bonusCoin.gameObject.SetActive(itemDataVO.bonusCoinNumber > 0);
		bonusCoin.Init(itemDataVO.bonusCoinNumber, "STORE/BONUS_STRING");
		
		// When there is no bonus line, the count label moves to local y = 0 and keeps x and z. For
		// example, (0.3, 0.12, 0) becomes (0.3, 0, 0).
		if(itemDataVO.bonusCoinNumber <= 0){
			float x = countLabel.transform.localPosition.x;
			float y = 0;
			float z = countLabel.transform.localPosition.z;
		    countLabel.transform.localPosition = new Vector3(x, y, z);
		}
	}
    
    // set price text
    public void SetHardCoinCost()
    {
        
		string skuName		= itemDataVO.itemName;
		bool isDiscount		= itemDataVO.itemIsDiscount;
        string priceString = string.Empty;
		
		// Looks up the SKU by item name, then takes its discounted or regular entry according to
		// itemIsDiscount.
		SKUSettings skuSetting = IAPSettings.GetSettings(skuName).GetSKUSettings(isDiscount);
		if (skuSetting != null)
		{
			// "#0.00" keeps at least one integer digit and two decimals, using the current
			// culture's separator. For example, 6 gives "6.00" and 0.5 gives "0.50".
			priceString = skuSetting.price.ToString("#0.00");
		} else {
			priceString = notAvailableString;
		}

		SetPurchaseButtonShow(priceString);
        // The stored string is exactly what was displayed, "N/A" included, and it is what the
        // click callback receives.
        _hardCoinCost = priceString;
    }

	void SetPurchaseButtonShow(string argPriceStr)
	{
		// With a real price, the symbol-and-label group is pinned at local x = 0.1. With "N/A",
		// its x is left unchanged.
		if(argPriceStr != notAvailableString){
			float posX = 0.1F;
			Vector3 pos = symbolAndLabel.transform.localPosition;
			symbolAndLabel.transform.localPosition = new Vector3(posX, pos.y, pos.z);
		}

		currencyIcon.gameObject.SetActive(argPriceStr != notAvailableString);
		Vector3 symbolPos = currencyIcon.transform.localPosition;
		Vector3 basePos = priceLabel.transform.localPosition;
		// This is measured before the text below is replaced, so the width is that of the label's
		// previous text.
		float priceWidth = Duello.Utils.GetTextWidth(priceLabel, true);
		priceLabel.text = argPriceStr;
		float left = -0.08F;
		float top = 0.01F;
		float padding = 0F;
		float x, y, z;
		// The icon sits left of the centred price text. With base x 0.5 and width 0.4, x = 0.5 -
		// 0.2 - 0.08 = 0.22, and y is raised by 0.01.
		x = basePos.x - priceWidth/2F + left;
		y = basePos.y + top;
		z = basePos.z + padding;
		currencyIcon.transform.localPosition = new Vector3(x, y, z);
	}
	
	#endregion
    #region Private Methods
    void On_ButtonUp(Button button)
    {
        Debug.Log("Unity>>>>>>On_ButtonUp:onItemButtonClick: " + onItemButtonClick);
        if (onItemButtonClick != null)
        {
            // The third argument is always false for this row, since it has only one purchase
            // button.
            onItemButtonClick(itemDataVO.itemIndex, this.hardCoinCost, false);
        }
        else
        {
            Debug.LogError("Item Do Not Exist Now!!!!!!!!!!");
        }
    }

    #endregion

	/// <summary>
	/// Recomputes only the price and its layout. Badge and bonus are left untouched.
	/// </summary>
	public void UpdatePurchaseButton()
	{
		SetHardCoinCost();
	}

	/// <summary>
	/// Runs on every store-badge change event and re-applies badge and bonus visibility, including
	/// the count label's y reset.
	/// </summary>
	void UpdateCutOffMark()
	{
		SetOtherComponent();
	}

	#region View Lifecycle

	/// <summary>
	/// The badge event is subscribed only while the row is enabled. OnDisable and OnDestroy both
	/// remove the handler, and removing an absent delegate leaves the event unchanged.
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
