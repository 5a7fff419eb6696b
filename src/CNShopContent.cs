/*
 * Drives a tabbed shop popup in which each entry in tabs pairs, by index, with the entry in
 * contents, so contents must be at least as long as tabs. Init links and initialises the
 * sub-contents, then ShowTab, ShowOnlyTab or a tab button press highlights one tab and shows only
 * its content. ShowOnlyTab also records its tab in unLockTouchTabIndex, and SetTabTouchable later
 * uses that to keep only the recorded tab enabled. Tab changes send analytics custom events.
 */
using System;
using UnityEngine;

public class CNShopContent : PopupContent
{
    public StandardButton[] tabs;
    public GameObject[] tabsCollinder;
    public CNShopSubContent[] contents;
    public Action<Popup> OnDragContent;
    int unLockTouchTabIndex = 10086;
    /// <summary>
    /// True only when unLockTouchTabIndex is a valid position in tabs, so the initial value does
    /// not lock anything unless it falls inside that range.
    /// </summary>
    bool isUnLockTouchTabIndexMarked => unLockTouchTabIndex >= 0 && unLockTouchTabIndex < tabs.Length;

    /// <summary>
    /// Every sub-content gets this as its parent, but Init runs only on those whose contentName
    /// equals their tab's buttonName.
    /// </summary>
    public void Init(string refererInfo)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton btn = tabs[i];
            CNShopSubContent sc = contents[i];
            sc.parentShopContent = this;
            if (sc.contentName == btn.buttonName)
            {
                sc.Init(refererInfo);
            }
        }

        Yodo1SDK.CustomEvent("Enter_Store", null);
    }
    public void ShowTab(int tabIndex)
    {
        // Only indexes 0, 1 and 2 log an event; other indexes still go through the highlight loop
        // below.
        switch (tabIndex)
        {
            case 0:
                Yodo1SDK.CustomEvent("Enter_Store_Package", null);
                break;
            case 1:
                Yodo1SDK.CustomEvent("Enter_Store_Prop", null);
                break;
            case 2:
                Yodo1SDK.CustomEvent("Enter_Store_Coin", null);
                break;
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton btn = tabs[i];
            CNShopSubTab subTab = btn.transform.GetComponent<CNShopSubTab>();
            CNShopSubContent sc = contents[i];
            // The selected tab gets a red label, an active content and an active tabUp marker.
            // Every other tab is reset, so an index outside tabs' range hides all contents.
            if (i == tabIndex)
            {
                btn.label.color = Color.red;
                sc.gameObject.SetActive(true);
                subTab.tabUp.gameObject.SetActive(true);
            }
            else
            {
                btn.label.color = Color.white;
                sc.gameObject.SetActive(false);
                subTab.tabUp.gameObject.SetActive(false);
            }
        }
    }

	public void ShowOnlyTab(int tabIndex)
    {
        // Recorded so that SetTabTouchable(true) later re-enables only this tab.
        unLockTouchTabIndex = tabIndex;
        switch (tabIndex)
        {
            case 0:
                Yodo1SDK.CustomEvent("Enter_Store_Package", null);
                break;
            case 1:
                Yodo1SDK.CustomEvent("Enter_Store_Prop", null);
                break;
            case 2:
                Yodo1SDK.CustomEvent("Enter_Store_Coin", null);
                break;
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton btn = tabs[i];
            CNShopSubTab subTab = btn.transform.GetComponent<CNShopSubTab>();
            CNShopSubContent sc = contents[i];
            if (i == tabIndex)
            {
                btn.label.color = Color.red;
                sc.gameObject.SetActive(true);
                subTab.tabUp.gameObject.SetActive(true);
            }
            else
            {
                btn.label.color = Color.white;
                // Unlike ShowTab, this also deactivates the other tab buttons, so only the chosen
                // tab stays usable.
                btn.SetActive(false);
                sc.gameObject.SetActive(false);
                subTab.tabUp.gameObject.SetActive(false);
            }
        }
    }

    private void On_ButtonUp(Button button)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton btn = tabs[i];
            CNShopSubTab subTab = btn.transform.GetComponent<CNShopSubTab>();
            CNShopSubContent sc = contents[i];
            // The pressed button is matched by its object name, not by buttonName as Init does.
            if (btn.name == button.name)
            {
                btn.label.color = Color.red;
                sc.gameObject.SetActive(true);
                subTab.tabUp.gameObject.SetActive(true);
            }
            else
            {
                btn.label.color = Color.white;
                sc.gameObject.SetActive(false);
                subTab.tabUp.gameObject.SetActive(false);
            }
        }
    }

    public void SetTabTouchable(bool touchIndex)
    {
        // For example, after ShowOnlyTab(2), SetTabTouchable(true) disables every tab and then
        // re-enables only tabs[2]. Passing false disables all tabs, whether or not an index is
        // recorded.
        if (touchIndex && isUnLockTouchTabIndexMarked)
        {
            for (var index = 0; index < tabs.Length; index++)
            {
                var standardButton = tabs[index];
                standardButton.SetActive(false);
            }
            tabs[unLockTouchTabIndex].SetActive(true);
        }
        else
        {
            for (var index = 0; index < tabs.Length; index++)
            {
                var standardButton = tabs[index];
                standardButton.SetActive(touchIndex);
            }
        }
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        // The callback runs after the base exit handling and receives this content's popup.
        if (OnDragContent != null)
        {
            OnDragContent(popup);
        }
    }
}
