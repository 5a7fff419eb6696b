/*
 * Shows an offer's icon sprite with an optional count label. The label appears only for a positive
 * count with a colour other than None; Black selects one font material, any other colour the brown
 * one. The count follows an "x" wrapped in a rich-text colour tag.
 */
using UnityEngine;

public class StoreOfferIcon : MonoBehaviour
{
	#region Enums
	public enum LabelColor { None, Black, Brown }
	#endregion

	#region Public Members
	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;

	[Header("Materials")]
	public Material blackLabelMaterial;
	public Material brownLabelMaterial;
	#endregion

	public void Init(Sprite iconSprite, int count, LabelColor labelColor)
	{
		GetComponent<SpriteRenderer>().sprite = iconSprite;

		if (count > 0 && labelColor != LabelColor.None)
		{
			label.gameObject.SetActive(true);
			label.fontMaterial = labelColor == LabelColor.Black ? blackLabelMaterial : brownLabelMaterial;
			label.text = "<#ffd600>x</color>" + count;
		}
		else
		{
			label.gameObject.SetActive(false);
		}
	}

	public Vector2 size
	{
		get
		{
            // Read from the renderer's current world-space bounds on each call, so scale changes
            // are reflected.
            return GetComponent<SpriteRenderer>().bounds.size;
		}
	}
}
