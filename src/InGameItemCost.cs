/*
 * Describes one price of an item: which coin type is paid, how much, and how many items that buys.
 * It is built either from the child nodes of a cost element or from plain values, and
 * InGameItemSettings adjusts it later through _Change.
 */
using System.Xml;

public class InGameItemCost
{
    /// <summary>
    /// Stays Hard when the XML has no type element.
    /// </summary>
    private CoinType _coinType = CoinType.Hard;
    private int _cost;
    private int _itemCount;

    /// <summary>
    /// Unknown element names are skipped and missing ones leave the defaults. The type is read as
    /// an integer cast to CoinType, and int.Parse throws on text that isn't a number.
    /// </summary>
    public InGameItemCost(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string name = node.Name;
            if (name == "type")
            {
                _coinType = (CoinType)int.Parse(node.InnerText);
            }
            else if (name == "amount")
            {
                _cost = int.Parse(node.InnerText);
            }
            else if (name == "itemCount")
            {
                _itemCount = int.Parse(node.InnerText);
            }
        }
    }

    public InGameItemCost(CoinType coinType, int cost, int purchaseAmount)
    {
        _coinType = coinType;
        _cost = cost;
        _itemCount = purchaseAmount;
    }

    public CoinType coinType
    {
        get { return _coinType; }
    }

    public int cost
    {
        get { return _cost; }
    }

    public int itemCount
    {
        get { return _itemCount; }
    }

    /// <summary>
    /// Only positive arguments replace a value, so callers pass -1 to keep one; e.g. _Change(-1, 5)
    /// keeps the cost and sets the item count to 5.
    /// </summary>
    public void _Change(int amount, int itemCount)
    {
        if (amount > 0)
        {
            _cost = amount;
        }

        if (itemCount > 0)
        {
            _itemCount = itemCount;
        }
    }
}
