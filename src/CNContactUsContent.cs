/*
 * Shows a contact-us popup: Awake fills the localized title and content, and Init points the
 * scroller at the main camera with a content size of 6.5.
 */
using TMPro;
using UnityEngine;

public class CNContactUsContent : PopupContent
{
	[Header("Linked Objects")]
	public Scroller scroller;

	public TextMeshPro labelTitle;

	public TextMeshPro labelContent;

	public void Init()
	{
		scroller.SetScrollCamera(Camera.main);
		scroller.contentSize = 6.5f;
	}

	private void Awake()
	{
		labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("ABOUT/CONTACT_US");
		labelContent.text = I2.Loc.LocalizationManager.GetTermTranslation("ABOUT/TEL");
	}
}
