/*
 * Shop tab that builds three gift-pack cards from prefabs, binds each card to package data from
 * CNShopDataManager, and opens a purchase popup when a card is clicked. While any other popup is
 * open, the tab hides its cards and locks the shop tabs. It tracks this with a counter: every
 * popup except the shop and level boss popups raises the counter when shown and lowers it when
 * hidden, and input comes back only when the counter returns to zero. Init builds the cards after
 * the base setup, so the prefab and placeholder fields must already be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CNShopSubContentPackage : CNShopSubContent
{

    public GameObject packageTime1;
    public GameObject packageTime2;
    public GameObject packageTime3;
    public GameObject packageNormal;
    public GameObject packageNoble;

    public Transform placeholderTime;
    public Transform placeholderNormal;
    public Transform placeholderNoble;

    /// <summary>
    /// Only GiftPackSettingOld assigns these; the layout Init builds through GiftPackSettingNew
    /// leaves them null.
    /// </summary>
    Button btnPackageTime;
    Button btnPackageNormal;
    Button btnPackageNoble;

    CNShopDataManager shopDataManager;
    SubContentPackageItemVO itemData;
    bool inputEnabled = true;
    /// <summary>
    /// Number of blocking popups open now; 0 means the cards can be touched.
    /// </summary>
    int giftPackItemCanTouchIndex = 0;

    /// <summary>
    /// Returns true at zero and below; a negative count means more hide events than show events,
    /// and that is logged as an error but still counts as touchable.
    /// </summary>
    bool isGiftPackItemCanTouch
    {
        get
        {
            bool canTouch = true;

            if (giftPackItemCanTouchIndex > 0)
            {
                canTouch = false;
            }
            if (giftPackItemCanTouchIndex < 0)
            {
                Debug.LogError("SET TOUCH INDEX ERROR!!!");
            }

            return canTouch;
        }
    }

    /// <summary>
    /// The visibility handlers compare popup GameObject names only with shopPopupName and
    /// levelBossPopupName.
    /// </summary>
    readonly string giftPackPopupName = "Popup - Shop Gift Pack";
    readonly string itemPopupName = "Popup - Item Buy Info";
    readonly string shopPopupName = "Popup - Shop";
    readonly string levelBossPopupName = "Popup - Level Boss";

    public override void Init(string refererInfo)
    {
        shopDataManager = CNShopDataManager.Instance;

        base.Init(refererInfo);
        InitAnalyticsArgs(refererInfo);

        // The cards are built last, after base setup and the analytics arguments.
        GiftPackSettingNew();
    }

    void GiftPackSettingOld()
    {
        GameObject packageTime = CreatePopupChildView(placeholderTime, packageTime1, "Package Time");

        GameObject packageNormal = CreatePopupChildView(placeholderNormal, this.packageNormal, "Package Normal");

        GameObject packageNoble = CreatePopupChildView(placeholderNoble, this.packageNoble, "Package Noble");

        PackageItemInit(packageTime, PackType.LimitPack);
        PackageItemInit(packageNormal, PackType.SuperValuePack);
        PackageItemInit(packageNoble, PackType.LuxuryPack);

        btnPackageTime = LinkPackageItemButton(packageTime);
        btnPackageNormal = LinkPackageItemButton(packageNormal);
        btnPackageNoble = LinkPackageItemButton(packageNoble);
    }

    /// <summary>
    /// Puts limit packs 1 to 3 into the time, normal and noble placeholders, looks their data up by
    /// PackName instead of PackType, and does not link buttons.
    /// </summary>
    void GiftPackSettingNew()
    {
        GameObject packageTime1 = CreatePopupChildView(placeholderTime, this.packageTime1, "Package Time 1");
        GameObject packageTime2 = CreatePopupChildView(placeholderNormal, this.packageTime2, "Package Time 2");
        GameObject packageTime3 = CreatePopupChildView(placeholderNoble, this.packageTime3, "Package Time 3");

        PackageItemInitWithName(packageTime1, PackName.LimitPack1);
        PackageItemInitWithName(packageTime2, PackName.LimitPack2);
        PackageItemInitWithName(packageTime3, PackName.LimitPack3);

    }

    /// <summary>
    /// Assigning transform.parent keeps the world position, so localPosition is reset afterwards to
    /// place the copy at the anchor's origin.
    /// </summary>
    GameObject CreatePopupChildView(Transform childViewAnchor, GameObject objectChildView, string objName)
    {
        GameObject newChildView = GameObject.Instantiate(objectChildView);
        newChildView.name = objName;
        newChildView.transform.parent = childViewAnchor;
        newChildView.transform.localPosition = new Vector3(0, 0, 0);

        return newChildView;
    }

    void PackageItemInit(GameObject item, PackType type)
    {
        SubContentPackageItemVO itemData = shopDataManager.GetPackageItemWithType(type);
        CNPackageBuyPopupItem packageItem = item.GetComponent<CNPackageBuyPopupItem>();
        packageItem.Init(itemData);
        packageItem.onItemButtonClick += OnItemButtonClick;
    }

    /// <summary>
    /// Each card reports clicks with an index that OnItemButtonClick passes to
    /// GetPackageItemWithIndex.
    /// </summary>
    void PackageItemInitWithName(GameObject item, PackName argName)
    {
        SubContentPackageItemVO itemData = shopDataManager.GetPackageItemWithName(argName);
        CNPackageBuyPopupItem packageItem = item.GetComponent<CNPackageBuyPopupItem>();
        packageItem.Init(itemData);
        packageItem.onItemButtonClick += OnItemButtonClick;
    }

    Button LinkPackageItemButton(GameObject item)
    {
        Button btn = null;
        if (item != null)
        {
            btn = item.GetComponent<Button>();
        }

        return btn;
    }

    /// <summary>
    /// Clicks take the popup path through PurchaseOld, not PurchaseNew.
    /// </summary>
    void OnItemButtonClick(int index)
    {
        PurchaseOld(index);
    }

    void PurchaseOld(int index)
    {
        Popup popup = null;
        SubContentPackageItemVO packageItem = CNShopDataManager.Instance.GetPackageItemWithIndex(index);
        // A real-currency pack that IsPurchaseItemShow rejects, for example one over the carrier
        // limit on a main channel, is logged, and its popup is still created and shown.
        if (packageItem.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(packageItem.packageCost))
        {
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }
        popup = PopupManager.CreateShopPackagePopup(packageItem, null);
        popup.Show(true, true);
    }

    void PurchaseNew(int index)
    {
        RMBHardCoinBuy(index);
    }

    void RMBHardCoinBuy(int index)
    {
        itemData = CNShopDataManager.Instance.GetPackageItemWithIndex(index);

        // Currency packs go straight to gameAPI.BuyGiftPack with carrier payment, and types that
        // are neither currency nor hard coin are logged as undefined.
        if (itemData.packageCoinType == CoinType.Currency)
        {
            gameAPI.BuyGiftPack(itemData.packageName, PayType.carriers, null);
        }
        else if (itemData.packageCoinType == CoinType.Hard)
        {
        }
        else
        {
            Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    /// <summary>
    /// Toggling the three placeholders shows or hides every card together.
    /// </summary>
    private void NewSetPackageAllItemActive(bool activeIndex)
    {
        placeholderTime.gameObject.SetActive(activeIndex);
        placeholderNormal.gameObject.SetActive(activeIndex);
        placeholderNoble.gameObject.SetActive(activeIndex);
    }

    protected override void SubscribeEvents()
    {
        EventManager.OnPopupVisible += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
    }

    protected override void UnsubscribeEvents()
    {
        EventManager.OnPopupVisible -= OnPopupVisible;
        EventManager.OnPopupInvisible -= OnPopupInvisible;
    }

    void SetInputEnabled(bool enabled)
    {
        // Repeated calls with the same value change nothing; only a real change touches the cards
        // and the parent shop's tab touchability.
        if (inputEnabled == enabled)
        {
            return;
        }
        inputEnabled = enabled;
        NewSetPackageAllItemActive(inputEnabled);

        parentShopContent.SetTabTouchable(inputEnabled);
    }

    void OnPopupVisible(Popup popup)
    {
        if (popup.gameObject.name != shopPopupName && popup.gameObject.name != levelBossPopupName)
        {
            // Example: an item info popup opens, so the count is 1 and input is off; a second
            // popup gives 2 with no change; one closes, giving 1 and input stays off; the other
            // closes, giving 0 and input is back on.
            giftPackItemCanTouchIndex++;
            SetInputEnabled(isGiftPackItemCanTouch);
        }
    }

    void OnPopupInvisible(Popup popup)
    {
        if (popup.gameObject.name != shopPopupName && popup.gameObject.name != levelBossPopupName)
        {
            giftPackItemCanTouchIndex--;
            SetInputEnabled(isGiftPackItemCanTouch);
        }
    }
}
