using System.Xml;

/// <summary>
/// One boss booster level of the "bossBoosters" settings; each child is named after its field.
/// </summary>
public class BossBoosterData
{
	public string key;
	public int cost;
	public CoinType coinType;
	public float power;

	public BossBoosterData(XmlNode node)
	{
		key = XmlDataHelper.GetStringFromChild(node, "key");
		cost = XmlDataHelper.GetIntFromChild(node, "cost");
		coinType = (CoinType)XmlDataHelper.GetIntFromChild(node, "coinType");
		power = XmlDataHelper.GetFloatFromChild(node, "power");
	}
}
