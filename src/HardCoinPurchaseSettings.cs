/*
 * Hard coin purchase entries read by the shared coin settings parser. GetCoinSettings returns the
 * first entry whose id equals the key, or null.
 */
using UnityEngine;
using System.Xml;

public class HardCoinPurchaseSettings : CoinPurchaseSettings {

	public HardCoinPurchaseSettings (XmlNode xmlNode) : base (xmlNode) {

	}

	public static HardCoinPurchaseSettings GetCoinSettings (HardCoinPurchaseSettings[] settings, string key) {
		foreach (HardCoinPurchaseSettings setting in settings) {
			if (setting.id == key) {
				return setting;
			}
		}
		return null;
	}
}
