/*
 * Builds the store popup: a stretched header strip with one tab button per TabSettings entry, plus
 * a container holding the sub content of the selected tab. Init must run first, since it lays out
 * the header and buttons that SelectTab later searches and toggles. A tab switch instantiates the
 * tab's content prefab, swaps it in for the old one and wires the purchase callbacks, which store
 * the info popup and re-raise them as static events with this content's popup attached.
 * ItemPurchaseSuccessfuly and ItemPurchaseFailed then chain that stored info popup behind this one
 * and close it. Press and completion counts per item name are kept in two dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreContent : PopupContent
{
    #region Public Constants
    /// <summary>
    /// Intended for TabSettings.name, which SelectTab matches against the button names.
    /// </summary>
    public static readonly string TAB_OFFERS = "Offers";
    public static readonly string TAB_COINS = "Coins";
    #endregion

    #region Member Variables
    private TabButton[] tabButtons;
    private string _currentTabName;
    private StoreSubContent _subContent;
    private string _refererInfo;
    private bool isTabsDisabled;
    private Popup purchaseInfoPopup;
    #endregion

    #region Delegates
    /// <summary>
    /// Receives this content's popup followed by the info popup given by the sub content.
    /// </summary>
    public delegate void PurchaseAction(Popup coinPopup, Popup infoPopup);
    public delegate void PurchaseCancelAction(Popup coinPopup);
    #endregion

    #region Events/Delegate Functions
    public static event PurchaseAction OnPurchaseCompleted;
    public static event PurchaseAction OnPurchaseFailed;
    public static event PurchaseCancelAction OnPurchaseCanceled;
    #endregion

    #region Public Members
    [Header("Tabs")]
    public TabSettings[] tabs;

    [Header("Linked Objects")]
    public Transform topContainer;
    public Transform topBg;
    public Transform topLine;
    public Transform topShadow;
    public Transform subContentContainer;

    [Header("Prefabs")]
    public GameObject tabButtonPrefab;

    #endregion

    /// <summary>
    /// Maps an item name to its press count; entries appear on first press.
    /// </summary>
    private Dictionary<string, int> _transactionButtons = new Dictionary<string, int>();
    private Dictionary<string, int> _transactionCompleted = new Dictionary<string, int>();
    private long storePopupOpenTime;

    public string currentTabName { get { return _currentTabName; } }
    public StoreSubContent subContent { get { return _subContent; } }

    /// <summary>
    /// A null selectedTab lets SelectTab choose the first tab whose content initialises
    /// successfully.
    /// </summary>
    public void Init(string refererInfo, string selectedTab = null)
    {
        _refererInfo = refererInfo;
        InitTop();
        SelectTab(selectedTab);
        storePopupOpenTime = Duello.Utils.GetGMTInSeconds();
    }

    private void InitTop()
    {
        float popupWidth = Device.orthoScreenWidth;
        float marginX = 25f * miraTo.Config.pixelToPointRatio;
        float scaleX = 0f;
        float imageScaleX = 0f;

        // top bg
        float spriteWidth = topBg.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        // Stretches the background across the popup plus a margin, never below its natural size:
        // popup width 10, margin 0.5 and sprite width 7 give a scale of 1.5 on both axes.
        scaleX = Mathf.Max((popupWidth + marginX) / spriteWidth, 1f);
        topBg.localScale = new Vector3(scaleX, scaleX, 1f);

        // top line
        spriteWidth = topLine.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        scaleX = (popupWidth + marginX) / spriteWidth;
        // Unlike the background, the line may shrink, and its height is fixed at 0.3.
        topLine.localScale = new Vector3(scaleX, 0.3f, 1f);

        // top shadow
        spriteWidth = topShadow.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        scaleX = (popupWidth + marginX) / spriteWidth;
        topShadow.localScale = new Vector3(scaleX, 1f, 1f);

        // tabs
        tabButtons = new TabButton[tabs.Length];
        // Tabs start at the left edge plus the content margin; each loop step moves x from the
        // previous tab's centre to this tab's centre.
        Vector3 tabPos = new Vector3((-popupWidth * 0.5f) + miraTo.Config.uiContentMargin, -0.48f, -0.1f);
        for (int i = 0; i < tabs.Length; i++)
        {
            TabSettings st = tabs[i];
			TabButton tabButton = Instantiate(tabButtonPrefab).GetComponent<TabButton>();
            tabButton.transform.parent = topContainer;
            if (i > 0)
                tabPos.x += tabButtons[i - 1].size.x * 0.5f + 0.15f;
            tabPos.x += tabButton.size.x * 0.5f;
            tabButton.transform.localPosition = tabPos;

            tabButton.buttonName = st.name;
            tabButton.text = I2.Loc.LocalizationManager.GetTermTranslation(st.textId);
            tabButton.receiverGameObject = gameObject;
            tabButton.downMethodName = null;
            // The button calls OnTabButtonUp on this object by name, so renaming that method
            // breaks tab switching.
            tabButton.upMethodName = "OnTabButtonUp";
            tabButtons[i] = tabButton;
        }
    }

    private void SelectTab(string tabName)
    {
        // Ignores a repeat of the current tab, and, once a tab is showing, any name with no
        // content; an unknown name gets the default TabSettings from GetTabSettings, whose content
        // is null, so it is ignored too.
        if ((tabName != null && _currentTabName == tabName) || (_currentTabName != null && GetTabSettings(tabName).content == null))
            return;

        StoreSubContent newContent = null;

        if (tabName == null)
        {
            // Tries tabs in order and keeps the first content whose Init returns true; each
            // content that refuses is destroyed right away.
            foreach (TabSettings st in tabs)
            {
                if (st.content != null)
                {
                    StoreSubContent newSubContent = Instantiate(st.content).GetComponent<StoreSubContent>();
                    bool initDone = newSubContent.Init(this, _refererInfo);
                    if (initDone)
                    {
                        newContent = newSubContent;
                        tabName = st.name;
                        break;
                    }
                    else
                    {
                        Destroy(newSubContent.gameObject);
                    }
                }
            }

            // When no content accepts, the first tab is shown anyway, whatever its Init returns.
            if (newContent == null)
            {
                newContent = Instantiate(tabs[0].content).GetComponent<StoreSubContent>();
                newContent.Init(this, _refererInfo);
                tabName = tabs[0].name;
            }
        }
        else
        {
            TabSettings st = GetTabSettings(tabName);
            if (st.content != null)
            {
                newContent = Instantiate(st.content).GetComponent<StoreSubContent>();
                newContent.Init(this, _refererInfo);
            }
        }

        if (newContent == null)
        {
            return;
        }

        // The swap happens only when the matching button was not already selected.
        bool done = false;
        foreach (TabButton tab in tabButtons)
        {
            if (tab.buttonName == tabName)
            {
                if (!tab.isSelected)
                {
                    _currentTabName = tabName;
                    tab.Selected(true);
                    done = true;
                }
                else
                {
                    break;
                }
            }
        }

        if (done)
        {
            foreach (TabButton tab in tabButtons)
            {
                if (tab.buttonName != tabName)
                    tab.Selected(false);
            }

            // The old content is told it is closing before it is destroyed.
            if (_subContent != null)
            {
                _subContent.OnContentClosed();
                Destroy(_subContent.gameObject);
            }

            _subContent = newContent;
            _subContent.transform.parent = subContentContainer;
            _subContent.transform.localPosition = Vector3.zero;

            // Without this, purchases in the new content would never reach the static events.
            _subContent.SetPurhcaseActions(RaisePurchaseCompletedEvent, RaisePurchaseFailedEvent);
        }
    }

    private void OnTabButtonUp(Button tabButton)
    {
        SelectTab(tabButton.buttonName);
    }

    /// <summary>
    /// Returns a default TabSettings (null name, text and content) when tabs is null or no entry
    /// has this name.
    /// </summary>
    private TabSettings GetTabSettings(string name)
    {
        if (tabs != null)
        {
            foreach (TabSettings t in tabs)
            {
                if (t.name == name)
                    return t;
            }
        }

        return default(TabSettings);
    }

    #region Events
    private void RaisePurchaseCompletedEvent(Popup infoPopup)
    {
        // Kept so ItemPurchaseSuccessfuly or ItemPurchaseFailed can show it after this popup
        // closes.
        purchaseInfoPopup = infoPopup;

        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(popup, infoPopup);
        }
    }

    private void RaisePurchaseFailedEvent(Popup infoPopup)
    {
        purchaseInfoPopup = infoPopup;

        if (OnPurchaseFailed != null)
        {
            OnPurchaseFailed(popup, infoPopup);
        }
    }

    private void RaisePurchaseCanceledEvent()
    {
        if (OnPurchaseCanceled != null)
        {
            OnPurchaseCanceled(popup);
        }
    }
    #endregion

    #region Events
    public void ItemPurchaseSuccessfuly()
    {
        // The next popup is set before Close so it is queued when closing begins; the reference is
        // then cleared.
        popup.SetNextPopup(purchaseInfoPopup, true);
        popup.Close(true, true);

        purchaseInfoPopup = null;
    }

    public void ItemPurchaseFailed()
    {
        popup.SetNextPopup(purchaseInfoPopup, true);
        popup.Close(true, true);

        purchaseInfoPopup = null;
    }
    #endregion

    #region Analytics
    public void OnTransactionButtonPressed(string name)
    {
        // The first press of a name stores 1, the next 2, and so on.
        int cnt = _transactionButtons.ContainsKey(name) ? _transactionButtons[name] : 0;
        _transactionButtons[name] = cnt + 1;
    }

    public void OnTransactionButtonCompleted(string name)
    {
        int cnt = _transactionCompleted.ContainsKey(name) ? _transactionCompleted[name] : 0;
        _transactionCompleted[name] = cnt + 1;
    }
    #endregion

    #region Popup Callbacks
    public override void OnButtonStatusChanged(bool enabled)
    {
        base.OnButtonStatusChanged(enabled);
        // While isTabsDisabled is set, tab buttons keep their state but the sub content is still
        // toggled.
        if (!isTabsDisabled)
        {
            foreach (TabButton tb in tabButtons)
                tb.isActive = enabled;
        }
        if (_subContent != null) _subContent.SetInputEnabled(enabled);
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        if (_subContent != null)
        {
            _subContent.OnCloseButtonPressed();
        }

        // Raised after the sub content has handled the close.
        RaisePurchaseCanceledEvent();
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
    }
    #endregion

    [Serializable]
    public struct TabSettings
    {
        /// <summary>
        /// Must equal the tab button's buttonName, which InitTop copies from here.
        /// </summary>
        public string name;
        public string textId;
        /// <summary>
        /// Prefab expected to carry a StoreSubContent component.
        /// </summary>
        public GameObject content;
    }
}
