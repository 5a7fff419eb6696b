/*
 * Reads one coin purchase entry from an XML element: the id attribute, plus name, sprite, amount
 * and cost child elements, all exposed read-only.
 */
using UnityEngine;
using System.Xml;

public class CoinPurchaseSettings {

	protected string _id;
	protected string _name;
	protected string _spriteName;
	protected int _amount;
	protected int _cost;

	public CoinPurchaseSettings (XmlNode xmlNode) {
		// A missing id attribute throws here, because GetNamedItem returns null.
		_id = xmlNode.Attributes.GetNamedItem("id").Value;

		foreach (XmlNode node in xmlNode.ChildNodes) {
			switch(node.Name) {
			case "name":
				_name = node.InnerText;
				break;
			case "sprite":
				_spriteName = node.InnerText;
				break;
			case "amount":
				// Unknown children are ignored, missing ones keep their defaults, and non-numeric
				// amount or cost text throws from int.Parse.
				_amount = int.Parse(node.InnerText);
				break;
			case "cost":
				_cost = int.Parse(node.InnerText);
				break;
			default:
				break;
			}
		}
	}

	public string id {
		get {
			return _id;
		}
	}

	public string name {
		get {
			return _name;
		}
	}

	public string spriteName {
		get {
			return _spriteName;
		}
	}

	public int amount {
		get {
			return _amount;
		}
	}

	public int cost {
		get {
			return _cost;
		}
	}
}
