/*
 * One row of a coin store list. A hard-coin row shows a price on its standard button. A soft-coin
 * row shows an icon, an amount and a hard-coin purchase button whose presses are broadcast to the
 * container. While enabled, the row listens for store badge changes.
 */
using UnityEngine;
using TMPro;

public class CoinBuyPopupItem : MonoBehaviour {
    public static readonly string notAvailableString = "N/A";

    string _coinKey;
    public string coinKey {
        get {
            return _coinKey;
        }
    }

    string _hardCoinCost;
    public string hardCoinCost {
        get {
            return _hardCoinCost;
        }
    }

    [Header("Linked Objects")]
    public SpriteRenderer icon;
    public TextMeshPro countLabel;
    public StandardButton standartButton;
    public PurchaseButton purchaseButton;

    public TextBadge infoBadge;
    public TextBadge discountBadge;

    // HardCoin
    public void SetAsHardCoin()
    {        
    }

    public void SetHardCoinCost( string priceStr )
    {
        standartButton.SetPrice( priceStr );
        // The stored cost is the button's text after SetPrice, so hardCoinCost matches what is
        // displayed rather than the raw priceStr.
        _hardCoinCost = standartButton.text;
    }

    // Soft Coin
    public void SetAsSoftCoin( Sprite iconSprite, int amount, int cost, string coinKey, GameObject container )
    {
        _coinKey = coinKey;
        icon.sprite = iconSprite;
        countLabel.fontSize = 3.6f;
        countLabel.characterSpacing = 0f;
		countLabel.text = amount.ToString();
        
        purchaseButton.gameObject.SetActive( true );
        purchaseButton.SetPrice(cost, CoinType.Hard);
		// The coin key becomes the button name, so the container's handler can tell which pack was
		// pressed.
		purchaseButton.buttonName = coinKey;
        purchaseButton.useBroadcast = true;
        // With broadcast on, the button's press is sent to container instead of being handled by
        // this row.
        purchaseButton.receiverGameObject = container;

        UpdateBadges();
    }

    public void SetActive( bool active )
    {
        // Both buttons are toggled, whichever one this row actually uses.
        standartButton.isActive = active;
        purchaseButton.isActive = active;
    }

    void UpdateBadges()
    {
    }

    // Subscribe / Unsubscribe events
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

    protected virtual void SubscribeEvents()
    {
        GSEventManager.OnStoreBadgesChanged += UpdateBadges;
    }

    protected virtual void UnsubscribeEvents()
    {
        // Removing the handler on disable and destroy means an inactive or destroyed row is no
        // longer called when store badges change.
        GSEventManager.OnStoreBadgesChanged -= UpdateBadges;
    }
}
