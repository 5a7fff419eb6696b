/*
 * Pairs a store SKU id with its price, read from an XML node's "sku" and "cost" children or passed
 * in directly.
 */
using System.Xml;


public class SKUSettings 
{
	public string skuId;
	public float price;

	/// <summary>
	/// With a null node both fields keep their defaults, null and 0.
	/// </summary>
	public SKUSettings(XmlNode node = null){
		if (node != null) {
			skuId = XmlDataHelper.GetStringFromChild (node, "sku");
			price = XmlDataHelper.GetFloatFromChild (node, "cost");
		}
	}

	public SKUSettings(string aID, float aPrice){
		skuId = aID;
		price = aPrice;
	}
}
