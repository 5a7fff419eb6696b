/*
 * Side button for the start pack. It is visible only while CNUIShowHelper.isStartPackActive, opens
 * the package popup for shop item 0 when tapped, and checks its visibility again after a purchase
 * or any in-game item change.
 */
using UnityEngine;
using System;

public class CNStarterPackButton : CNMapSideButton {

    public override void Init()
    {
        base.Init();

        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GIFT_PACK/START_PACK_TITLE_A");    //"限时特惠";
        gameObject.SetActive(CNUIShowHelper.isStartPackActive);
    }

    protected override void On_ButtonUp(Button button)
    {
        SubContentPackageItemVO startPackageItem = CNShopDataManager.Instance.GetPackageItemWithIndex(0);     // 0 is start item

        // The price check only logs; the popup opens either way.
        if (startPackageItem.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(startPackageItem.packageCost)) 
        {
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }

        Popup startPackPopup = PopupManager.CreateShopPackagePopup(startPackageItem);
        ((CNShopPackagePopupContent)(startPackPopup.content)).onShopPackageBuySuccess += new Action(onShopPackageBuySuccess);
        startPackPopup.Show(true, true);
        OnOpenNewPopup(startPackPopup);
    }

    #region event

    private void onShopPackageBuySuccess()
    {
        DataManager.Instance.startPackBuyCount++;
        gameObject.SetActive(CNUIShowHelper.isStartPackActive);
    }

    private void OnShopPackage(InGameItem item)
    {
        // Deactivating here also unsubscribes this handler through OnDisable.
        gameObject.SetActive(CNUIShowHelper.isStartPackActive);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        EventManager.OnInGameItemChanged += OnShopPackage;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnInGameItemChanged -= OnShopPackage;
    }

    #endregion
}
