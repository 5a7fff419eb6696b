/*
 * Holds the configuration of one item, read from an XML element: its key attribute, display name,
 * normal, special and time-based costs, starting and maximum amounts, and an extra data node kept
 * raw. The constructor builds the cost objects from the nested cost element. _Change later edits
 * the maximum and the cost counts at runtime and reports the change through the InGameItem linked
 * by _SetInGameItem.
 */
using System.Xml;

public class InGameItemSettings
{
    private string _key;
    private string _name;
    private InGameItemCost _cost;
    private InGameItemCost _specialCost;
    private InGameItemTimeCost _timeCost;
    private int _firstStartAmount;
    private int _maxAmount;
    /// <summary>
    /// Kept as the original node so callers can read item-specific fields that the constructor
    /// doesn't parse.
    /// </summary>
    private XmlNode _extraDataXML;

    /// <summary>
    /// Back-reference set by InGameItem._SetSettings. It stays null until then, and _Change passes
    /// it to the change event.
    /// </summary>
    private InGameItem inGameItem;

    public InGameItemSettings(XmlNode xmlNode)
    {
        // The key comes from an attribute, while every other value comes from child elements;
        // unrecognised names are ignored.
        _key = xmlNode.Attributes.GetNamedItem("key").Value;
        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            string name = node.Name;
            if (name == "name")
            {
                _name = node.InnerText;
            }
            else if (name == "cost")
            {
                foreach (XmlNode costNode in node.ChildNodes)
                {
                    name = costNode.Name;
                    if (name == "normal")
                    {
                        _cost = new InGameItemCost(costNode.ChildNodes);
                    }
                    else if (name == "special")
                    {
                        _specialCost = new InGameItemCost(costNode.ChildNodes);
                    }
                    else if (name == "time")
                    {
                        _timeCost = new InGameItemTimeCost(costNode.ChildNodes);
                    }
                }
                // Without a special element, the special cost copies the normal one into a
                // separate object. E.g. normal Hard, 10, 1 gives a special Hard, 10, 1, so a later
                // change to one leaves the other as it is.
                if (_specialCost == null)
                {
                    _specialCost = new InGameItemCost(_cost.coinType, _cost.cost, _cost.itemCount);
                }
            }
            else if (name == "settings")
            {
                foreach (XmlNode settingsNode in node.ChildNodes)
                {
                    name = settingsNode.Name;
                    if (name == "firstStartAmount")
                    {
                        // Settings absent from the XML stay 0.
                        _firstStartAmount = int.Parse(settingsNode.InnerText);
                    }
                    else if (name == "maxAmount")
                    {
                        _maxAmount = int.Parse(settingsNode.InnerText);
                    }
                }
            }
            else if (name == "extraData")
            {
                _extraDataXML = node;
            }
        }
    }

    public string key
    {
        get { return _key; }
    }

    public string name
    {
        get { return _name; }
    }

    public InGameItemCost cost
    {
        get { return _cost; }
    }

    public InGameItemCost specialCost
    {
        get { return _specialCost; }
    }

    public InGameItemTimeCost timeCost
    {
        get { return _timeCost; }
    }

    public int firstStartAmount
    {
        get { return _firstStartAmount; }
    }

    public int maxAmount
    {
        get { return _maxAmount; }
    }

    public XmlNode extraDataXML
    {
        get { return _extraDataXML; }
    }

    /// <summary>
    /// Negative maxAmount and maxAutoFillCount are raised to 0 first, and the item counts change
    /// only when positive.
    /// </summary>
    public void _Change(int maxAmount, int maxAutoFillCount, int costItemCount = -1, int specialCostItemCount = -1, bool silence = false)
    {
        if (maxAmount < 0)
        {
            maxAmount = 0;
        }
        if (maxAutoFillCount < 0)
        {
            maxAutoFillCount = 0;
        }
        _maxAmount = maxAmount;
        if (costItemCount > 0)
        {
            // Passing -1 for the amount keeps the price and changes only how many items it buys.
            cost._Change(-1, costItemCount);
        }
        if (specialCostItemCount > 0)
        {
            specialCost._Change(-1, specialCostItemCount);
        }
        // The time cost ignores values that aren't positive, so a maxAutoFillCount clamped to 0
        // leaves the existing limit in place; e.g. _Change(5, -3) sets maxAmount to 5 and keeps
        // the old auto-fill count.
        _timeCost._Change(-1, -1, maxAutoFillCount);

        if (!silence)
        {
            EventManager.InGameItemChanged(inGameItem);
        }
    }

    public void _SetInGameItem(InGameItem parent)
    {
        inGameItem = parent;
    }
}
