/*
 * Holds one special event's settings read from an XML node. The constructor copies the id, bundle,
 * active flag and reward text from named children, builds the event's user data from the child
 * named data, and takes the event name from that data. A null node leaves every field at its
 * default.
 */
using UnityEngine;

public class SpecialEventSettings
{
	//--------------------------------------Property-------------------------------------
	public string id;
	public string eventName;
	public string bundleName;
	public bool isActive;
	public string rewardCoin;
	
	private System.Xml.XmlNode dataNode;
	public SpecialEventUserData eventUserData;
	//--------------------------------------PublicMethod---------------------------------
	public SpecialEventSettings(System.Xml.XmlNode node){
		if (node == null) {
			return;	
		}
		dataNode = node;
		id = XmlDataHelper.GetStringFromChild (node, "id");
		bundleName = XmlDataHelper.GetStringFromChild (node, "bundle");
		isActive = XmlDataHelper.GetBoolFromChild (node, "active");
		rewardCoin = XmlDataHelper.GetStringFromChild (node, "rewardCoin");
		eventUserData = CreateEventData (XmlDataHelper.GetChildNode (node, "data"));
		if (eventUserData != null) {
			eventName = eventUserData.eventName;
		}
	}

	/// <summary>
	/// Returns null when the data node is absent, in which case eventName stays null; otherwise the
	/// result is built from all of that node's children.
	/// </summary>
	public SpecialEventUserData CreateEventData(System.Xml.XmlNode node){
		if (node != null) {
			string dataType = XmlDataHelper.GetStringFromChild(node, "n");
			string type = null;
			int sTime = XmlDataHelper.GetIntFromChild(node, "v");
			long minLevel = XmlDataHelper.GetIntFromChild(node, "ml");
			long startTime = XmlDataHelper.GetIntFromChild(node, "st");
			long endTime = XmlDataHelper.GetIntFromChild(node, "et");
			SpecialEventUserData data = new SpecialEventUserData(node.ChildNodes);
			return data;
		}
		return null;
	}
}
