/*
 * Keeps three name-to-sprite lists, filled in the inspector, for shop props, coin packs and gift
 * packs. Each public getter passes its own list to one shared lookup. That lookup logs an error
 * and returns null when no entry's name matches.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShopSpriteVO
{
	public string name;
	public Sprite sprite;

	/// <summary>
	/// Exact, case-sensitive match against this entry's name; any other name gives null.
	/// </summary>
	public Sprite GetSpriteWithName(string argName)
	{
		if(argName == name)
		{ return sprite; }

		return null;
	}
}

public class CNShopSpriteLib : MonoBehaviour
{
	[Header("Prop")]
	public List<ShopSpriteVO> propSpritesList;
	[Header("Coin")]
	public List<ShopSpriteVO> coinSpritesList;
	[Header("Gift Pack")]
	public List<ShopSpriteVO> giftPackSpritesList;

	public Sprite GetPropSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(propSpritesList,argName);
	}

	public Sprite GetCoinSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(coinSpritesList,argName);
	}

	public Sprite GetGiftPackSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(giftPackSpritesList,argName);
	}

	private Sprite GetSpriteWithListAndName(List<ShopSpriteVO> sList, string argName)
	{
		// The first match wins, so a duplicate name in one list hides later entries; the three
		// lists are searched separately.
		for (int i = 0; i < sList.Count; i++) 
		{
			if(string.Equals(argName, sList[i].name))
			{ return sList[i].sprite; }
		}
		Debug.LogError("Shop Sprite Lib Can't find sprite!!!");
		return null;
	}
}
