/*
 * Holds a pre-booster's settings, its type and a count that starts at zero. boosterType
 * reinterprets the type's number as a BoosterType.
 */
using UnityEngine;

public class PreBooster {

	public PreBoosterType type;
	public int amount = 0;

	public PreBoosterSettings settings;

	public PreBooster( PreBoosterSettings set = null )
	{
		if(set != null)
		{
			settings = set;
			type = settings.boosterType;
			amount = 0;
		}
	}

	public BoosterType boosterType
	{
		get
		{
			return (BoosterType)type;
		}
	}
}
