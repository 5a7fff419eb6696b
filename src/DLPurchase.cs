/*
 * Holds one completed purchase (uniform id, receipt, transaction id, display price and currency
 * code) as read-only strings and converts it to and from XML. The XmlNode constructor reads child
 * elements by name, and CreateNode writes the same five names under a "p" element. Because of
 * this, a node made by CreateNode can be handed back to the constructor to rebuild an equal
 * object. Instances never change after construction; every property is a plain getter.
 */
using System.Xml;


public class DLPurchase 
{
    private string _uniformId;
    private string _receipt;
    private string _transactionId;
    private string _localizedPriceString;
    private string _currencyCode;

    public DLPurchase(string aUnibillId, string aReceipt, string aTransactionId, string aLocalizedPriceString,
        string aCurrencyCode)
    {
        _uniformId = aUnibillId;
        _receipt = aReceipt;
        _transactionId = aTransactionId;
        _localizedPriceString = aLocalizedPriceString;
        _currencyCode = aCurrencyCode;
    }

    /// <summary>
    /// Child order does not matter; unknown element names are ignored, a missing child leaves its
    /// field null, and if a name appears twice the last one read wins.
    /// </summary>
    public DLPurchase(XmlNode node)
    {
        // The element name of the passed node itself is never checked, so any parent whose
        // children use these names is accepted.
        foreach (XmlNode childNodeIterator in node.ChildNodes)
        {
            switch (childNodeIterator.Name)
            {
                case "uniformId":
                    _uniformId = childNodeIterator.InnerText;
                    break;
                case "receipt":
                    _receipt = childNodeIterator.InnerText;
                    break;
                case "transactionId":
                    _transactionId = childNodeIterator.InnerText;
                    break;
                case "localizedPriceString":
                    _localizedPriceString = childNodeIterator.InnerText;
                    break;
                case "currencyCode":
                    _currencyCode = childNodeIterator.InnerText;
                    break;
            }
        }
    }

    public string uniformId
    {
        get { return _uniformId; }
    }

    public string receipt
    {
        get { return _receipt; }
    }

    public string transactionId
    {
        get { return _transactionId; }
    }

    public string localizedPriceString
    {
        get { return _localizedPriceString; }
    }

    public string currencyCode
    {
        get { return _currencyCode; }
    }

    public XmlNode CreateNode(XmlDocument doc)
    {
        // The element is created with no namespace, and the child names written below must stay
        // identical to the case labels in the XML constructor or values will be lost on reload.
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "p", string.Empty);

        AppendValueToParent(doc, node, "uniformId", _uniformId);
        AppendValueToParent(doc, node, "receipt", _receipt);
        AppendValueToParent(doc, node, "transactionId", _transactionId);
        AppendValueToParent(doc, node, "localizedPriceString", _localizedPriceString);
        AppendValueToParent(doc, node, "currencyCode", _currencyCode);

        return node;
    }

    /// <summary>
    /// Each value becomes its own child element carrying the text, appended in call order under the
    /// parent.
    /// </summary>
    private void AppendValueToParent(XmlDocument doc, XmlNode parentNode, string nodeName, string value)
    {
        XmlNode childNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        childNode.InnerText = value;
        parentNode.AppendChild(childNode);
    }
}
