/*
 * Fills a bonus coin display. Init writes the count as plain digits and looks the caption up as a
 * localization term key.
 */
using UnityEngine;
using I2.Loc;

public class CNBonusCoin : MonoBehaviour {
  
  [Header("Linked Objects")]
  public TMPro.TextMeshPro coinNumber;
	public TMPro.TextMeshPro presentText;
	public SpriteRenderer bg;

	public void Init (int aCoinNumber, string aPresentText) {
		string coin = aCoinNumber.ToString();
		coinNumber.text = coin;
		presentText.text = LocalizationManager.GetTermTranslation (aPresentText);
	}
}
