/*
 * Lays out a count label and an icon as one group centered on the object's origin, with a fixed
 * gap between them. The whole object is shown or hidden through a cached flag.
 */
using UnityEngine;
using TMPro;
using Ixtefen;

public class EnergyCostLabel : MonoBehaviour
{
	public TextMeshPro label;
    public SpriteRenderer icon;
	public float space = 0.1f;
	/// <summary>
	/// Starts true, so Show does nothing until Hide has run.
	/// </summary>
	private bool isVisible = true;
	
	public void SetCount (int count) 
	{
		Show();
		label.text = count.ToString();
		float textWidth = Utils.GetTextWidth(label, true);
		// Icon width is the sprite width times the local x scale. With text 0.6, icon 0.4 and
		// space 0.1, the total is 1.1, which puts the label at -0.55 and the icon center at 0.55 -
		// 0.2 = 0.35.
		float iconWidth = icon.sprite.bounds.size.x * icon.transform.localScale.x;
		float totalWidth = textWidth + iconWidth + space;
		
		Vector3 localPosition = label.transform.localPosition;
		localPosition.x = -totalWidth * 0.5f;
		label.transform.localPosition = localPosition;
		
		localPosition = icon.transform.localPosition;
		localPosition.x = totalWidth * 0.5f - iconWidth * 0.5f;
		icon.transform.localPosition = localPosition;
	}

	public void Show ()
	{
		if (isVisible)
		{
			return;
		}
		gameObject.SetActive(true);
		isVisible = true;
	}

	public void Hide ()
	{
		if (!isVisible)
		{
			return;
		}
		gameObject.SetActive(false);
		isVisible = false;
	}
}
