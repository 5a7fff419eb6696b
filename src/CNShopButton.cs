/*
 * Opens the shop popup on its first tab when tapped and hands the popup to the side-button
 * controller.
 */
using UnityEngine;
using Holoville.HOTween;

public class CNShopButton : CNMapSideButton {

    protected override void On_ButtonUp(Button button)
    {
        Popup popup = PopupManager.CreateShop("CNShopButton");
        (popup.content as CNShopContent).ShowTab(0);
        popup.Show(true, true);
        OnOpenNewPopup(popup);
    }
}
