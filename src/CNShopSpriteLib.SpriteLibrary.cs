/*
 * Looks up shop sprites in the SpriteLibrary base by prefixing a category, so
 * GetPropSpriteWithName("Bomb") requests "Prop_Bomb" and coin names get "Coin_".
 */
using UnityEngine;

/// <summary>
/// CN shop sprite lib.
/// </summary>
public class CNShopSpriteLib : SpriteLibrary
{
	/// <summary>
	/// Gets the coin sprite with name.
	/// </summary>
	/// <returns>The coin sprite with name.</returns>
	/// <param name="spriteName">Sprite name.</param>
	public Sprite GetCoinSpriteWithName ( string spriteName )
	{
		Sprite sprite = GetSprite ("Coin_" + spriteName);
		return sprite;
	}

	public Sprite GetPropSpriteWithName(string spriteName)
	{
		Sprite sprite = GetSprite("Prop_" + spriteName);
		return sprite;
	}
}
