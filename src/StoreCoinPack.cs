/*
 * Reads one coin pack from an XML element: the id comes from its "id" attribute and the name,
 * sprite, amount and cost from child elements of those names. The values are exposed only through
 * read-only properties.
 */
using System.Xml;

public class StoreCoinPack
{
	protected CoinType _coinType;
	protected string _id;
	protected string _name;
	protected string _spriteName;
	protected int _amount;
	protected int _cost;


	public StoreCoinPack(CoinType type, XmlNode xmlNode)
	{
		_coinType = type;
		// GetNamedItem returns null when the attribute is absent, so a node without an id throws
		// here.
		_id = xmlNode.Attributes.GetNamedItem("id").Value;

		foreach (XmlNode child in xmlNode.ChildNodes)
		{
			// Unknown child names are ignored, missing ones keep their defaults (null or 0), and a
			// repeated child overwrites the earlier value.
			switch (child.Name)
			{
				case "name":
					_name = child.InnerText;
					break;
				case "sprite":
					_spriteName = child.InnerText;
					break;
				case "amount":
					// int.Parse throws on text that is not a whole number.
					_amount = int.Parse(child.InnerText);
					break;
				case "cost":
					_cost = int.Parse(child.InnerText);
					break;
			}
		}
	}

	#region Properties
	public CoinType coinType { get { return _coinType; } }
	public string id { get { return _id; }}
	public string name { get { return _name; }}
	public string spriteName { get { return _spriteName; }}
	public int amount { get { return _amount; }}
	public int cost { get { return _cost; }}
	#endregion
}
