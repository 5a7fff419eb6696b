/*
 * Records the player's saved view of a special event: its name, version, bundle url, minimum level
 * and time window. It is read from and written to XML with the short element names n, v, u, ml, st
 * and et, so GetXMLNode and the list constructor must agree on them.
 */
using System.Xml;

public class SpecialEventUserData
{
    private string _eventName;
    /// <summary>
    /// The value constructor doesn't set this; only the XML constructor or the setter fill it.
    /// </summary>
    private string _url;
    private int _version;
    private long _minLevel;
    private long _startTime;
    private long _endTime;

    public SpecialEventUserData(string eventName, int version, long minLevel, long startTime, long endTime)
    {
        _eventName = eventName;
        _version = version;
        _minLevel = minLevel;
        _startTime = startTime;
        _endTime = endTime;
    }

    /// <summary>
    /// Reads the children of a saved element. Unknown names are skipped, missing ones stay 0 or
    /// null, and the numeric fields throw on text that isn't a number.
    /// </summary>
    public SpecialEventUserData(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string name = node.Name;
            if (name == "n")
            {
                _eventName = node.InnerText;
            }
            else if (name == "v")
            {
                _version = int.Parse(node.InnerText);
            }
            else if (name == "u")
            {
                _url = node.InnerText;
            }
            else if (name == "ml")
            {
                _minLevel = long.Parse(node.InnerText);
            }
            else if (name == "st")
            {
                _startTime = long.Parse(node.InnerText);
            }
            else if (name == "et")
            {
                _endTime = long.Parse(node.InnerText);
            }
        }
    }

    public string eventName
    {
        get { return _eventName; }
    }

    public long minLevel
    {
        get { return _minLevel; }
    }

    public long startTime
    {
        get { return _startTime; }
    }

    public long endTime
    {
        get { return _endTime; }
    }

    public string url
    {
        get { return _url; }
        set { _url = value; }
    }

    public int version
    {
        get { return _version; }
        set { _version = value; }
    }

    /// <summary>
    /// The element is named after the event itself, and the name is repeated in n so the list
    /// constructor can read it back from the children.
    /// </summary>
    public XmlNode GetXMLNode(XmlDocument xmlDoc)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, _eventName, string.Empty);
        XmlNode nameNode = xmlDoc.CreateNode(XmlNodeType.Element, "n", string.Empty);
        nameNode.InnerText = _eventName;
        node.AppendChild(nameNode);
        XmlNode verNode = xmlDoc.CreateNode(XmlNodeType.Element, "v", string.Empty);
        verNode.InnerText = _version.ToString();
        node.AppendChild(verNode);
        // Optional values are written only when set: an empty url and any min level, start or end
        // of 0 or less are left out. The reader then leaves them 0 or null, so a start of -5 is
        // read back as 0.
        if (!string.IsNullOrEmpty(_url))
        {
            XmlNode urlNode = xmlDoc.CreateNode(XmlNodeType.Element, "u", string.Empty);
            urlNode.InnerText = _url;
            node.AppendChild(urlNode);
        }
        if (_minLevel > 0)
        {
            XmlNode minLNode = xmlDoc.CreateNode(XmlNodeType.Element, "ml", string.Empty);
            minLNode.InnerText = _minLevel.ToString();
            node.AppendChild(minLNode);
        }
        if (_startTime > 0)
        {
            XmlNode staNode = xmlDoc.CreateNode(XmlNodeType.Element, "st", string.Empty);
            staNode.InnerText = _startTime.ToString();
            node.AppendChild(staNode);
        }
        if (_endTime > 0)
        {
            XmlNode etNode = xmlDoc.CreateNode(XmlNodeType.Element, "et", string.Empty);
            etNode.InnerText = _endTime.ToString();
            node.AppendChild(etNode);
        }
        return node;
    }
}
