/*
 * Lists soft-coin packs larger than a needed amount and buys the chosen pack with hard coins
 * through GameAPI. When the hard-coin balance is too low, it opens the hard-coin shop tab, closes
 * itself and marks itself as waiting. Static CoinBuyPopupContent events then either retry the same
 * purchase after another popup finishes a hard-coin purchase, or end the wait on cancel or drag.
 * The success, failure and error callbacks branch on that waiting flag. A direct purchase reports
 * through this popup, while a deferred one reports through the hard-coin shop's info popup. Each
 * callback ends by clearing the waiting state and the chosen settings.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class SoftCoinBuyPopupContent : CoinBuyPopupContent
{
    private GameAPI gameAPI;
    /// <summary>
    /// Pack chosen by the last button press. PurchaseItem reads it, including on a later retry, and
    /// each purchase callback sets it to null after logging.
    /// </summary>
    private SoftCoinPurchaseSettings willPurchaseSoftCoinSettings;
    /// <summary>
    /// True from opening the hard-coin shop until the deferred purchase ends. It decides where the
    /// callbacks send their result.
    /// </summary>
    private bool isWaitingCoinPurchase;
    
    /// <summary>
    /// Hard-coin shop content opened by PurchaseViaCoinPopup. It is told whether the deferred item
    /// purchase succeeded or failed.
    /// </summary>
    private CNHardCoinBuyContent coinBuyPopup;

    /// <summary>
    /// Info popup handed over by OnCoinPurchaseCompleted. The deferred purchase result is added to
    /// it.
    /// </summary>
    private Popup coinBuyInfoPopup; 

    // ================================================================================================================
    // INITIALIZATION -------------------------------------------------------------------------------------------------

    private void Awake()
    {
        this.gameAPI = GameAPI.Instance;
    }

    public void Init(string aRefererInfo, int neededCoin = 0)
    {
        // With the default neededCoin of 0, every pack with a positive amount is listed.
        Init(CoinType.Soft, aRefererInfo, neededCoin);
    }

    /// <summary>
    /// sets the item list
    /// </summary>
    protected override void SetItemList(int neededCoin)
    {
        // A new list is built on each call.
        this.items = new List<CoinBuyPopupItem>();
        var _listIndex = 0;
        var _count = this.dataManager.softCoinSettings.Length;

        for (var index = 0; index < _count; index++)
        {
            var softCoinSetting = this.dataManager.softCoinSettings[index];

            // The comparison is strict. With neededCoin 500, a 500 pack is skipped and a 1000 pack
            // is listed.
            if (softCoinSetting.amount > neededCoin)
            {
                // generate listitem
                var listItem = Instantiate(this.listItemPrefab);

                listItem.transform.parent = this.transform;
                // Listed items stack downward 1.29 apart starting at y 2.18, giving 2.18, 0.89 and
                // -0.40 for the first three. _listIndex counts only listed packs, so skipped packs
                // leave no gap.
                listItem.transform.localPosition = new Vector3(0, 2.18f - (_listIndex * 1.29f), -0.1f);

                var item = listItem.GetComponent<CoinBuyPopupItem>();
                
                item.SetAsSoftCoin(SpriteListItem.GetSprite(this.coinSprites, softCoinSetting.spriteName), softCoinSetting.amount, softCoinSetting.cost, softCoinSetting.id, this.gameObject);
                item.purchaseButton.downSoundName = null;
                
                this.items.Add(item);

                _listIndex++;
            }
        }
    }

    private void On_ButtonUp(Button button)
    {
        if (button == null) return;

        // The pressed button's name serves as the key for finding the pack's settings.
        this.willPurchaseSoftCoinSettings = SoftCoinPurchaseSettings.GetCoinSettings(this.dataManager.softCoinSettings, button.buttonName);

        var _purchaseStatus = this.PurchaseItem();

        // if not have enough hard coin show popup for buying hard coin
        if (_purchaseStatus == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }
    }

    private PurchaseStatus PurchaseItem()
    {
        // if I have enough hard coins, buy it.
        if (this.willPurchaseSoftCoinSettings.cost <= this.dataManager.hardCoin)
            {
            #region Test GAME API
            // This branch runs when cost is at most the balance; cost 20 with balance 20 buys. A
            // false return is handled at once through the error path, otherwise one of the two
            // callbacks reports later.
            var _result = this.gameAPI.BuySoftCoinsWithHardCoins
                (this.willPurchaseSoftCoinSettings.cost, this.willPurchaseSoftCoinSettings.amount, this.willPurchaseSoftCoinSettings.id, this.OnSoftCoinPurchaseSucceed, this.OnSoftCoinPurchaseFailed);

            if (!_result)
            {
                this.OnSoftCoinPurchaseError();
            }
            return _result ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            #endregion
        }
        // if not have enough hard coins, show popup for buying hard coin.
        else
        {
            // No request is sent, and the caller decides whether to open the hard-coin shop.
            return PurchaseStatus.NotEnoughCoin;
        }
    }

    private void PurchaseViaCoinPopup()
    {
        Popup _popup = PopupManager.ShowCNShopTab( CNShopTab.HardCoin );

        this.coinBuyPopup = (CNHardCoinBuyContent)_popup.content;
        // The shop is told an item is waiting before this popup closes. The drag hook lets this
        // popup learn when the shop's info popup is dragged away.
        this.coinBuyPopup.ItemWaitingForCoinPurchase();
        
        this.coinBuyPopup.OnSendBuyInfoPopupItemToOthers += this.OnSendBuyInfoPopupItemToOthers;

        this.popup.SetNextPopup(_popup, true);
        this.popup.Close(false, true);

        // Set last, so later callbacks and static events treat the purchase as deferred.
        this.isWaitingCoinPurchase = true;
    }

    // CALLBACKS -----------------------------------------------------------------------------------------------------------

    private void OnSoftCoinPurchaseSucceed(GameAPI.HTResult result)
    {
        // show my purchase info popup
        if (!this.isWaitingCoinPurchase)
        {
            // Direct purchase: the result goes to this popup's own completion path and the coin
            // purchase sound plays.
            this.PurchaseCompleted(true, string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), this.willPurchaseSoftCoinSettings.amount), this.purchasedCoinSprite);
            SoundManager.Instance.Play("Coin Purchase", 1f);
        }
        // show received item key info popup
        else
        {
            // set purchased item information for showing
            if (this.coinBuyPopup != null)
            {
                // coinBuyInfoPopup is expected to hold the info popup stored by
                // OnCoinPurchaseCompleted.
                var _buyInfoContent = (ItemBuyInfoPopupContent)this.coinBuyInfoPopup.content;
                _buyInfoContent.AddItem(string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), this.willPurchaseSoftCoinSettings.amount), 
                                        this.purchasedCoinSprite, new IconBadgeSettings(IconBadgeType.Ok), true);
                this.coinBuyPopup.ItemPurchaseSuccessfuly();
            }

            this.RaisePurchaseCompletedEvent(this.coinBuyInfoPopup);

            // In the deferred path this popup is destroyed instead of being shown again.
            this.popup.Destroy();
        }
        
        string _item = this.willPurchaseSoftCoinSettings.id;

        this.LogEvent("PurchaseComplete", _item);

        // Records the hard-coin cost spent, keyed by the pack id.
        AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.HardCoin, this.willPurchaseSoftCoinSettings.cost,
            AnalyticsManager.ResourceItemType.SoftCoin, _item);

        // clear.
        this.ClearPurchaseStatus();
        // Cleared only after the logging above has read it.
        this.willPurchaseSoftCoinSettings = null;
    }

    private void OnSoftCoinPurchaseFailed(GameAPI.HTResult result)
    {
        if (!this.isWaitingCoinPurchase)
        {
            this.ShowErrorPopup();
        }
        else
        {
            if (this.coinBuyPopup != null)
            {
                if (this.coinBuyInfoPopup != null)
                {
                    // Chains this popup after the info popup so it shows again when that closes.
                    this.coinBuyInfoPopup.SetNextPopup(this.popup, true);
                }

                this.coinBuyPopup.ItemPurchaseFailed();
            }
        }

        this.LogEvent("PurchaseFail", this.willPurchaseSoftCoinSettings.id);

        // clear.
        this.ClearPurchaseStatus();
        this.willPurchaseSoftCoinSettings = null;
    }

    private void OnSoftCoinPurchaseError()
    {
        if (!this.isWaitingCoinPurchase)
        {
            this.ShowErrorPopup();
        }
        else
        {
            // Unlike the failed path, these two checks are independent of each other.
            if (this.coinBuyPopup != null)
                this.coinBuyPopup.ItemPurchaseFailed();
            if (this.coinBuyInfoPopup != null)
                this.coinBuyInfoPopup.SetNextPopup(this.popup, true);
        }

        // The pack id is read here, before the settings are cleared below.
        this.LogEvent("Error", this.willPurchaseSoftCoinSettings.id);

        // clear.
        this.ClearPurchaseStatus();
        this.willPurchaseSoftCoinSettings = null;
    }

    // HELPER FUNCTIONS ------------------------------------------------------------------------------------------------

    private void ClearPurchaseStatus()
    {
        // Resets only the waiting state; the chosen pack settings are cleared by the callbacks.
        this.isWaitingCoinPurchase = false;
        this.coinBuyPopup = null;
        this.coinBuyInfoPopup = null;
    }

    /// <summary>
    /// on coin purchase completed, we call the function
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)        
    {
        // not mine
        if (coinPopup != this.popup)
        {
            // start buying item.            
            PurchaseStatus _purchaseStatus = this.PurchaseItem();
            // Retries with the pack chosen before the shop opened. The info popup is kept unless
            // the retry fails at once; a NotEnoughCoin result still keeps it and does not reopen
            // the shop.
            if (_purchaseStatus != PurchaseStatus.Error)
                this.coinBuyInfoPopup = infoPopup;
        }
    }

    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
    }

    /// <summary>
    /// on coin purchase canceled, we call the function
    /// </summary>
    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        // not mine
        if (coinPopup != this.popup)
        {
            // These events are static, so every subscribed instance receives them. Only a cancel
            // from a different popup clears this one's waiting state and chains it back.
            this.ClearPurchaseStatus();

            // set next popup is hard coin purchase popup if it is not a dragging popup
            if (coinPopup != popup)
                coinPopup.SetNextPopup(this.popup, true);
        }
    }

    private void ShowErrorPopup()
    {
        Popup _popup = PopupManager.CreateError();
        _popup.Show(true, true);
    }

    private void OnSendBuyInfoPopupItemToOthers(ItemBuyInfoPopupContent buyInfoPopupItem)
    {
        // Every info popup the hard-coin shop hands out gets the drag handler.
        buyInfoPopupItem.OnDragContent += this.OnDragContent;
    }

    private void OnDragContent(Popup argPopup)
    {
        // Dragging another popup away ends the wait and chains this popup after it.
        if (argPopup != this.popup)
        {
            argPopup.SetNextPopup(this.popup, true);

            this.ClearPurchaseStatus();
        }
    }

    // EVENT LISTENERS -------------------------------------------------------------------------------------------------

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();

        // These static events are shared by all coin-buy contents, hence the own-popup checks in
        // the handlers.
        CoinBuyPopupContent.OnPurchaseCompleted += this.OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += this.OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += this.OnCoinPurchaseCanceled;
    }

    // UNSUBSCRIBE ------------------------------------------------------------------------------------------------------

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        // Removes exactly the handlers added in SubscribeEvents.
        CoinBuyPopupContent.OnPurchaseCompleted -= this.OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= this.OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= this.OnCoinPurchaseCanceled;
    }

    // TYPE DEFINITIONS -------------------------------------------------------------------------------------------------

    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }
}
