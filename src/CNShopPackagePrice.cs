/*
 * Shows a package's current and original price in hard coins or currency, each with a matching
 * icon. Init stores the coin type, then lays out the discounted row followed by the original row.
 * Each row shows the icon for that type and formats the number as a plain integer for Hard or with
 * two decimals for Currency. It then puts the icon left of the centred number, using the text
 * width. The original row also places its title relative to its icon's new position. Any other
 * coin type logs an error and hides the number.
 */
using UnityEngine;

public class CNShopPackagePrice : MonoBehaviour
{
    public TMPro.TextMeshPro	originPriceTitle;
    public SpriteRenderer		originRmbIcon;
    public SpriteRenderer		originCoinIcon;
    public TMPro.TextMeshPro	originPriceNum;
    public TMPro.TextMeshPro	discountPrice;
    public SpriteRenderer		discouintCoinIcon;
    public SpriteRenderer		discountRmbIcon;
    public SpriteRenderer		cutOffMark;

    /// <summary>
    /// Must be set before the two Set methods run. Init stores it first.
    /// </summary>
    CoinType					coinType;

    public void Init( int originPriceInt, int discountPriceInt, CoinType argCoinType)
    {
        coinType = argCoinType;
        SetDiscountComponent(discountPriceInt);
        SetOriginComponent(originPriceInt);
    }

    void SetDiscountComponent(int discountPriceInt)
    {
        SpriteRenderer currentSprite = null;
        Vector3 offest = Vector3.zero;
        string numberString = string.Empty;

        // At most one of the two icons is active. Both are hidden for types other than Hard and
        // Currency.
        discouintCoinIcon.gameObject.SetActive(coinType == CoinType.Hard);
        discountRmbIcon.gameObject.SetActive(coinType == CoinType.Currency);

        if (coinType == CoinType.Hard) {
            offest.x = -0.089603F;
            offest.y = -0.01F;
            offest.z = 0F;
            currentSprite = discouintCoinIcon;
            // Hard shows a bare integer, for example 120 gives "120".
            numberString = discountPriceInt.ToString();
        }
        else if (coinType == CoinType.Currency) {
            offest.x = -0.104F;
            offest.y = 0.02F;
            offest.z = 0F;
            currentSprite = discountRmbIcon;
            // Currency always shows two decimals, for example 12 gives "12.00".
            numberString = discountPriceInt.ToString("#0.00");
        }
        else {
            Debug.LogError(">>>>>>CoinType Error");
            discountPrice.gameObject.SetActive(false);
        }


        // The text is set before positioning, so the icon is placed from the new text's width.
        discountPrice.text = numberString;
        SpriteSetPositionWithLabel(currentSprite, discountPrice, offest);
    }

    void SetOriginComponent(int originPriceInt)
    {
        SpriteRenderer currentSprite = null;
        Vector3 offest = Vector3.zero;
        Vector3 titleOffset = Vector3.zero;
        string numberString = string.Empty;

        // The title text is set first, so its width is known when it is placed beside the icon.
        originPriceTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("GIFT_PACK/CURRENT_PRICE");

        originCoinIcon.gameObject.SetActive(coinType == CoinType.Hard);
        originRmbIcon.gameObject.SetActive(coinType == CoinType.Currency);
        
        if (coinType == CoinType.Hard) {
            offest.x = -0.069962130F;
            offest.y = -0.01F;
            offest.z = 0F;

            // Offsets for placing the title relative to the coin icon.
            titleOffset.x = -0.049F;
            titleOffset.y = 0.01F;
            titleOffset.z = 0F;

            currentSprite = originCoinIcon;
            numberString = originPriceInt.ToString();
        }
        else if (coinType == CoinType.Currency) {
            offest.x = -0.055F;
            offest.y = -0.01F;
            offest.z = 0F;

            titleOffset.x = -0.05F;
            titleOffset.y = 0.01F;
            titleOffset.z = 0F;

            currentSprite = originRmbIcon;
            numberString = originPriceInt.ToString("#0.00");
        }
        else {
            Debug.LogError(">>>>>>CoinType Error");
            originPriceNum.gameObject.SetActive(false);
            originPriceTitle.gameObject.SetActive(false);
        }

        originPriceNum.text = numberString;
        SpriteSetPositionWithLabel(currentSprite, originPriceNum, offest);
        // Must run after the icon is placed, because the title is positioned from the icon's
        // updated location.
        LabelSetPositionWithSprite(originPriceTitle, currentSprite, titleOffset);
    }

    /// <summary>
    /// Centres relative to the label. With label x 0.2, width 0.3 and Hard offset -0.0896, x = 0.2
    /// - 0.15 - 0.0896 = -0.0396, and y drops by 0.01.
    /// </summary>
    void SpriteSetPositionWithLabel(SpriteRenderer sprite, TMPro.TextMeshPro label, Vector3 offest)
    {
        Vector3 temp = Vector3.zero;
        Vector3 labelPos = label.transform.localPosition;
        Vector3 spritePos = sprite.transform.localPosition;
        float textWidth = Duello.Utils.GetTextWidth(label, true);

        temp.x = labelPos.x - textWidth / 2F + offest.x;
        temp.y = labelPos.y + offest.y;
        temp.z = labelPos.z + offest.z;

        sprite.transform.localPosition = temp;
    }

    /// <summary>
    /// Positions the label from the sprite's position and the label's own width. With sprite x
    /// -0.04, title width 0.2 and offset -0.049, x = -0.04 - 0.1 - 0.049 = -0.189.
    /// </summary>
    void LabelSetPositionWithSprite(TMPro.TextMeshPro label, SpriteRenderer sprite, Vector3 offest)
    {
        Vector3 temp = Vector3.zero;
        Vector3 labelPos = label.transform.localPosition;
        Vector3 spritePos = sprite.transform.localPosition;
        float textWidth = Duello.Utils.GetTextWidth(label, true);

        temp.x = spritePos.x - textWidth / 2F + offest.x;
        temp.y = spritePos.y + offest.y;
        temp.z = spritePos.z + offest.z;

        label.transform.localPosition = temp;
    }
}
