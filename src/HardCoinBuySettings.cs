/*
 * Describes a hard-currency purchase option. It adds sprite, enabled flag, bonus and badge to the
 * base item data and precomputes the total amount granted.
 */
using UnityEngine;
using System.Xml;

public class HardCoinBuySettings : BasePropSettings {

	public string sprite;
    public bool enabled;
    public int bonus;
    public bool useBadge;

    public int amountTotal;

    public HardCoinBuySettings(XmlNode node) : base(node)
	{
		
	}

    public bool hasBonus
    {
        get
        {
            return bonus > 0;
        }
    }

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		if(node == null) return;

		sprite = GetString("sprite");
		enabled = GetBool("enabled");
        bonus = GetInt("bonus");
        this.useBadge 		= GetBool("badge");

        // Computed after the base amount is parsed, so 100 plus a bonus of 20 gives 120.
        this.amountTotal = amount + bonus;
	}
}
