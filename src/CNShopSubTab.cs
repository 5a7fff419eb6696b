/*
 * Holds the up and down sprite renderers of one shop tab, set in the inspector; the class has no
 * logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CNShopSubTab : MonoBehaviour {

    [Header("Linked Objects")]
    public SpriteRenderer tabUp;
    public SpriteRenderer tabDown;
}
