/*
 * Extends the error popup so that, when Init received true, closing it runs onCNErrorPopupClose if
 * that callback is assigned.
 */
using UnityEngine;

public class CNErrorPopupContent : ErrorPopupContent
{
    public System.Action onCNErrorPopupClose;
    private bool callBackIndex;
    public void Init(bool argCallBackIndex)
    {
        this.Init();
        callBackIndex = argCallBackIndex;
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        if (callBackIndex && onCNErrorPopupClose != null)
        {
            this.onCNErrorPopupClose();
        }
    }
}
