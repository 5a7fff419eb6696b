/*
 * Holds one purchase request: the IAP settings, the SKU picked by the discount flag, the pay type,
 * a receipt filled in later and the completion callback. productId and price read from that SKU
 * and fall back to an empty string and 0 when no settings were given.
 */
using System;


public class PurchaseAction
{
	public string receipt;

	public IAPSettings settings;
	SKUSettings _sku;
	public bool isDiscount = false;
	public PayType payType;

	public Action<bool,PurchaseCallBackVO> completeCB;
	public PurchaseAction(IAPSettings aSettings,bool isDiscount = false)
	{
		this.isDiscount = isDiscount;
		if (aSettings != null) {
			settings = aSettings;
			_sku = aSettings.GetSKUSettings (isDiscount);
		}
	}

	public string productId{
		get{ 
			if (_sku != null) {
				return _sku.skuId;
			}
			return string.Empty;
		}
	}

	public float price{
		get{ 
			if (_sku != null) {
				return _sku.price;
			}
			return 0f;
		}
	}
}
