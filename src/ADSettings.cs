/*
 * Reads ad-reward tuning values from an XML node into public fields as soon as the object is
 * built, since the constructor calls Parse. When the node is null, Parse returns at once and every
 * field keeps its default.
 */
using UnityEngine;
using System.Xml;

public class ADSettings : XmlData
{
	public int rewardCoinSet;
	public int rewardCoinCD;
	public int[] rewardEnergySet;
	public int rewardEnergyCD;
	public int rewardRevieveChance;
	public int rewardRevieveCD;
	public int rewardRevieveMax;
	public int videoRewardMax;
	public int fullscreenActiveCount;

	public ADSettings(XmlNode node ) : base(node)
	{
		Parse();
	}

	public void Parse()
	{
		if(node == null) return;

		rewardCoinSet = GetInt("rewardCoinSet");
		rewardCoinCD  = GetInt("rewardCoinCD");

		// Passes '_' as the separator for this one array-valued element; every other setting is a
		// single integer.
		rewardEnergySet = GetIntArray("rewardEnergySet", '_');

		rewardEnergyCD = GetInt("rewardEnergyCD");
		rewardRevieveChance = GetInt("rewardRevieveChance");
		rewardRevieveCD = GetInt("rewardRevieveCD");
		rewardRevieveMax = GetInt("rewardRevieveMax");
		videoRewardMax = GetInt("videoRewardMax");
		fullscreenActiveCount = GetInt("fullscreenActiveCount");
	}
}
