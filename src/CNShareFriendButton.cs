/*
 * Side button that starts hidden and opens the share-friend popup when tapped. It first logs an
 * error if the start pack is priced in currency and CNUIShowHelper.IsPurchaseItemShow rejects its
 * cost. While active it hides itself on any in-game item change.
 */
using UnityEngine;

public class CNShareFriendButton : CNMapSideButton {

    public override void Init()
    {
        base.Init();

        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GIFT_PACK/START_PACK_TITLE_A");  //"限时特惠";
        // The controller assigns its hide callback only after Init, so hiding here does not cause
        // a relayout; the controller lays out once all buttons are initialised.
        gameObject.SetActive(false);
    }

    protected override void On_ButtonUp(Button button)
    {
         SubContentPackageItemVO startPackageItem = CNShopDataManager.Instance.GetPackageItemWithIndex(0); // 0 is start item
         if (startPackageItem.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(startPackageItem.packageCost))
         {
             Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
         }

         Popup sharePopup = PopupManager.CreateCNShareFriendContent();
         sharePopup.Show(true, true);
         OnOpenNewPopup(sharePopup);
    }
    #region event

    private void onShopPackageBuySuccess()
    {
        DataManager.Instance.startPackBuyCount++;
        gameObject.SetActive(CNUIShowHelper.isStartPackActive);
    }

    private void OnShopPackage(InGameItem item)
    {
        // 开始礼包变化时，就隐藏自己
        gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed only while the button is enabled and removed in OnDisable, so the handler
        // stays registered only while the button is visible.
        EventManager.OnInGameItemChanged += OnShopPackage;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnInGameItemChanged -= OnShopPackage;
    }

    #endregion
}
