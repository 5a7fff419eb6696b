using UnityEngine;
using I2.Loc;

public class CNHardCoinBadge : MonoBehaviour {
  
  [Header("Linked Objects")]
  public TMPro.TextMeshPro presentText;
  public SpriteRenderer bg;

  public void Init (string aPresentText) {
	// The term is translated before display; despite the variable name this is the badge text.
	string coin = LocalizationManager.GetTermTranslation (aPresentText);
	presentText.text = coin;
  }
}
