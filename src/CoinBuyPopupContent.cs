/*
 * Base content for coin-store popups. Init stores the coin type, referrer and needed amount, then
 * calls SetItemList, which subclasses override to build items. When a purchase finishes,
 * PurchaseCompleted builds a result popup, raises the static completed or failed event and usually
 * closes the store with the result popup chained next. When another item's purchase is waiting on
 * coins, a success leaves the store open until ItemPurchaseSuccessfuly or ItemPurchaseFailed
 * closes it. Analytics keys combine the coin type, item, event and referrer.
 */
using UnityEngine;
using System.Collections.Generic;
using static I2.Loc.LocalizationManager;

public class CoinBuyPopupContent : PopupContent {
    public delegate void PurchaseAction( Popup coinPopup, Popup infoPopup );
    public delegate void PurchaseCancelAction( Popup coinPopup );

    /// <summary>
    /// These events are static, so every subscriber sees results from any store instance. Handlers
    /// receive the store popup and the result popup.
    /// </summary>
    public static event PurchaseAction OnPurchaseCompleted;
    public static event PurchaseAction OnPurchaseFailed;
    public static event PurchaseCancelAction OnPurchaseCanceled;

    public GameObject listItemPrefab;
    public GameObject listItemPrefabAndroid;

    public List<SpriteListItem> coinSprites;
    public Sprite purchasedCoinSprite;

    protected DataManager dataManager;
    protected List<CoinBuyPopupItem> items;
    protected CoinType coinType;
    protected string refererInfo;
    Popup infoPopup;

    bool _isOtherItemWaitingForPurchase;
    int _neededCoin;
    public int neededCoin {
        get {
            return _neededCoin;
        }
    }

    protected void Init( CoinType aCoinType, string aRefererInfo, int neededCoin = 0 )
    {
        // Fields are set before SetItemList so that overrides can read coinType and refererInfo.
        coinType = aCoinType;
        refererInfo = aRefererInfo;
        _neededCoin = neededCoin;
        
        dataManager = DataManager.Instance;

        popup.SetTitleText( GetTermTranslation( "STORE/TITLE" ) );
        SetItemList( neededCoin );

        LogEvent( "Open", null );
    }

    protected virtual void SetItemList( int neededCoin )
    {

    }

    protected void PurchaseCompleted( bool succesfully, string coinPopupTitle, Sprite coinPurchaseSprite )
    {
        // Destroy info popup if it was created but not opened because of other pending purchase
        if( infoPopup != null )
            infoPopup.Destroy();

        // A fresh result popup is built each time, showing a tick badge on success and a cross on
        // failure.
        infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent infoPopupContent = (ItemBuyInfoPopupContent)infoPopup.content;
        infoPopupContent.AddItem(coinPopupTitle, coinPurchaseSprite, new IconBadgeSettings( succesfully ? IconBadgeType.Tick : IconBadgeType.Cross, 1 ), succesfully, null, 1 );

        if( succesfully )
        {
            RaisePurchaseCompletedEvent( infoPopup );
        }
        else 
        {
            // On failure, closing the result popup leads back to this store so the player can
            // retry.
            infoPopup.SetNextPopup( popup );
            RaisePurchaseFailedEvent( infoPopup );

        }

        // The store closes straight away on any failure, or on success when no other item is
        // waiting. A success while an item waits leaves the close to ItemPurchaseSuccessfuly.
        if( !_isOtherItemWaitingForPurchase || !succesfully )
        { 
            popup.SetNextPopup( infoPopup );
            popup.Close( succesfully );
        }
    }

    //For buy StarterPack
    public  void  OnStarterPackPurchaseCompleted  ( bool succesfully,Popup anInfoPopup  )
    {
        // Takes over the result popup built by the caller. Unlike PurchaseCompleted, this method
        // does not close the store.
        infoPopup = anInfoPopup;
        if( succesfully )
        {
            RaisePurchaseCompletedEvent( infoPopup );
        }
        else 
        {
            RaisePurchaseFailedEvent( infoPopup );
        }
    }

    // This coin popup is showed not for showing it's contents, but to help item purchase
    // When this coin popup item is an item (bought with coin), we do not open it to prevent coin popup count increasing
    // We only open coin popup if buying item without any coin popup other item info
    public bool isOtherItemWaitingForPuchase {
        get {
            return _isOtherItemWaitingForPurchase;
        }
    }

    /// <summary>
    /// Marks that an item purchase depends on this store, so a successful coin purchase no longer
    /// closes it by itself.
    /// </summary>
    public void ItemWaitingForCoinPurchase()
    {
        _isOtherItemWaitingForPurchase = true;
    }

    public void ItemPurchaseSuccessfuly()
    {
        // Chains to the result popup stored by the last PurchaseCompleted or
        // OnStarterPackPurchaseCompleted.
        popup.SetNextPopup( infoPopup );
        popup.Close( true );
    }

    public void ItemPurchaseFailed()
    {
        popup.SetNextPopup( infoPopup );
        popup.Close( true );
    }

    public override void OnCloseButtonPressed()
    {
        // Listeners hear about the cancel before the base handler closes the popup.
        RaisePurchaseCanceledEvent();
        base.OnCloseButtonPressed();
        LogEvent( "Close", null );
    }

    protected void LogEvent( string eventName, string itemName )
    {
        // Any coin type other than Hard is logged as SoftCoin. With Hard, no item, "Open" and
        // referrer "Shop", the key is "Purchase:HardCoin:Open:Shop"; with item "Pack1" it becomes
        // "Purchase:HardCoin:Pack1:Open:Shop".
        string eventKey = "Purchase:" + ( coinType == CoinType.Hard ? "HardCoin" : "SoftCoin" ) + ":";
        if( !string.IsNullOrEmpty( itemName ) )
            eventKey += itemName + ":";
        eventKey += eventName + ":" + refererInfo;
        AnalyticsManager.LogEvent( eventKey );
    }

    public override void OnButtonStatusChanged( bool enabled )
    {
        // Depends on a subclass having filled items beforehand.
        foreach( CoinBuyPopupItem item in items )
        {
            item.SetActive( enabled );
        }
    }

    protected void RaisePurchaseCompletedEvent( Popup infoPopup )
    {
        if( OnPurchaseCompleted != null )
            OnPurchaseCompleted( popup, infoPopup );
    }

    protected void RaisePurchaseFailedEvent( Popup infoPopup )
    {
        if( OnPurchaseFailed != null )
        {
            OnPurchaseFailed( popup, infoPopup );
        }
    }

    protected void RaisePurchaseCanceledEvent()
    {
        if( OnPurchaseCanceled != null )
            OnPurchaseCanceled( popup );
    }

    // Subscribe / Unsubscribe events
    protected virtual void OnEnable()
    {
        // Subscribing on enable and unsubscribing on both disable and destroy ties subclass event
        // handlers to the popup's active lifetime.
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
    }

    protected virtual void UnsubscribeEvents()
    {		
    }
}
