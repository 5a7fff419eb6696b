/*
 * Shows a coin-reward popup: Init puts the reward amount into a localized description, with a
 * fixed coin icon. The Collect button only closes the popup.
 */
using TMPro;
using UnityEngine;

public class CNVideoAdRewardContent : PopupContent
{
    [Header("Linked Objects")]
    public TextMeshPro descLabel;
    public SpriteRenderer icon;
    public StandardButton buttonCollect;
    public CNShopSpriteLib itemSpriteLib;

    private string spriteName = string.Empty;
    public void Init(int rewardNum)
    {
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE"));
        // rewardNum fills the {0} slot of the localized coin-count template.
        descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), rewardNum);
        icon.sprite = itemSpriteLib.GetCoinSpriteWithName("Pack2");
        buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }

    public virtual void On_ButtonUp(Button button)
    {
        // Closing the popup is the only action taken here.
        if (button.buttonName == "Collect")
        {
            popup.Close();
        }
    }
}
