using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Fits a settings document to the user's segments. An element may carry a segment attribute of
/// the form "name:value", e.g. &lt;saveMe segment="price:B"&gt;. When the user's segment "name" is
/// "value", that element replaces its siblings of the same tag without a segment attribute;
/// otherwise it is removed. Documents without segment attributes stay as they are.
/// </summary>
public static class Segmentation
{
	public const string segmentAttribute = "segment";

	public static void SegmentDocument(XmlDocument doc, Dictionary<string, string> segments)
	{
		List<XmlNode> nodes = new List<XmlNode>();
		foreach (XmlNode node in doc.SelectNodes("//*[@" + segmentAttribute + "]"))
		{
			nodes.Add(node);
		}
		foreach (XmlNode node in nodes)
		{
			XmlNode parent = node.ParentNode;
			if (parent == null)
			{
				continue;
			}
			if (!IsInSegment(node.Attributes[segmentAttribute].Value, segments))
			{
				parent.RemoveChild(node);
				continue;
			}
			List<XmlNode> replaced = new List<XmlNode>();
			foreach (XmlNode sibling in parent.ChildNodes)
			{
				if (sibling != node && sibling.Name == node.Name && sibling.Attributes != null && sibling.Attributes[segmentAttribute] == null)
				{
					replaced.Add(sibling);
				}
			}
			foreach (XmlNode sibling in replaced)
			{
				parent.RemoveChild(sibling);
			}
			node.Attributes.RemoveNamedItem(segmentAttribute);
		}
	}

	private static bool IsInSegment(string segment, Dictionary<string, string> segments)
	{
		int index = segment.IndexOf(':');
		if (index < 0 || segments == null)
		{
			return false;
		}
		string value;
		return segments.TryGetValue(segment.Substring(0, index), out value) && value == segment.Substring(index + 1);
	}
}
