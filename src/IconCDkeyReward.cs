/*
 * Holds an icon renderer and a text label, with no behavior.
 */
using UnityEngine;

public class IconCDkeyReward : MonoBehaviour {

	public SpriteRenderer icon;
	public TMPro.TextMeshPro lable;
}
