/*
 * Builds the coin store page. InitPacks lays out one item per configured coin pack in a grid of up
 * to three columns and three rows, with hard-coin packs before soft-coin packs, and wires each
 * item's press to OnCoinPackItemPressed. A press looks the pack up by id and branches on its coin
 * type. The IAP handlers share packToPurchase and currentPurchaseReceipt: the receipt handler
 * records a receipt for the pending pack, and the success and failure handlers act only on a
 * matching receipt before clearing both fields. Soft-coin packs are priced in hard coin, and
 * results are reported through PurchaseCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

using I2.Loc;

public class StoreCoinContent : StoreSubContent
{
    private DataManager dataManager;
    /// <summary>
    /// Holds the result popup from the latest PurchaseCompleted, so that the next result can
    /// destroy it before showing a new one.
    /// </summary>
    private Popup infoPopup;

    /// <summary>
    /// The pack of the purchase in progress, or null when there is none. The IAP callbacks check it
    /// first, and the result handlers clear it.
    /// </summary>
    private StoreCoinPack packToPurchase;

    private string currentPurchaseReceipt;

    [Header("Prefabs")]
    public GameObject itemPrefab;

    [Header("Sprites")]
    public Sprite purchasedHardCoinSprite;
    public Sprite purchasedSoftCoinSprite;

    /// <summary>
    /// Holds the items created by InitPacks, so a later init can destroy them and input can be
    /// toggled on every item.
    /// </summary>
    private List<StoreCoinItem> coinItems = new List<StoreCoinItem>();

    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    private void Awake()
    {
        dataManager = DataManager.Instance;
    }

    /// <summary>
    /// Returns false, with no items built, when the data manager has no coin packs; the Open event
    /// is logged either way.
    /// </summary>
    public override bool Init(StoreContent aStoreContent, string aRefererInfo)
    {
        base.Init(aStoreContent, aRefererInfo);

        LogEvent("Open");

        return InitPacks();
    }

    private bool InitPacks()
    {
        var packWidth = 1.93f;
        var packHeight = 2.7f;

        var xGap = 0.20f;
        var yGap = 0.20f;

        var startPos = new Vector3(0, 3.10f, -0.1f);

        var currentXPos = 0f;

        var colNum = 0;
        var rowNum = 0;

        var coinPacks = dataManager.coinPacks;
        if (coinPacks == null || coinPacks.Length == 0)
        {
            return false;
        }

        // Re-running Init destroys the previous items first, so packs are not duplicated.
        if (coinItems.Count > 0)
        {
            foreach (var coinItem in coinItems)
            {
                Destroy(coinItem.gameObject);
            }
            coinItems.Clear();
        }

        // These types are shown in a special order. For example no soft coin items should be sorted between hard coin items and vice versa
        // ideally this will be replaced by a global configuration of store arrangement (which content is shown in which row)
        var orderedCoinTypes = new[] {CoinType.Hard, CoinType.Soft};
        // Groups all hard packs first and then all soft packs; within a group, packs keep their
        // order in the data array.
        foreach (var coinType in orderedCoinTypes)
        {
            for (var i = 0; i < coinPacks.Length; i++)
            {
                var coinPack = coinPacks[i];
                if (coinPack.coinType != coinType)
                {
                    continue;
                }

                // Column 0 sits at x = -(1.93 + 0.20) = -2.13, and each following column adds
                // 2.13, giving -2.13, 0 and 2.13. A new row moves down by 2.7 + 0.2 = 2.9, except
                // for the very first item, which stays at y = 3.10.
                if (colNum == 0)
                {
                    currentXPos = -packWidth - xGap;

                    if (coinItems.Count > 0)
                    {
                        startPos.y -= packHeight + yGap;
                    }
                }
                else
                {
                    currentXPos += packWidth + xGap;
                }

                var coinItem = Object.Instantiate(itemPrefab).GetComponent<StoreCoinItem>();
                var coinItemTransform = coinItem.transform;
                coinItemTransform.parent = transform;
                coinItemTransform.localPosition = new Vector3(currentXPos, startPos.y, startPos.z);
                coinItem.Init(coinPack, OnCoinPackItemPressed);

                coinItems.Add(coinItem);

                // After the third item in a row the column wraps. Once a third row fills, the
                // inner loop stops, so at most nine packs are shown and later ones are skipped.
                if (++colNum > 2)
                {
                    colNum = 0;

                    if (++rowNum > 2)
                    {
                        break;
                    }
                }
            }

            // Each type group ends with an extra 0.35 gap, and a partly filled last row still
            // counts as a row. For example, four hard and two soft packs put hard rows at y 3.10
            // and 0.20 and the soft row at 0.20 - 0.35 - 2.9 = -3.05.
            if (coinItems.Count > 0)
            {
                startPos.y -= 0.35f;
            }

            if (colNum > 0)
            {
                colNum = 0;
                rowNum++;
            }

            // Stops the outer loop as well when the row limit was reached inside it.
            if (rowNum > 2)
            {
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Scans linearly and returns the first pack with the given id, or null when the pack list is
    /// null or no id matches.
    /// </summary>
    private StoreCoinPack GetCoinPack(string id)
    {
        var coinPacks = dataManager.coinPacks;

        if (coinPacks != null)
        {
            foreach (var coinPack in coinPacks)
            {
                if (coinPack.id == id)
                {
                    return coinPack;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unknown ids are ignored silently, and any type other than Hard takes the soft-coin path.
    /// </summary>
    private void OnCoinPackItemPressed(string packId)
    {
        var pack = GetCoinPack(packId);
        if (pack == null)
        {
            return;
        }

        if (pack.coinType == CoinType.Hard)
        {
            PurchaseHardCoin(pack);
        }
        else
        {
            PurchaseSoftCoin(pack);
        }
    }

    #region Button Events

    public override void OnButtonStatusChanged(bool enabled)
    {
        base.OnButtonStatusChanged(enabled);

        foreach (var coinItem in coinItems)
        {
            coinItem.SetInputEnabled(enabled);
        }
    }
	
    public override void OnContentClosed()
    {
        base.OnContentClosed();

        LogEvent("Close");
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();

        LogEvent("Close");
    }

    #endregion

    /// <summary>
    /// Only one result popup exists at a time, since the previous one is destroyed first. Listeners
    /// receive the popup before Show. The badge type follows the success flag, with a count of 1.
    /// </summary>
    protected void PurchaseCompleted(bool succesfully, string coinPopupTitle, Sprite coinPurchaseSprite)
    {
        if (infoPopup != null)
        {
            infoPopup.Destroy();
        }

        infoPopup = PopupManager.CreateItemBuyInfoPopup();
        var popupContent = (ItemBuyInfoPopupContent)infoPopup.content;
        popupContent.AddItem(coinPopupTitle, coinPurchaseSprite, new IconBadgeSettings(succesfully ? IconBadgeType.Success : IconBadgeType.Error, 1), succesfully);

        if (succesfully)
        {
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(infoPopup);
            }
        }
        else
        {
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed(infoPopup);
            }
        }

        infoPopup.Show();
    }

    #region Hard coin purchase

    private void PurchaseHardCoin(StoreCoinPack pack)
    {
    }

    /// <summary>
    /// Receipts that arrive with no pack pending are dropped; otherwise the receipt is stored for
    /// the success and failure handlers to match.
    /// </summary>
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (packToPurchase == null)
        {
            return;
        }

        currentPurchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // Ignores callbacks for another receipt or with nothing pending. Both fields are cleared
        // at the end, so a repeated callback for the same purchase does nothing.
        if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt)
        {
            return;
        }

        var amount = packToPurchase.amount;
        PurchaseCompleted(true, string.Format(LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), amount), purchasedHardCoinSprite);

        SoundManager.Instance.Play("Coin Purchase");

        LogEvent("PurchaseCompleted", packToPurchase.id);

        // Reports the completed pack id to the parent store content.
        _storeContent.OnTransactionButtonCompleted(packToPurchase.id);

        packToPurchase = null;
        currentPurchaseReceipt = null;
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt)
        {
            return;
        }

        var amount = packToPurchase.amount;
        PurchaseCompleted(false, string.Format(LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), amount), purchasedHardCoinSprite);        

        LogEvent("PurchaseFailed", packToPurchase.id);

        packToPurchase = null;
        currentPurchaseReceipt = null;
    }

    #endregion

    #region Soft coin purchase

    /// <summary>
    /// A null pack or an Error status shows the error popup, and NotEnoughCoin shows the shortfall
    /// popup; any other status shows nothing here.
    /// </summary>
    private void PurchaseSoftCoin(StoreCoinPack coinPack)
    {
        if (coinPack != null)
        {
            var purchaseStatus = PurchaseSoftCoinItem(coinPack);
            if (purchaseStatus == PurchaseStatus.Error)
            {
                ShowErrorPopup();
            }
            else if (purchaseStatus == PurchaseStatus.NotEnoughCoin)
            {
                ShowNotEnoughCoinPopup();
            }
        }
        else
        {
            ShowErrorPopup();
        }
    }

    private PurchaseStatus PurchaseSoftCoinItem(StoreCoinPack coinPack)
    {
        if (coinPack.coinType != CoinType.Soft)
        {
            return PurchaseStatus.Error;
        }

        // Soft packs are priced in hard coin: a pack costing 50 against a balance of 40 returns
        // NotEnoughCoin, and a pack that is not soft returns Error.
        var hardCoinValue = dataManager.hardCoin;
        if (coinPack.cost <= hardCoinValue)
        {
            packToPurchase = coinPack;
            var offlinePurchase = false;

            return offlinePurchase ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
        }

        return PurchaseStatus.NotEnoughCoin;
    }

    /// <summary>
    /// Reads packToPurchase and needs it to be set. It reports the amount, logs completion and
    /// records the hard coin spent under the pack id, then clears the pending pack.
    /// </summary>
    private void OnSoftCoinPurchaseSucceed()
    {
        string coinValue = string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), packToPurchase.amount);

        PurchaseCompleted(true, coinValue, purchasedSoftCoinSprite);

        SoundManager.Instance.Play("Coin Purchase");

        var packId = packToPurchase.id;
        LogEvent("PurchaseCompleted", packId);

        AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.HardCoin, packToPurchase.cost, AnalyticsManager.ResourceItemType.SoftCoin, packId);

        packToPurchase = null;
    }

    /// <summary>
    /// Shows the generic error popup and clears the pending pack; OnSoftCoinPurchaseError differs
    /// only in its logged event name.
    /// </summary>
    private void OnSoftCoinPurchaseFailed()
    {
        ShowErrorPopup();

        LogEvent("PurchaseFailed", packToPurchase.id);

        packToPurchase = null;
    }

    private void OnSoftCoinPurchaseError()
    {
        ShowErrorPopup();

        LogEvent("Error", packToPurchase.id);

        packToPurchase = null;
    }
    #endregion

    private void ShowErrorPopup()
    {
        Popup p = PopupManager.CreateError();
        p.Show();
    }

    private void ShowNotEnoughCoinPopup()
    {
        Popup p = PopupManager.CreateTextInfo(null, LocalizationManager.GetTermTranslation("STORE/NOT_ENOUGH_COINS_TITLE"), LocalizationManager.GetTermTranslation("STORE/NOT_ENOUGH_COINS_DESC"), LocalizationManager.GetTermTranslation("BUTTON/OK"));
        p.Show();
    }

    /// <summary>
    /// Builds the event name as prefix, optional item and event. With item "pack1" and referer
    /// "Home", the completed event is "Purchase:CoinStore:pack1:PurchaseCompleted:Home"; with no
    /// item, "Open" gives "Purchase:CoinStore:Open:Home".
    /// </summary>
    protected void LogEvent(string eventName, string itemName = null)
    {
        string analyticsEvent = "Purchase:CoinStore:";
        if (!string.IsNullOrEmpty(itemName))
        {
            analyticsEvent += itemName + ":";
        }
        analyticsEvent += eventName + ":" + refererInfo;

        AnalyticsManager.LogEvent(analyticsEvent);
    }

    #region Events

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
    }

    #endregion
}
