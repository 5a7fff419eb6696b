using System;
using System.Xml;

/// <summary>
/// A boss of the "bosses" settings; the node is named after its BossType. Other names give None.
/// </summary>
public class BossData
{
	public BossType type;

	public BossData(XmlNode node)
	{
		type = DataManager.isEnumHas(node.Name, typeof(BossType)) ? (BossType)Enum.Parse(typeof(BossType), node.Name) : BossType.None;
	}
}
