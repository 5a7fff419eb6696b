/*
 * Shows a promoted gift pack at the bottom of a popup and runs its purchase. Init loads the pack
 * data, fills the discount and price labels, clones the price button label and sends view events.
 * A tap on the "Purchase" button sends real-money packs to the store and then waits for store
 * events matched by receipt. Hard-coin packs are paid through a server call with a callback, or
 * the player is sent to the coin shop when coins run short. purchaseStatus, hardCoinPurchaseStatus
 * and purchaseReceipt are the state shared by these paths.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNGiftPackBottomPopup : BottomPopup
{
    private enum PurchaseStatus
    {
        None,
        Trying,
        Done,
        Fail
    }
    private enum HardCoinPurchaseStatus
    {
        None,
        NotEnoughCoin
    }

    public SpriteRenderer packageTypeBg;
    public TextMeshPro discountTagLabel;
    public TextMeshPro discountDesLabel;
    public TextMeshPro discountPriceLabel;
    public Transform buttonLabelPlaceholder;
    public CNCoinandRmbLabel buttonLabel;
    public CNShopSpriteLib spriteLib;

    private SubContentPackageItemVO contentData;
    /// <summary>
    /// Set to Trying when a purchase starts; the store event handlers ignore everything unless it
    /// is Trying, and Done blocks any further purchase from this popup.
    /// </summary>
    private PurchaseStatus purchaseStatus = PurchaseStatus.None;
    private HardCoinPurchaseStatus hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
    private PackName packName;
    public PayType payType;

    /// <summary>
    /// Holds the receipt of the purchase in flight; validation events are accepted only when their
    /// receipt equals it, and it is nulled once a result is handled.
    /// </summary>
    private string purchaseReceipt = string.Empty;

    public void Init(PackName pName)
    {
        packName = pName;
        contentData = CNShopDataManager.Instance.GetPackageItemWithName(pName);

        packageTypeBg.sprite = spriteLib.GetGiftPackSpriteWithName(contentData.packageName);

        InitTextLabel();
        InitButtonLabel();
        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_Boss_Packsge", 1);
        CustomShowPackage();
    }

    private void InitTextLabel()
    {
        float realDiscount = GetRealDiscount(contentData.packageCoinType);
        SetDiscountTag(realDiscount);

        string discountDescription = contentData.packageContentTitle;
        discountDesLabel.text = discountDescription;
        string discountPrice = contentData.packageCost.ToString();
        discountPriceLabel.text = discountPrice;
    }

    private void SetDiscountTag(float percent)
    {
        // percent is a price ratio, so 0.5 gives -50 and the tag "-50%".
        float discount = (percent - 1f) * 100;
        string discountString = discount.ToString() + "%";
        // A fractional value such as 0.875 giving -12.5 switches to two decimals ("-12.50%") and a
        // smaller font to fit the longer text.
        if (discount % 1 != 0f)
        {
            discountString = discount.ToString("#0.00") + "%";
            discountTagLabel.fontSize = 1.35f;
        }
        discountTagLabel.text = discountString;
    }

    private void InitButtonLabel()
    {
        // Clones the template label assigned in the inspector rather than using it directly, then
        // centres the clone on the placeholder.
        CNCoinandRmbLabel tempButtonLabel = GameObject.Instantiate(this.buttonLabel);
        tempButtonLabel.name = "Btn Label";
        tempButtonLabel.transform.parent = buttonLabelPlaceholder;
        tempButtonLabel.transform.localPosition = new Vector3(0, 0, 0);

        bool showLabelAsWhite = false;
        string price = GetPriceWithCurrencyType(contentData.packageCoinType);
        tempButtonLabel.Init(contentData.packageCoinType, price, showLabelAsWhite, 0);
    }

    private float GetRealDiscount(CoinType argCoinType)
    {
        float realDiscount = contentData.packageFakeDiscount;
        // For real-money packs the ratio comes from the live store price over the fake original
        // cost, e.g. 15 / 30 = 0.5; other coin types use the configured fake discount. Without
        // store settings the price falls back to 0.1.
        if (argCoinType == CoinType.Currency)
        {
            float price = 0.1f;
            IAPSettings iapSettings = IAPSettings.GetSettings(contentData.packageName);
            if (iapSettings != null)
            {
                price = iapSettings.GetSKUSettings().price;
            }
            realDiscount = price / contentData.packageFakeCost;
        }

        return realDiscount;
    }

    private string GetPriceWithCurrencyType(CoinType argCoinType)
    {
        string resultPriceString = "0.1";
        if (argCoinType == CoinType.Currency)
        {
            float price = 0.1f;
            IAPSettings iapSettings = IAPSettings.GetSettings(contentData.packageName);
            if (iapSettings != null)
            {
                price = iapSettings.GetSKUSettings().price;
            }
            // Real-money prices get two decimals, so 6 becomes "6.00"; other coin types show
            // packageCost as is.
            resultPriceString = price.ToString("#0.00");
        }
        else
        {
            resultPriceString = contentData.packageCost.ToString();
        }
        return resultPriceString;
    }

    private bool PurchaseGiftPack()
    {
        bool successful = false;
        // Refuses when this popup already finished a purchase or the device cannot make in-app
        // purchases; the second check applies to hard-coin packs too.
        if (purchaseStatus == PurchaseStatus.Done || !GameAPI.Instance.CanMakeIAP)
        {
            return successful;
        }
        else {
            // Counts as successful once the attempt starts, including the hard-coin case that only
            // records missing coins, so the caller shows no error popup for it.
            successful = true;
            RMBOrHardCoinBuy();
        }
        return successful;
    }

    private void RMBOrHardCoinBuy()
    {
        // Must be set before the store call so OnIAPReceiptReceived accepts the receipt that
        // follows.
        this.purchaseStatus = PurchaseStatus.Trying;
        if (contentData.packageCoinType == CoinType.Currency)
        {
            payType = GetRmbPayType();
            GameAPI.Instance.BuyGiftPack(contentData.packageName, payType);
            CustomBuyPackage();
        }
        else if (contentData.packageCoinType == CoinType.Hard)
        {
            // Too few coins only sets a flag; On_ButtonUp reads it right after to open the coin
            // shop, and purchaseStatus stays Trying until CleanPurchaseState resets it.
            if (contentData.packageCost > DataManager.Instance.hardCoin)
            {
                this.hardCoinPurchaseStatus = HardCoinPurchaseStatus.NotEnoughCoin;
            }
            else {
                GameAPI.Instance.BuyGiftPack(contentData.packageName, PayType.unknow, OnHardPurchase);
                this.hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
            }
        }
        else {
            Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    private void PurchaseCompleted(bool succesfully)
    {
        Popup popup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)popup.content;
        Sprite icon = spriteLib.GetGiftPackSpriteWithName(contentData.packageName);
        IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.None, 1);
        content.AddItem(contentData.packageTitle, icon, badgeSettings, succesfully);
        popup.Show(false, true);
        // Only a success closes this bottom popup; on failure it stays open so the player can try
        // again.
        if (succesfully)
        {
            Close(true, true);
        }
    }

    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    private void OnHardPurchase(GameAPI.HTResult result)
    {
        if (result.errorMessageType != -1)
        {
            OnHardPurchaseSucceed();
        }
        else
        {
            OnHardPurchaseFaild();
        }
    }

    private void OnHardPurchaseSucceed()
    {
        this.purchaseStatus = PurchaseStatus.Done;
        this.PurchaseCompleted(true);
        this.purchaseReceipt = null;
    }

    private void OnHardPurchaseFaild()
    {
        this.purchaseStatus = PurchaseStatus.Done;
        this.PurchaseCompleted(true);
        this.purchaseReceipt = null;
    }

    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        // Only a purchase started here captures a receipt; receipts that arrive while idle are
        // ignored.
        if (this.purchaseStatus == PurchaseStatus.Trying)
        {
            this.purchaseReceipt = purchase.receipt;
        }
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // A validation result counts only while Trying and only for the exact receipt captured
        // earlier, so events for other purchases are dropped.
        if (this.purchaseStatus != PurchaseStatus.Trying || this.purchaseReceipt == null || purchase.receipt != this.purchaseReceipt)
        {
            return;
        }

        // Start packs also bump the global purchase counter before completion is shown.
        if (this.contentData.packagePackType == PackType.Start) { DataManager.Instance.startPackBuyCount++; }

        this.purchaseStatus = PurchaseStatus.Done;
        this.PurchaseCompleted(true);
        this.purchaseReceipt = null;
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (this.purchaseStatus != PurchaseStatus.Trying || this.purchaseReceipt == null || purchase.receipt != this.purchaseReceipt)
        {
            return;
        }
        this.purchaseStatus = PurchaseStatus.Fail;
        this.PurchaseCompleted(false);
        this.purchaseReceipt = null;
    }

    protected override void RegisterEvents()
    {
        base.RegisterEvents();

        // Each subscription to these static events must be undone in UnregisterEvents; a handler
        // left attached keeps this instance reachable and would still react to later purchases.
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;

        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;

        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();

        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;

        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;

        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }

    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        if (buttonName == "Purchase")
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage", null);
            bool isSuccessful = PurchaseGiftPack();
            Yodo1SDK.CustomEvent("Complete_PromotePackage", null);

            // Checked after PurchaseGiftPack because that call is what sets the flag.
            if (hardCoinPurchaseStatus == HardCoinPurchaseStatus.NotEnoughCoin)
            {

                HardCoinPurchaseViaCoinPopup();
            }

            if (!isSuccessful)
            {
                ShowErrorPopup();
            }
        }
    }

    private void HardCoinPurchaseViaCoinPopup()
    {
        // Resets both statuses so a later tap can start a fresh purchase after buying coins.
        CleanPurchaseState();

        Popup popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);
        if(popup != null)
        {
            popup.Show(false, true);
        }
    }

    private void CleanPurchaseState()
    {
        this.purchaseStatus = PurchaseStatus.None;
        this.hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
    }

    private void CustomBuyPackage()
    {
        if(packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage288", null);
        }
        else if(packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage888", null);
        }
        AnalyzeManager.SendPackageAnalyzeForPurchase(payType, packName, true);
    }

    private void CustomBuyPackageComplete()
    {
        if (packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage288", null);
        }
        else if (packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage888", null);
        }
    }

    private void CustomShowPackage()
    {
        if (packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage288", null);
        }
        else if (packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage888", null);
        }
    }

    private PayType GetRmbPayType()
    {
        PayType rmbPaytype = PayType.unknow;

        // QuickPay mode pays through the channel; every other mode uses carrier billing.
        if (AndroidChannelSettings.GetPayMode() == AndroidPayMode.QuickPay)
        {
            rmbPaytype = PayType.channel;
        }
        else
        {
            rmbPaytype = PayType.carriers;
        }

        return rmbPaytype;
    }
}
