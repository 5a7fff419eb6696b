/*
 * Forwards each call unchanged to XmlDataHelper, so results and failures on missing children are
 * whatever that helper gives.
 */
using System.Xml;

/// <summary>
/// XmlDataHelper's calls in extension form, e.g. rootNode.GetStringFromChild("buildNumber").
/// </summary>
public static class XmlNodeExtensions
{
	public static string GetStringFromChild(this XmlNode node, string key)
	{
		return XmlDataHelper.GetStringFromChild(node, key);
	}

	public static int GetIntFromChild(this XmlNode node, string key)
	{
		return XmlDataHelper.GetIntFromChild(node, key);
	}

	/// <summary>
	/// Extends the document rather than a node; rootNode and the value are passed on as given.
	/// </summary>
	public static XmlNode SetNodeValue(this XmlDocument doc, XmlNode rootNode, string nodeName, object value)
	{
		return XmlDataHelper.SetNodeValue(doc, rootNode, nodeName, value);
	}
}
