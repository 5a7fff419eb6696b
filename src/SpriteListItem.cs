using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An inspector entry pairing a name with a sprite.
/// </summary>
[System.Serializable]
public class SpriteListItem {

	public string name;
	public Sprite sprite;

	/// <summary>
	/// The first sprite listed under the name, or null.
	/// </summary>
	public static Sprite GetSprite (List<SpriteListItem> items, string name) {
		foreach (SpriteListItem item in items) {
			if (item.name == name) {
				return item.sprite;
			}
		}
		return null;
	}
}
