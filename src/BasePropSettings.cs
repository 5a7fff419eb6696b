/*
 * Holds the fields that all purchasable items share, read from an XML node. Unless the node is
 * null, the constructor calls the overridable OnParseNode and then UpdateData, and subclasses
 * extend parsing by overriding these hooks.
 */
using UnityEngine;
using System.Xml;

public class BasePropSettings : XmlData
{
	public string id;
	public string name;
	public int cost;
	public int costOriginal;
	public CoinType coinType;
	public int discount;
	public int amount;

	public PropType type;

	public BasePropSettings(XmlNode node) : base(node)
	{
		if(node == null) 
		{
			Debug.Log(">>>>> Xml Node is Null");
			return;
		}

		OnParseNode();
		UpdateData();
	}

	public bool isDiscount {
		get {
			return discount < 100;
		}
	}

	protected virtual void OnParseNode()
	{
		if(node == null) return;

		id 	 		= XmlDataHelper.GetAtrribiute(node, "id");
		name 		= XmlDataHelper.GetStringFromChild(node, "name");
		type 		= (PropType)XmlDataHelper.GetIntFromChild(node, "type");
		cost 		= XmlDataHelper.GetIntFromChild(node, "cost");
		coinType 	= (CoinType)XmlDataHelper.GetIntFromChild(node, "coinType");
		discount 	= XmlDataHelper.GetIntFromChild(node, "discount");
		amount 		= XmlDataHelper.GetIntFromChild(node, "amount");

		// Keeps the undiscounted price, then scales cost by discount percent and rounds up. For
		// example, 200 at 75 gives 150, and 10 at 99 gives ceil(9.9) = 10. A discount of 0 gives
		// cost 0.
		costOriginal = cost;
		if (isDiscount) {
			cost = Mathf.CeilToInt (cost * discount * 0.01f);
		}
	}

	protected virtual void UpdateData()
	{
	}
}
