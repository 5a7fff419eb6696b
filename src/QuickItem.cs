/*
 * Pairs quick item settings with a level 1 in-game item whose expiry is 0, and looks up its tips
 * and discount texts as localization terms.
 */
using UnityEngine;
using I2.Loc;

public class QuickItem {
	public InGameItem inGameItem;
	public QuickItemSettings settings;

	public bool isOnDiscount;
	public int recommendDiscountOneTurn;
	public int maxRecommendDiscountOneTurn = 1;

	public QuickItem (QuickItemSettings settings) {
		isOnDiscount = false;
		this.settings = settings;
		int level = 1;
		long expire = 0;
		inGameItem = new InGameItem(level, expire, settings.itemSettings);
	}

	/// <summary>
	/// Fixed at 0, whatever the settings hold.
	/// </summary>
	public float discountChance {
		get {
			return 0f;
		}
	}

	public string TipsText {
		get {
			return LocalizationManager.GetTermTranslation(settings.tipsKey);
		}
	}
	public string DiscountText {
		get {
			return LocalizationManager.GetTermTranslation(settings.discountKey);
		}
	}
}
