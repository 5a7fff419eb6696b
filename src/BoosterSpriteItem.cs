using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An inspector entry pairing a booster type with its sprite.
/// </summary>
[System.Serializable]
public class BoosterSpriteItem {

	public BoosterType type;
	public Sprite sprite;

	/// <summary>
	/// The first sprite listed for the type, or null.
	/// </summary>
	public static Sprite GetSprite (List<BoosterSpriteItem> items, BoosterType type) {
		foreach (BoosterSpriteItem item in items) {
			if (item.type == type) {
				return item.sprite;
			}
		}
		return null;
	}
}
