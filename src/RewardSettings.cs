/*
 * Reads only a type id and reward type and skips base parsing, so the inherited item fields keep
 * their defaults.
 */
using UnityEngine;
using System.Xml;

public class RewardSettings : BasePropSettings
{

	public int typeId;
	public string rewardType;

	public RewardSettings(XmlNode node) : base (node)
	{

	}

	protected override void OnParseNode ()
	{
		this.typeId = GetInt("typeId");
		this.rewardType = GetString("rewardType");
	}
}
