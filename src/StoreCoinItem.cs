/*
 * Drives one coin-pack entry in the store: Init copies the pack's id, type and cost, picks which
 * of the two buttons is shown, and fills the amount label and icon. Soft packs are bought with
 * hard coins, so their price text is recoloured against the player's current hard-coin balance,
 * both in Init and again each time EventManager reports a hard-coin change while the object is
 * enabled. A press ends in On_ButtonUp, which hands only the stored id to the callback given to
 * Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreCoinItem : MonoBehaviour
{
	#region Member Variables
	private string _id;
	private CoinType _coinType;
	private int _cost;
	private OnStoreCoinItemPressed _onPressed;
	#endregion

	#region Delegates
	public delegate void OnStoreCoinItemPressed(string id);
	#endregion

	#region Public Members
	[Header("Sprites")]
	public List<SpriteListItem> coinSprites;

	[Header("Linked Objects")]
	public SpriteRenderer iconRenderer;
	public TMPro.TextMeshPro countLabel;
	public PurchaseButton purchaseButton;
	public StandardButton  standardButton;
	public TextBadge badge;
	#endregion

	/// <summary>
	/// Null until Init has run with a non-null pack.
	/// </summary>
	public string id { get { return _id; } }
	public CoinType coinType { get { return _coinType; } }

	/// <summary>
	/// A null pack returns at once, leaving every field and linked object as it was.
	/// </summary>
	public void Init(StoreCoinPack coinPack, OnStoreCoinItemPressed onPressed)
	{
		if (coinPack == null)
		{
			return;
		}

		_id = coinPack.id;
		_coinType = coinPack.coinType;
		_onPressed = onPressed;
		_cost = coinPack.cost;

		// Hard packs show the standard button; any other type shows the purchase button priced in
		// hard coins.
		if (_coinType == CoinType.Hard)
		{
			purchaseButton.gameObject.SetActive(false);
			standardButton.gameObject.SetActive(true);
			UpdateHardCoinContent();
		}
		else
		{
			purchaseButton.gameObject.SetActive(true);
			purchaseButton.SetPrice(_cost, CoinType.Hard);
			standardButton.gameObject.SetActive(false);
			UpdateSoftCoinContent();
		}

		countLabel.text = coinPack.amount.ToString();
		iconRenderer.sprite = SpriteListItem.GetSprite(coinSprites, coinPack.spriteName);

		UpdateBadges();
	}

	private void UpdateHardCoinContent()
	{
	}

	private void UpdateSoftCoinContent()
	{
		// White when the balance covers the cost, red otherwise: with cost 50, a balance of 50
		// gives white and 49 gives red.
		purchaseButton.SetPriceTextColor(DataManager.Instance.hardCoin >= _cost ? Color.white : Color.red);
	}

	private void UpdateBadges()
	{
	}

	private void On_ButtonUp(Button button)
	{
		if (_onPressed != null)
			_onPressed(_id);
	}

	public void SetInputEnabled(bool enabled)
	{
		// Both buttons are toggled, including the hidden one.
		purchaseButton.isActive = standardButton.isActive = enabled;
	}

	private void OnHardCoinCountChanged()
	{
		// Only soft packs are priced in hard coins, so only they need recolouring.
		if (_coinType == CoinType.Soft)
			UpdateSoftCoinContent();
	}

	protected virtual void OnEnable()
	{
		SubscribeEvents();
	}

	protected virtual void OnDisable()
	{
		// Unsubscribing here and again in OnDestroy is harmless, since removing a handler that is
		// not attached leaves a C# event unchanged.
		UnsubscribeEvents();
	}

	protected virtual void OnDestroy()
	{
		UnsubscribeEvents();
	}

	protected virtual void SubscribeEvents()
	{
		EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;
	}

	protected virtual void UnsubscribeEvents()
	{
		EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;
	}
}
