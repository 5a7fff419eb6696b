using UnityEngine;
using TMPro;

/// <summary>
/// The count badge on a booster button.
/// </summary>
public class BoosterButtonBadge : MonoBehaviour {

	public TextMeshPro label;

	public virtual void SetNumber (int number) {
		label.text = number.ToString();
	}
}
