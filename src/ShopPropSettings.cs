/*
 * Describes a shop item. After base parsing it reads limits, enabled flag, energy, display keys, a
 * maximum count and a duration. Title and description are looked up in localization on every
 * access, using the stored keys.
 */
using UnityEngine;
using System.Xml;
using I2.Loc;
public class ShopPropSettings : BasePropSettings
{
	public int limitCount;

	public bool enabled;

	public PreBoosterType preBoosterType;
	public BoosterType boosterType;

	public string titleKey;
	public string descKey;
	public int energyNum;
	public int maxCount;
	public int duration;

	public ShopPropSettings(XmlNode node) : base (node)
	{
		
	}
	
	public string title 
	{
		get
		{
            return LocalizationManager.GetTermTranslation( this.titleKey );
		}
	}
	public string desc
	{
		get
		{
            return LocalizationManager.GetTermTranslation( this.descKey );
		}
	}



	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		this.limitCount		= GetInt("limitCount");
		this.enabled 		= GetBool("enabled");
		// The boosterType element is read as a PreBoosterType. The BoosterType is then derived by
		// casting its number, so a value of 3 maps to whichever BoosterType is 3.
		this.preBoosterType	    = (PreBoosterType)GetInt("boosterType");
        this.energyNum		= GetInt("energyNum");
			
		boosterType		= GetBoosterType(preBoosterType);

		this.titleKey		= GetString("titleKey");
		this.descKey		= GetString("descKey");
		this.maxCount		= GetInt("maxCount");
		// This element name is capitalized, unlike the others.
		this.duration		= GetInt("Duration");
	}

	public BoosterType GetBoosterType(PreBoosterType pType)
	{
		return (BoosterType)pType;
	}
}
