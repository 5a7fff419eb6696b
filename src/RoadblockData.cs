/*
 * Holds how many stars a roadblock needs in each mode, either given directly or read from
 * attributes of an XML element.
 */
using System;
using System.Xml;

public class RoadblockData
{
    private string _id;
    private int _casualStarCount;
    private int _ninjaStarCount;

    public RoadblockData(string id, int casualStarCount, int ninjaStarCount)
    {
        _id = id;
        _casualStarCount = casualStarCount;
        _ninjaStarCount = ninjaStarCount;
    }

    /// <summary>
    /// Each attribute is optional, and a missing id stays null. A missing or non-numeric star count
    /// ends up 0, because TryParse writes 0 on failure, so bad star text doesn't throw.
    /// </summary>
    public RoadblockData(XmlNode xmlNode)
    {
        XmlAttributeCollection attributes = xmlNode.Attributes;
        XmlNode nodeId = attributes.GetNamedItem("id");
        if (nodeId != null)
        {
            _id = nodeId.Value;
        }
        XmlNode casualNode = attributes.GetNamedItem("casualStar");
        if (casualNode != null)
        {
            Int32.TryParse(casualNode.Value, out _casualStarCount);
        }
        XmlNode ninjaNode = attributes.GetNamedItem("ninjaStar");
        if (ninjaNode != null)
        {
            Int32.TryParse(ninjaNode.Value, out _ninjaStarCount);
        }
    }

    public string id
    {
        get { return _id; }
    }

    public int casualStarCount
    {
        get { return _casualStarCount; }
    }

    public int ninjaStarCount
    {
        get { return _ninjaStarCount; }
    }
}
