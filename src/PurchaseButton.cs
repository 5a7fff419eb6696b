using UnityEngine;
using TMPro;

/// <summary>
/// A button that shows a price next to the icon of its coin type (hard coin, soft coin or RMB),
/// with an optional text above it.
/// </summary>
public class PurchaseButton : StandardButton {

	public TextMeshPro priceLabel;
	public SpriteRenderer coinIcon;
	public Sprite hardCoinSprite;
	public Sprite softCoinSprite;
	public Sprite currencySprite;

	private float _price;
	private CoinType _coinType = CoinType.Hard;
	private bool _useFreeText = false;

	public float price {
		get { return _price; }
	}

	public void SetPrice (InGameItemCost cost) {
		SetPrice(cost.cost, cost.coinType);
	}

	public void SetPrice (float cost, CoinType coinType) {
		_price = cost;
		_coinType = coinType;
		UpdatePrice();
	}

	public void SetPriceWithPriceNumAndCoinType (float cost, CoinType coinType, bool iconPosIndex = false) {
		SetIconPosition(iconPosIndex);
		SetPrice(cost, coinType);
	}

	/// <summary>
	/// A null text leaves only the price on the button.
	/// </summary>
	public void SetText (string text = null, bool iconPosIndex = false) {
		label.gameObject.SetActive(text != null);
		if (text != null) {
			base.SetText(text);
		}
		SetIconPosition(iconPosIndex);
	}

	public void SetPriceTextColor (Color color) {
		priceLabel.color = color;
	}

	public void SetUseFreeText (bool useFreeText) {
		_useFreeText = useFreeText;
		UpdatePrice();
	}

	private void UpdatePrice () {
		bool isFree = _useFreeText && _price == 0;
		coinIcon.gameObject.SetActive(!isFree);
		if (isFree) {
			priceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FREE");
			return;
		}
		if (_coinType == CoinType.Currency) {
			coinIcon.sprite = currencySprite;
			priceLabel.text = _price.ToString("0.00");
		}
		else {
			coinIcon.sprite = (_coinType == CoinType.Soft) ? softCoinSprite : hardCoinSprite;
			priceLabel.text = Mathf.CeilToInt(_price).ToString();
		}
	}

	// false puts the coin icon left of the price, true right of it.
	private void SetIconPosition (bool iconPosIndex) {
		Vector3 pos = coinIcon.transform.localPosition;
		pos.x = iconPosIndex ? Mathf.Abs(pos.x) : -Mathf.Abs(pos.x);
		coinIcon.transform.localPosition = pos;
	}
}
