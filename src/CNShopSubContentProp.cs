/*
 * Shop tab that lists purchasable props in a scrolling three-column grid and opens a prop popup
 * when an item is tapped while the list is not scrolling. Like the package tab, it counts open
 * popups other than the shop and level boss popups, and while any are open it hides the whole
 * scroller and locks the shop tabs. The scroll start and stop events are static on Scroller, so
 * the handlers act only when the sender is propScroller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CNShopSubContentProp : CNShopSubContent
{

    public GameObject propListItemPrefab;


    string currentPurchaseReceipt;
    public Scroller propScroller;
    public GameObject scrollContent;
    /// <summary>
    /// Holds the same list reference as CNShopDataManager.propData; OnItemButtonClick indexes into
    /// it with the index the clicked item reports.
    /// </summary>
    public List<SubContentPropItemVO> shopPropData = null;

    CNShopDataManager shopDataManager;
    int giftPackItemCanTouchIndex = 0;
    /// <summary>
    /// True while propScroller is idle; taps are ignored while it is false, so a drag that ends on
    /// an item does not open a popup.
    /// </summary>
    bool scrollStopIndex = true;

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

    readonly string giftPackPopupName = "Popup - Prop Buy";
    readonly string itemHardPopupName = "Popup - Hard Coin Buy";
    readonly string itemPopupName = "Popup - Item Buy Info";
    readonly string shopPopupName = "Popup - Shop";
    readonly string hardCoinPopupName = "Popup - Hard Coin Buy";
    readonly string levelBossPopupName = "Popup - Level Boss";

    bool inputEnabled = true;

    public override void Init(string refererInfo)
    {
        shopDataManager = CNShopDataManager.Instance;
        shopPropData = shopDataManager.propData;

        propScroller.SetScrollCamera(Camera.main);
        propScroller.contentSize = 9f;
        // These events are static and shared by every Scroller, which is why OnScrollStart and
        // OnScrollStop compare the sender.
        Scroller.OnScrollStart += OnScrollStart;
        Scroller.OnScrollStop += OnScrollStop;

        base.Init(refererInfo);
        InitAnalyticsArgs(refererInfo);
        // Only enabled props advance this count, so disabled entries leave no gap in the grid,
        // while the object names still use i, the position in the full list.
        int enabledCount = 0;
        for(int i = 0; i < shopPropData.Count; i++)
        {
            if (shopPropData[i].propEnabled)
            {
                GameObject newListItem = GameObject.Instantiate(propListItemPrefab);
                newListItem.gameObject.name = "propListItem_" + i;
                newListItem.transform.parent = propScroller.content.transform;

                // Example: the fifth enabled prop has enabledCount 4, so column 1 and row 1,
                // giving x = -1.8 + 1.8 = 0 and y = -1.8 - 1.89 = -3.69, with z at -0.1.
                int column = enabledCount % 3;
                float xDistance = 1.8f;
                float minXPos = -1.8f;
                int row = enabledCount / 3;
                float yDistance = -1.89f;
                float yStartPos = -1.8f;
                newListItem.transform.localPosition = new Vector3(minXPos + column * xDistance, yStartPos + row * yDistance, -0.1f);
                CNPropBuyPopupItem itemSetting = newListItem.GetComponent<CNPropBuyPopupItem>();
                itemSetting.Init(shopPropData[i]);
                itemSetting.onItemButtonClick += OnItemButtonClick;

                enabledCount++;
            }
        }
    }

    void OnItemButtonClick(int index)
    {
        if (scrollStopIndex == true)
        {
            // Expects index to be a valid position in shopPropData.
            Popup popup = PopupManager.CreateShopPropPopup(shopPropData[index]);
            popup.Show(true, true);
        }
    }

    void OnScrollStart(Scroller scroller)
    {
        if (scroller == propScroller)
        {
            scrollStopIndex = false;
        }
    }

    void OnScrollStop(Scroller scroller)
    {
        if (scroller == propScroller)
        {
            scrollStopIndex = true;
        }
    }

    private void NewSetPackageAllItemActive(bool activeIndex)
    {
        // Unlike the package tab, this hides the scroller itself along with locking the tabs.
        parentShopContent.SetTabTouchable(activeIndex);
        propScroller.gameObject.SetActive(activeIndex);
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
        if (inputEnabled == enabled)
        {
            return;
        }
        inputEnabled = enabled;
        NewSetPackageAllItemActive(inputEnabled);
    }

    void OnPopupVisible(Popup popup)
    {
        if (popup.gameObject.name != shopPopupName && popup.gameObject.name != levelBossPopupName)
        {
            // Opening a counted popup raises the count, and the tab stays disabled until every
            // such popup has closed again.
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
