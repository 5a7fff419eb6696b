/*
 * Sets the localized title, body and acknowledgement text of a notice popup, hides its close
 * button, and closes the popup when the confirm button is released.
 */
using I2.Loc;
using UnityEngine;
using TMPro;

public class CNAndroidWeiXinNoticeContent : PopupContent
{
    public TextMeshPro contentLabel;
    public TextMeshPro iSeeLabel;

    public void Init()
    {
        string titleString = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/NOTICE_TITLE");
        popup.SetTitleText(titleString);

        string contentString = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/NOTICE_CONTENT");
        contentLabel.text = contentString;

        string iSeeString = LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/I_SEE");
        iSeeLabel.text = iSeeString;

        popup.ShowCloseButton(false);
    }

    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        // Only this exact button name closes the popup; other buttons are ignored, and with the
        // close button hidden this is the only dismissal shown here.
        if (buttonName == "Confirn Button")
        {
            popup.Close();
        }
    }
}
