/*
 * Describes a gift pack. After base parsing it reads display keys, purchase limits, a comparison
 * price and a pack type. It then exposes values derived for display: a price ratio, a best-label
 * flag and a localized remaining-count line.
 */
using UnityEngine;
using System.Xml;
using I2.Loc;
public class GiftPackSettings : BasePropSettings
{
    public bool enabled;
    public string titleKey;
    public string contentTitleKey;
    public string contentDescKey;
    public int limitCount;
    public int leftCount;
    public int fakeCost;
    public int bestIndex;

    public PackType packType;

    public GiftPackSettings(XmlNode node) : base (node)
	{
		
	}

    public float fakeDiscount
    {
        get
        {
            // Float ratio of the real price to the shown price, so cost 30 against fakeCost 60
            // gives 0.5. When fakeCost is 0 the result is infinity, or NaN if cost is also 0.
            return (float)cost / fakeCost;
        }
    }

    public bool isShowBestLabel
    {
        get
        {
            return bestIndex != 0;
        }
    }

    public string onlyLeftCountStr
    {
        get
        {
            // Both counts must be positive; otherwise the result is empty. The localized template
            // is filled with leftCount.
            if (limitCount > 0 && leftCount > 0)
            {
                return string.Format(LocalizationManager.GetTermTranslation("GIFT_PACK/PACK_ONLY_LEFT"), leftCount);
            }

            return string.Empty;
        }
    }

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

        enabled = GetBool("enabled");
        titleKey = GetString("titleKey");
        contentTitleKey = GetString("contentTitleKey");
        contentDescKey = GetString("contentDescKey");
        limitCount = GetInt("limitCount");
        this.leftCount		= GetInt("leftCount");
        fakeCost = GetInt("fakeCost");
        this.bestIndex		= GetInt("bestIndex");

        packType = (PackType)GetInt("packType");
	}
}
