/*
 * Reads a roadblock's unlock requirements and price from child elements through XmlDataHelper. It
 * stands apart from the XmlData base that the item classes use.
 */
using UnityEngine;
using System.Xml;

public class RoadblockSettings : object
{
    public string id;
    public int stars;
    public int ninjaStars;
    public int friendPoints;
    public int cost;
    public CoinType coinType;
    public int level;

    public RoadblockSettings ( XmlNode node )
    {
        // Unlike the item classes, id comes from a child element rather than an attribute.
        this.id = XmlDataHelper.GetStringFromChild(node, "id");
		this.stars = XmlDataHelper.GetIntFromChild(node, "stars");
        // The element name is singular, unlike the field.
        this.ninjaStars = XmlDataHelper.GetIntFromChild(node, "ninjaStar");
        this.friendPoints = XmlDataHelper.GetIntFromChild(node, "friendPoints");
        this.cost = XmlDataHelper.GetIntFromChild(node, "cost");
        this.coinType = (CoinType)XmlDataHelper.GetIntFromChild(node, "coinType");
        this.level = XmlDataHelper.GetIntFromChild(node, "level");
    }
}
