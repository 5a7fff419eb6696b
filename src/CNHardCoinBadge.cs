/*
 * Fills a hard coin badge caption by looking up the given localization term key.
 */
using UnityEngine;
using I2.Loc;

public class CNHardCoinBadge : MonoBehaviour {
  
  [Header("Linked Objects")]
  public TMPro.TextMeshPro presentText;
  public SpriteRenderer bg;

  public void Init (string aPresentText) {
	// The term is translated before display.
	presentText.text = LocalizationManager.GetTermTranslation (aPresentText);
  }
}
