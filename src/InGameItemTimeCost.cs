/*
 * Describes time-based refilling of an item: a duration, how many items each elapsed period
 * yields, and a limit that turns auto-fill on when positive. It is read from the time element of a
 * cost and edited through _Change.
 */
using System.Xml;

public class InGameItemTimeCost
{
    /// <summary>
    /// InGameItemTimer uses this as the length of one refill period, adding it to the item's fill
    /// start time.
    /// </summary>
    private int _amount;
    private int _itemCount;
    private int _maxAutoFillCount;

    public InGameItemTimeCost(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string name = node.Name;
            if (name == "amount")
            {
                _amount = int.Parse(node.InnerText);
            }
            else if (name == "itemCount")
            {
                _itemCount = int.Parse(node.InnerText);
            }
            else if (name == "maxAutoFillAmount")
            {
                _maxAutoFillCount = int.Parse(node.InnerText);
            }
        }
    }

    public int amount
    {
        get { return _amount; }
    }

    public int itemCount
    {
        get { return _itemCount; }
    }

    public int maxAutoFillCount
    {
        get { return _maxAutoFillCount; }
    }

    public bool autoFillEnabled
    {
        // A limit of 0 or less, including an absent element, means auto-fill is off.
        get { return _maxAutoFillCount > 0; }
    }

    /// <summary>
    /// Only positive arguments replace a value, so -1 keeps the current one.
    /// </summary>
    public void _Change(int amount, int itemCount, int maxAutoFillCount)
    {
        if (amount > 0)
        {
            _amount = amount;
        }
        if (itemCount > 0)
        {
            _itemCount = itemCount;
        }
        if (maxAutoFillCount > 0)
        {
            _maxAutoFillCount = maxAutoFillCount;
        }
    }
}
