using System;
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNShopPackagePopupContent : PopupContent
{
    private const string SAVEME_ITEM_NAME = "SaveMe";
    [Header ("LinkedObjects")]
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public CNRealAndNewPriceTag priceTag;
    public TextBadge discountBadge;
    public SpriteRenderer packageTypeBg;
    public CNCoinandRmbLabel realPriceLabel;
    public CNCoinandRmbLabel originPriceLabel;
    
    public GameObject PurchaseComponent;
    public GameObject HardCoinPurchaseComponent;
    public GameObject RMBPurchaseComponent;
    public GameObject iOSPurchaseComponent;
    public GameObject androidPurchaseComponent;

    public StandardButton hardCoinPurchaseButton;
    public StandardButton iOSPurchaseButton;

    public TextMeshPro hardCoinPayLabel;
    public TextMeshPro iOSPayLabel;

    public GameObject priceTagNew;
    public GameObject priceTagIcon;

    [Header ("Android Purchase Components")]
    public GameObject componentCarriers;
    public GameObject componentChannel;
    public GameObject componentCarriersAndChannel;    
    public TextMeshPro componentCarriersLabel;
    public TextMeshPro componentChannelLabel;
    public TextMeshPro componentCCCarriersLabel;
    public TextMeshPro componentCCChannelLabel;

    [Header ("Sprite")]
    public Sprite[] spriteList;      
    
    private string purchaseKey  = string.Empty;
    private string packageName  = string.Empty;
    private string purchaseReceipt    = string.Empty;

    private int contentIndex;

    private RealAndNewPriceTagVO tagVO;

    private SubContentPackageItemVO itemData;

    private PurchaseStatus purchaseStatus;
    private HardCoinPurchaseStatus hardCoinPurchaseStatus;

    private DataManager dataManager;
    private GameAPI gameAPI;

    public System.Action onShopPackageClose; 
    public System.Action onShopPackageBuySuccess;        

    private HardCoinBuyButtonShowState buttonShowState;

    private PayType payType;
    private PackName packName;

    private GameController gameController;

    private bool succesfully;

    void Awake()
    {
        this.dataManager    = DataManager.Instance;
        this.gameAPI        = GameAPI.Instance;
    }

    public void Init(SubContentPackageItemVO aItemData , GameController gameController)
    {
        Debug.LogError("CNShopPackagePopupContent");
        this.gameController = gameController;

        this.itemData       = aItemData;
        this.contentIndex   = aItemData.index;

        this.packageTypeBg.sprite   = this.spriteList[this.contentIndex];

        this.packageName            = aItemData.packageName;
        this.packName               = aItemData.packagePackName;

        if ( packName == PackName.StartPack )
        {
            dataManager.DidShowStartPackOnce = true;
        }

        SetPackageTypeBgScaleByType( aItemData.packagePackType );

        var _title          = aItemData.packageTitle;
        var _contentTitle   = aItemData.packageContentTitle;
        var _contentDescription = aItemData.packageContentDescribe;

        var _originalPrice  = string.Empty;
        var _currentPrice   = string.Empty;

        var _priceRatio     = aItemData.packageFakeDiscount;
        
        if ( aItemData.packageCoinType == CoinType.Currency )
        {
            var _realPrice     = 0.1f;    //not accurate
            
            var _iAPSettings = IAPSettings.GetSettings(aItemData.packageName);
            if ( _iAPSettings != null )
            {
                var _skuSettings = _iAPSettings.GetSKUSettings(false);
                _realPrice = _skuSettings.price;
            }
            
            _priceRatio     = _realPrice / aItemData.packageFakeCost;
            _originalPrice  = aItemData.packageFakeCost.ToString("#0.00");
            _currentPrice   = _realPrice.ToString("#0.00");
        }
        else
        {
            _originalPrice       = aItemData.packageFakeCost.ToString();
            _currentPrice        = ( aItemData.packageCost ).ToString();
        }
        
        this.purchaseKey = aItemData.packageId;
        this.popup.SetTitleText(_title);
        this.titleLabel.text = _contentTitle;
        this.descLabel.text = _contentDescription;

        if ( this.descLabel.text == " " )
        {
            float _x = this.titleLabel.transform.localPosition.x;
            float _y = this.titleLabel.transform.localPosition.y;
            float _z = this.titleLabel.transform.localPosition.z;

            float _offsetX = 0;
            float _offsetY = -0.13f;
            float _offsetZ = 0;

            _x  += _offsetX;
            _y  += _offsetY;
            _z  += _offsetZ;
            this.titleLabel.transform.localPosition = new Vector3(_x,_y,_z);
        }


        tagVO = new RealAndNewPriceTagVO();

        tagVO.realPriceItemStringIndex = true;
        tagVO.realPriceItemLabelString = _originalPrice;

        tagVO.newPriceItemStringIndex = true;
        tagVO.newPriceItemLabelString = _currentPrice;
        tagVO.isCurrency = aItemData.packageCoinType == CoinType.Currency;

        SetPurchasableItem();

        // fake off calculation
        SetDiscountBadge(_priceRatio);

        SetPurchaseButtonView();

        // analytics.
        this.LogEvent("Open");

        CustomShowPackage();

    }

    private void SetPurchaseButtonView()
    {
        hardCoinPayLabel.text   = LocalizationManager.GetTermTranslation( "STORE/PAY_NOW" );
        iOSPayLabel.text        = LocalizationManager.GetTermTranslation( "STORE/PAY_NOW" );

        InitPurchaseButtonLabel();
        SetAllButtonActive(true);

        HardCoinPurchaseComponent.gameObject.SetActive  ( itemData.packageCoinType == CoinType.Hard     );
        RMBPurchaseComponent.gameObject.SetActive       ( itemData.packageCoinType == CoinType.Currency );

        if ( itemData.packageCoinType == CoinType.Hard )    return;

        string platform = String.Empty;

        #if UNITY_IOS || UNITY_IPHONE
        platform = "IOS";
        #else
        platform = "ANDROID";
        #endif

        if ( itemData.packageCoinType == CoinType.Currency )
        {
            iOSPurchaseComponent.gameObject.SetActive       ( platform == "IOS" );
            androidPurchaseComponent.gameObject.SetActive   ( platform == "ANDROID" );

            if ( platform == "IOS" )    return;

            SetPurchaseComponentsShow(itemData.packageCost);

         
        }
        else
        {
            SetAllButtonActive( false );
        }

    }

    private void SetAllButtonActive( bool index )
    {
        this.hardCoinPurchaseButton.gameObject.SetActive        ( index );
        this.iOSPurchaseButton.gameObject.SetActive             ( index );
        SetPurchaseComponentActive ( index );
    }

    private void SetPackageTypeBgScaleByType( PackType packType )
    {
        Vector3 _packageTypeBgVec   = this.packageTypeBg.transform.localScale;

        if ( packType == PackType.SuperValuePack )
        {
            float _ratio  = 1.5f;

            this.packageTypeBg.transform.localScale = new Vector3( _packageTypeBgVec.x * _ratio , _packageTypeBgVec.y * _ratio, _packageTypeBgVec.z);
        }
    }

    private void SetPurchasableItem()
    {
        realPriceLabel.Init( itemData.packageCoinType , tagVO.newPriceItemLabelString , false );

        if (tagVO.newPriceItemLabelString == tagVO.realPriceItemLabelString )
        {
            realPriceLabel.transform.localPosition = new Vector3( realPriceLabel.transform.localPosition.x , 0 , realPriceLabel.transform.localPosition.z );
            
            originPriceLabel.gameObject.SetActive( false );

            priceTagNew.transform.localScale = Vector3.one;
            priceTagNew.transform.localPosition = new Vector3( +1.8f , priceTagNew.transform.localPosition.y , priceTagNew.transform.localPosition.z );
                        
            priceTagIcon.gameObject.SetActive( false );
        }
        else 
        {
            originPriceLabel.Init( itemData.packageCoinType , tagVO.realPriceItemLabelString , false );
        }
    }

    private void SetDiscountBadge(float percent)
    {
        percent = percent * 100;
        Debug.Log(percent);
        if (percent >= 100)
        {
            this.discountBadge.gameObject.SetActive(false);
            return;
        }
        percent = percent - 100;

        var _discount = percent.ToString("#0.") + "%";

        this.discountBadge.gameObject.SetActive(true);
        this.discountBadge.Init(_discount);
    }

    private void On_ButtonUp(Button button)
    {
        var name = button.buttonName;

        if ( name == "Hard Coin Purchase Button" )
        {
            this.payType = PayType.unknow;

            ClickButtonPay();
        }
        else if ( name == "iOS Purchase Button" )
        {
            this.payType = PayType.appStore;
            ClickButtonPay();
        }
        else if ( name == "Carriers Button" )
        {
            this.payType    = PayType.carriers;
            ClickButtonPay();
        }
        else if ( name == "Channel Button" )
        {
            this.payType    = PayType.channel;
            ClickButtonPay();
        }
    }
    private void ClickButtonPay()
    {
        bool _purchaseSuccessful = PurchasePack ( payType );

        // if not have enough hard coin show popup for buying hard coin
        if ( hardCoinPurchaseStatus == HardCoinPurchaseStatus.NotEnoughCoin)
        {
            HardCoinPurchaseViaCoinPopup();
        }

        if (!_purchaseSuccessful)
        {
            ShowErrorPopup();
            LogEvent("PurchaseNotReady");
        }
    }
    private bool PurchasePack( PayType argPayType )
    {
        if (this.purchaseStatus == PurchaseStatus.Done || this.packageName == null || !this.gameAPI.CanMakeIAP)
        {
            Debug.LogError("===== Can't purchase Package: " + this.packageName);
            Debug.LogError("CanMakeIAP: " + this.gameAPI.CanMakeIAP);
            Debug.LogError("purchaseStatus: " + this.purchaseStatus.ToString());
            return false;
        }

        RMBOrHardCoinBuy(argPayType);

        LogEvent("Select");

        return true;
    }

    private void RMBOrHardCoinBuy( PayType argPayType)
    {
        CustomBuyPackage( packageName , argPayType );

        this.purchaseStatus = PurchaseStatus.Trying;

        if (this.itemData.packageCoinType == CoinType.Currency)
        {
            this.gameAPI.BuyGiftPack( this.packageName , argPayType , null);
        }
        else if (this.itemData.packageCoinType == CoinType.Hard)
        {
            if (this.itemData.packageCost > DataManager.Instance.hardCoin)
            {
                this.hardCoinPurchaseStatus = HardCoinPurchaseStatus.NotEnoughCoin;
            }
            else
            {
                this.gameAPI.BuyGiftPack( this.packageName , argPayType , this.OnHardPurchase);

                this.hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
            }
        }
        else
        {
            Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    private void HardCoinPurchaseViaCoinPopup()
    {
        Popup _popup = PopupManager.ShowCNShopTab(CNShopTab.HardCoin);

        this.popup.SetNextPopup(_popup, true);
        this.popup.Close(true, true);
    }
    
    private void ShowErrorPopup()
    {
        Popup _popup = PopupManager.CreateError();
        _popup.Show(true, true);
    }

    private void PurchaseCompleted(bool succesfully)
    {
        this.succesfully = succesfully;

        if (succesfully)
        {
            CustomBuyPackageComplete();
        }

        Popup _popup = PopupManager.CreateItemBuyInfoPopup();
        var _content = (ItemBuyInfoPopupContent)_popup.content;
        var _badgeSettings = new IconBadgeSettings(IconBadgeType.None);
        
        _content.AddItem(this.itemData.packageTitle, this.spriteList[this.contentIndex], _badgeSettings, succesfully);
        if ( !succesfully )
        {
            _popup.SetNextPopup( this.popup , true );
        }

        _popup.SetCloseCallBack( gameObject , "InfoPopupCloseCallBack" );

        _popup.Show( true , true);
    }

    void InfoPopupCloseCallBack()
    {
        if ( succesfully )
        {
            this.popup.Close(true, true);
        }
    }

    void SaveMePackPopupCallBack()
    {
        if ( succesfully && gameController != null && string.Equals(itemData.packageName , "SaveMePack") )
        {
            InGameItem item = dataManager.userData.inGameItems[SAVEME_ITEM_NAME];
            print(item.count);
            gameController.OnSaveMeUsedOnHelperPopup( this.popup );
            // reset SaveMe offer scatter
            dataManager.userData.SaveMeOfferDismissCountAfterUse( 0 , false);
        }
        else if ( !succesfully && gameController != null  && string.Equals(itemData.packageName , "SaveMePack") )
        {
            gameController.OnSaveMeDismissedOnHelperPopup( this.popup ); 

            // increace SaveMe offer scatter
            dataManager.userData.SaveMeOfferDismissCountAfterUse( dataManager.userData.saveMeOfferDismissCountAfterUse + 1 , false);
        }
    }

    
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (this.purchaseStatus == PurchaseStatus.Trying)
        {
            this.purchaseReceipt = purchase.receipt;
        }
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {

		// purchase failed, or not this purchase
        if (this.purchaseStatus != PurchaseStatus.Trying || this.purchaseReceipt == null || purchase.receipt != this.purchaseReceipt)
		{
			return;
		}
		Debug.LogWarning("1q84 buy success!!! OnIAPPurchaseSucceed");
		// show purchase complete popup.
        this.purchaseStatus = PurchaseStatus.Done;

        this.PurchaseCompleted(true);

        this.purchaseReceipt = null;

        if ( this.onShopPackageBuySuccess != null )
        {
            this.onShopPackageBuySuccess();
        }

        this.LogEvent("PurchaseComplete");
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

        this.LogEvent("PurchaseFail");
    }
    
    private void OnHardPurchase(GameAPI.HTResult result)
    {
        Debug.LogWarning("1q84 OnHardPurchase");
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
        // show purchase complete popup.
        this.purchaseStatus = PurchaseStatus.Done;

        this.PurchaseCompleted(true);

        this.purchaseReceipt = null;
    }

    private void OnHardPurchaseFaild()
    {
        this.purchaseStatus = PurchaseStatus.Fail;

        this.PurchaseCompleted(false);

        this.purchaseReceipt = null;
    }

    void OnEnable()
    {
        GSEventManager.OnIAPReceiptReceived     += this.OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess   += this.OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail      += this.OnIAPPurchaseFailed;
    }

    void OnDisable()
    {
        this.UnsubscribeEvent();
    }

    void OnDestroy()
    {
        this.UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        GSEventManager.OnIAPReceiptReceived     -= this.OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess   -= this.OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail      -= this.OnIAPPurchaseFailed;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    private void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent ("Purchase:GiftPack:" + eventName);
    }

    public override void OnExitScreen()
    {
        if ( string.Equals(itemData.packageName , "SaveMePack") )
        {
            Debug.Log(itemData.packageId);
            
            SaveMePackPopupCallBack();
        }
        
		base.OnExitScreen();

        if ( onShopPackageClose != null && this.purchaseStatus != PurchaseStatus.Done )
        {
            onShopPackageClose();
        }
    }
    enum PurchaseStatus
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

    #region Android CN HardCoinbuy
    private void SetPurchaseComponentActive(bool activeIndex)
    {
        componentCarriers.SetActive(activeIndex);
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);  
    }

    private void InitPurchaseButtonLabel()
    {
        componentCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        componentCCCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentCCChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
    }

    private void SetPurchaseComponentsShow(float cost){
        if (!CNUIShowHelper.IsPurchaseItemShow(cost)){
            SetPurchaseComponentActive( false );
            return;
        }

          HardCoinBuyButtonShowState aState = CNUIShowHelper.GetShowPurchaseButtonState( cost );
          switch(aState)
          {
            case HardCoinBuyButtonShowState.ShowNone:
                SetPurchaseComponentActive(false);
            break;

            case HardCoinBuyButtonShowState.ShowCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);                
            break;
            
            case HardCoinBuyButtonShowState.ShowChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(true);
                componentCarriersAndChannel.SetActive(false);                
            break;
            
            case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(true);
            break;

            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
            break;
            case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
                SetPurchaseComponentActive(false);
                break;
            default:
            
            break;
          }
        
    }

    private void SetButtonWhenShowStartPackContent()
    {
        componentCarriers.SetActive(true);
        componentChannel.SetActive(false);
        componentCarriersAndChannel.SetActive(false);                
    }

    #endregion

    #region Analyze Events

    private void CustomBuyPackage(string packName , PayType type )
    {
        Yodo1SDK.CustomEvent( "Buy_" + itemData.packageName , null);
        AnalyzeManager.SendPackageAnalyzeForPurchase(payType,(PackName)Enum.Parse(typeof(PackName),packName),false);
    }
    private void CustomBuyPackageComplete()
    {
        Yodo1SDK.CustomEvent( "Complete_" + itemData.packageName , null);
        Yodo1SDK.CustomEvent( "Completed_" + itemData.packageName , null);
    }

    private void CustomShowPackage()
    {
        Yodo1SDK.CustomEvent( "View_" + itemData.packageName , null);
    }

    #endregion

    public override void OnButtonStatusChanged( bool enabled )
    {
        base.OnButtonStatusChanged( enabled );

        Button[] _buttonList = this.GetComponentsInChildren<Button>();
        foreach ( Button _button in _buttonList )
        {
            _button.SetActive( enabled );
        }
    }
}
