using UnityEngine;
using TMPro;

/// <summary>
/// A price tag showing an old price struck through and the new price.
/// </summary>
public class RealAndNewPriceTag : MonoBehaviour {

	public TextMeshPro realPriceLabel;
	public TextMeshPro newPriceLabel;
	public Material priceOverLineMaterial;
}
