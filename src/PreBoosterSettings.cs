/*
 * Extends item parsing with two chance values and a pre-booster type, all read after the base
 * fields. UpdateData only defers to the base hook.
 */
using UnityEngine;
using System.Xml;

public class PreBoosterSettings : BasePropSettings
{
    public int chance;
    public int chanceNijia;

    public PreBoosterType boosterType;

    public PreBoosterSettings(XmlNode node) : base(node)
	{
	}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

        this.chance = GetInt("chance");
        this.chanceNijia = GetInt("chanceNijia");
		this.boosterType = (PreBoosterType)GetInt("boosterType");
	}

	protected override void UpdateData ()
	{
		base.UpdateData ();
	}
}
