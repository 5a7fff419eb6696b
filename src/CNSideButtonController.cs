/*
 * Collects CNMapSideButton components from the linked objects, initialises and wires each one, and
 * stacks the active ones in a column below this object, which sits near the screen's top-left. Any
 * button being shown or hidden triggers a new layout, and popups opened by buttons are passed on
 * through onPopupOpened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CNSideButtonController : MonoBehaviour
{
    #region Linked Object

    [Header("Linked Object")]
    public GameObject[] buttons;

    #endregion

    public Action OnShowAdVideoCDTip;

    private List<CNMapSideButton> sideButtons;

    private float buttonGapY = 1.28f;

    public Action<Popup> onPopupOpened;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        InitButtons();
        InitPos();
    }

    /// <summary>
    /// Each button's Init runs before its controller and callbacks are assigned, so show or hide
    /// changes made during Init are not reported; the final UpdateButtons lays them out anyway.
    /// </summary>
    private void InitButtons()
    {
        sideButtons = new List<CNMapSideButton>();

        foreach (GameObject b in buttons)
        {
            if (b != null)
            {
                CNMapSideButton cb = b.GetComponent<CNMapSideButton>();
                if (cb != null)
                {
                    cb.Init();
                    cb.controller = this;
                    cb.onButtonShow = OnButtonShow;
                    cb.onButtonHide = OnButtonHide;
                    sideButtons.Add(cb);
                }
            }
        }

        // Sorts higher y first and returns 0 for equal y, so the buttons' placement in the scene
        // sets the stacking order.
        sideButtons.Sort((CNMapSideButton btna, CNMapSideButton btnb) =>   // 按y从高到低排序
        {
            Vector3 ap = btna.transform.localPosition;
            Vector3 bp = btnb.transform.localPosition;
            int result = 0;
            if (ap.y > bp.y)
            {
                result = -1;
            }
            else if (ap.y < bp.y)
            {
                result = 1;
            }

            return result;
        });

        UpdateButtons();
    }

    private void InitPos()
    {
        float w2 = Device.orthoScreenWidth * 0.5f;
        float h2 = Device.orthoScreenHeight * 0.5f;

        // The column's top is placed 0.4 units right of the left margin and 1.57 units below the
        // top edge. For a screen 10 units wide, x is -5 + uiContentMargin + 0.4.
        var transY = 1.57f;
        var transX = 0.4f;
        // 设置好第一个位置。
        Vector3 pos = transform.localPosition;

        pos.x = -w2 + iSlash.Config.uiContentMargin + transX;
        pos.y = h2 - transY;

        transform.localPosition = pos;
    }

    /// <summary>
    /// Places active buttons at y = 0, -1.28, -2.56 and so on, skipping inactive ones: with three
    /// buttons and the middle one hidden, the others land at 0 and -1.28.
    /// </summary>
    public void UpdateButtons()
    {
        if (sideButtons == null)
        {
            return;
        }
        if (sideButtons.Count == 0)
        {
            return;
        }

        Vector3 pos = Vector3.zero;

        for (int i = 0; i < sideButtons.Count; i++)
        {
            CNMapSideButton c = sideButtons[i];

            if (c.gameObject.activeSelf)
            {
                c.SetPosition(pos);
                pos.y -= buttonGapY;
            }
        }
    }


    private void OnButtonHide(CNMapSideButton btn)
    {
        UpdateButtons();
    }

    private void OnButtonShow(CNMapSideButton btn)
    {
        UpdateButtons();
    }

    /// <summary>
    /// Called by buttons through OnOpenNewPopup; does nothing if no listener is set.
    /// </summary>
    public void OnButtonCallPopup(Popup popup)
    {
        if (onPopupOpened != null)
        {
            onPopupOpened(popup);
        }
    }
}
