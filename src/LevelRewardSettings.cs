/*
 * Replaces base parsing entirely, so only id and the rewards dictionary are filled. The rewards
 * field initializer has already run before the base constructor calls this override.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class LevelRewardSettings : BasePropSettings
{
	public Dictionary<string, int> rewards = new Dictionary<string, int>();

	private RewardSettings[] rewardSettings;

	public LevelRewardSettings(XmlNode node) : base (node)
	{

	}

	protected override void OnParseNode ()
	{
		this.id = GetString("id");
		// rewards
		string raw = GetString("rewards");
		string[] splittedRewards = raw.Split(new char[]{','});
		if(splittedRewards != null)
		{
			// Reads key and count pairs, so "coin,50,gem,2" yields coin→50 and gem→2. A repeated
			// key makes Add throw.
			for(int i = 0 ; i < splittedRewards.Length ; i+=2) {
				this.rewards.Add(splittedRewards[i], int.Parse(splittedRewards[i+1]));
			}
		}
	}
}
