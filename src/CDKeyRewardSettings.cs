/*
 * Extends item parsing with a booster type. Its own name and amount fields hide the base fields
 * and are filled after base parsing.
 */
using UnityEngine;
using System.Xml;

public class CDKeyRewardSettings : BasePropSettings
{
	public string name;
	public BoosterType boosterType;
	public int amount;

	public CDKeyRewardSettings(XmlNode node) : base (node)
	{

	}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		name 			= GetString("name");
		amount 			= GetInt("amount");
		boosterType 		= (BoosterType)GetInt("boosterType");
	}
}
