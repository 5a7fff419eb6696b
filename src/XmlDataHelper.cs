/*
 * Static helpers for reading and editing XML. Child lookups take an XPath relative to a node,
 * typed getters turn a missing node or child into empty string, 0 or false, and setters update a
 * child's text or append a new element when it is absent.
 */
using System;
using System.Xml;
using System.Globalization;
public class XmlDataHelper
{
	/// <summary>
	/// key is an XPath relative to root; gives the first match or null.
	/// </summary>
	public static XmlNode GetChildNode(XmlNode root, string key)
	{
		return root.SelectSingleNode(key);
	}

	/// <summary>
	/// Matches elements by tag name anywhere in the document, not only direct children.
	/// </summary>
	public static XmlNodeList GetNodesFromDoc(XmlDocument doc, string key)
	{
		return doc.GetElementsByTagName(key);
	}

	/// <summary>
	/// 获取Doc文件中根据Key值找到的一个节点
	/// 默认查找第一个符合条件的，如果有多个要求请自行调用XmlDataHelper.GetNodesFromDoc获取多个节点
	/// </summary>
	/// <param name="doc">XML Document Object</param>
	/// <param name="key">Key to get nodes</param>
	public static XmlNode GetSingleNodeFromDoc(XmlDocument doc, string key)
	{
		XmlNodeList nodeList = GetNodesFromDoc(doc, key);
		if (nodeList != null && nodeList.Count > 0)
		{
			return nodeList[0];
		}
		return null;
	}

	/// <summary>
	/// Null node and missing child both give an empty string, indistinguishable from an empty
	/// element.
	/// </summary>
	public static string GetStringFromChild(XmlNode node, string key)
	{
		if (node == null) return string.Empty;

		XmlNode childNode = GetChildNode(node, key);
		if (childNode == null) return string.Empty;

		return childNode.InnerText;
	}

	public static int GetIntFromChild(XmlNode node, string key)
	{
		string text = GetStringFromChild(node, key);
        if (String.IsNullOrEmpty(text)) return 0;


	    // int.Parse throws on non-numeric text and parses with the current culture. The double
	    // and float getters below also throw on non-numeric text but parse with the invariant culture.
	    return int.Parse(text);
	}

    public static double GetDoubleFromChild(XmlNode node, string key)
    {
        string text = GetStringFromChild(node, key);
        if (String.IsNullOrEmpty(text)) return 0;


        // "1.5" parses the same whatever the device locale.
        return double.Parse(text, CultureInfo.InvariantCulture);
    }

    public static float GetFloatFromChild(XmlNode node, string key)
    {
        string text = GetStringFromChild(node, key);
        if (String.IsNullOrEmpty(text)) return 0f;


        return float.Parse(text, CultureInfo.InvariantCulture);
    }

	public static bool GetBoolFromChild(XmlNode node, string key)
	{
		return ParseBool(GetStringFromChild(node, key));


	}

	/// <summary>
	/// The attribute must exist: a missing one gives a null entry and reading Value then throws.
	/// </summary>
	public static string GetAtrribiute (XmlNode node, string key){
		return node.Attributes [key].Value;
	}

	/// <summary>
	/// Case-insensitive "true" or "1" is true; anything else, including "yes" or empty, is false.
	/// </summary>
	public static bool ParseBool(string value)
	{
		if (string.IsNullOrEmpty(value)) return false;
		switch (value.ToLower())
		{
			case "true":
			case "1":
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Children of the first match of key, or null when nothing matches.
	/// </summary>
	public static XmlNodeList GetNodeListFromChild(XmlNode node, string key) 
	{
		XmlNode childNode = node.SelectSingleNode(key);
		if (childNode != null)
		{
			return childNode.ChildNodes;
		}
		return null;
	}

	/// <summary>
	/// 设置某个节点的InnerText
	/// </summary>
	/// <param name="value">InnerText Value</param>
	/// <param name="node">Node Object</param>
	public static bool SetNodeInnerText(XmlNode node, string value)
	{
		if (node != null)
		{
			node.InnerText = value;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 通过Xml相对路径修改Xml的InnerText值
	/// </summary>
	/// <param name="node">当前的节点</param>
	/// <param name="path">目标的相对路径</param>
	/// <param name="value">要赋的值</param>
	public static bool SetNodeValueByPath(XmlNode node, string path, object value)
	{
		// False when path matches nothing; no node is created.
		return XmlDataHelper.SetNodeInnerText(GetChildNode(node, path), value.ToString ());
	}

	/// <summary>
	/// Non-numeric entries become 0 rather than throwing: "4","x","7" gives {4, 0, 7}; a null or
	/// empty list gives null.
	/// </summary>
	public static int[] GetIntArrayFromChild(XmlNodeList nodeList)
	{
		if (nodeList != null && nodeList.Count > 0)
		{
			int cnt = nodeList.Count;
			int[] intArray = new int[cnt];
			for (int i = 0; i < cnt;i++)
			{
				int num = 0;
				int.TryParse(nodeList[i].InnerText,out num);
				intArray[i] = num;
			}
			return intArray;
		}
		return null;
	}

	/// <summary>
	/// Returns the updated first matching child or the newly appended element.
	/// </summary>
	public static XmlNode SetNodeValue(XmlDocument doc, XmlNode rootNode, string nodeName, object value)
	{
		var node = GetChildNode (rootNode, nodeName);
		if (node != null) {
			node.InnerText = value.ToString ();
			return node;
		} else {
			return AppendNodeForParent (doc, rootNode, nodeName, value);
		}
	}

	// 为指定节点添加子节点
	public static XmlNode AppendNodeForParent(XmlDocument doc, XmlNode parentNode, string nodeName, object value)
	{
		XmlNode emptyNode = CreateEmptyNode (doc,nodeName);
		emptyNode.InnerText = value.ToString ();
		parentNode.AppendChild (emptyNode);
		return emptyNode;
	}

	// 创建空节点(不加入Xml结构中)
	public static XmlNode CreateEmptyNode(XmlDocument doc, string nodeName)
	{
		// Element with no namespace; it belongs to doc but stays detached until appended.
		return doc.CreateNode (XmlNodeType.Element,nodeName,string.Empty);
	}


}
