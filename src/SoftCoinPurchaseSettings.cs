/*
 * Soft coin purchase entries read by the shared coin settings parser. GetCoinSettings returns the
 * first entry whose id equals the key, or null.
 */
using UnityEngine;
using System.Xml;

public class SoftCoinPurchaseSettings : CoinPurchaseSettings {

	public SoftCoinPurchaseSettings (XmlNode xmlNode) : base (xmlNode) {

	}

	public static SoftCoinPurchaseSettings GetCoinSettings (SoftCoinPurchaseSettings[] settings, string key) {
		foreach (SoftCoinPurchaseSettings setting in settings) {
			if (setting.id == key) {
				return setting;
			}
		}
		return null;
	}
}
