/*
 * Fills an about popup. Awake reads the bundle version and product name, sets the app-name label
 * and the version text, then hides the version label. Init points the scroller at the main camera,
 * shows one of two info labels by publish channel and fills both. The info text inserts appVersion
 * into a localized template, so it relies on Awake having run first.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class CNAboutContent : PopupContent 
{
	[Header("Linked Objects")]
    public Scroller scroller;

    public TextMeshPro labelAppName;
    public TextMeshPro labelVersion;
    public TextMeshPro labelInfoNormal;
    public TextMeshPro labelInfoCT;

    public string appVersion;
    public string appName;
    public string bundleVersion;
	
	public void Init() 
	{
        scroller.SetScrollCamera(Camera.main);
        scroller.contentSize = 1f;

        ShowLabelInfoWithChannel();
        SetAboutLabelContent();
	}

    private void Awake()
    {
        appVersion = Yodo1SDK.BundleVersion;
        appName = Application.productName;
        labelAppName.text = LocalizationManager.GetTermTranslation("ABOUT/APP_NAME");
        labelVersion.text = appVersion + " (" + BundleInfo.buildNumber + ")";

        labelVersion.gameObject.SetActive(false);
    }

    private void ShowLabelInfoWithChannel()
    {
        labelInfoNormal.gameObject.SetActive(true);
        labelInfoCT.gameObject.SetActive(false);
        // The CT channel shows the label that adds the intro term; any other channel keeps the
        // normal label.
        if (Yodo1SDK.publishChannelCode == PublishChannelCode.CT)
        {
            labelInfoNormal.gameObject.SetActive(false);
            labelInfoCT.gameObject.SetActive(true);
        }
    }

    private void SetAboutLabelContent()
    {
        labelInfoNormal.text = InfoString;
        labelInfoCT.text = InfoStringCT;
    }

    public string InfoString
    {
        get 
        {
            // The translated term is a format string, with appVersion as argument {0}.
            string infoString = string.Format(LocalizationManager.GetTermTranslation("ABOUT/INFO"), appVersion);
            return infoString;
        }
    }

    public string InfoStringCT 
    {
        get 
        {
            return (InfoString + "\n" + LocalizationManager.GetTermTranslation("ABOUT/INTRO")); 
        }
    }
}
