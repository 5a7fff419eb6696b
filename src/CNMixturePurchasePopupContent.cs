/*
 * Lets the player pick one of two payment methods. Each button passes its PayType to the callback
 * given to Init and closes the popup. The close button cancels the pending purchase, and leaving
 * the screen fires the optional close action.
 */
using UnityEngine;
using System;

public class CNMixturePurchasePopupContent : PopupContent
{
    [Header("LinkObject")]
    public StandardButton zhiFuBaoButton;
    public StandardButton weiXinButton;

    private Action<PayType> callBack;


    public Action onCNMixturePurchasePopupClose;

    public CNMixturePurchasePopupContent()
    {
    }

    /// <summary>
    /// Must run before any button press, because the handler calls callBack without a null check.
    /// </summary>
    public void Init(Action<PayType> callBack)
    {
        this.callBack = callBack;
    }
	
	protected virtual void On_ButtonUp(Button button)
	{
	    if (button.buttonName == "ZhiFuBao")
	    {
	        print("On_ButtonUp");
	        callBack(PayType.alipay);
	        popup.Close(true,true);
	    }
        else if (button.buttonName == "WeiXin")
	    {
	        print("On_ButtonUp");
	        callBack(PayType.wechat);
            popup.Close(true, true);
        }
	}


    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        PurchaseManager.Cancel();
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        if (onCNMixturePurchasePopupClose != null)
        {
            onCNMixturePurchasePopupClose();
        }
    }
}
