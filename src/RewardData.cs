using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Coins and items given as a reward. In XML: "hardCoin", "softCoin" and "vGoods", whose children
/// are named by item key with the count as text; vGoods random="1" gives one of them only.
/// </summary>
public class RewardData
{
	public string id;
	public int hardCoin;
	public int softCoin;
	public Dictionary<string, int> vGoods;
	public bool isVGoodsRandom;

	public RewardData(string anId, int aHardCoin, int aSoftCoin, Dictionary<string, int> aVGoods, bool anIsVGoodsRandom)
	{
		id = anId;
		hardCoin = aHardCoin;
		softCoin = aSoftCoin;
		vGoods = aVGoods;
		isVGoodsRandom = anIsVGoodsRandom;
	}

	public RewardData(string anId, XmlNodeList xmlNodes)
	{
		id = anId;
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "hardCoin":
					hardCoin = int.Parse(xmlNode.InnerText);
					break;
				case "softCoin":
					softCoin = int.Parse(xmlNode.InnerText);
					break;
				case "vGoods":
					vGoods = new Dictionary<string, int>();
					foreach (XmlNode goodNode in xmlNode.ChildNodes)
					{
						if (goodNode.NodeType == XmlNodeType.Element)
						{
							vGoods[goodNode.Name] = int.Parse(goodNode.InnerText);
						}
					}
					XmlNode randomNode = xmlNode.Attributes.GetNamedItem("random");
					isVGoodsRandom = randomNode != null && XmlDataHelper.ParseBool(randomNode.Value);
					break;
			}
		}
	}
}
