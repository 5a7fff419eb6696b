/*
 * Fills a popup with a title, body text and one button label, and closes the popup when a button
 * is released.
 */
using UnityEngine;

using Ixtefen;

// Simple text info popup
public class TextInfoPopupContent : PopupContent
{
	// Linked objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro titleLabel;
	public TMPro.TextMeshPro descLabel;
	public StandardButton button;

	// Initialize contents and buttons
	public void Init(string popupTitle, string textTitle, string text, string buttonText, bool isCloceButtonVisible = true)
	{
		// A null or empty popupTitle leaves the popup's current title in place.
		if (!string.IsNullOrEmpty(popupTitle))
			popup.SetTitleText(popupTitle);

		titleLabel.text = textTitle;
		descLabel.text = text;

		button.text = buttonText;

		popup.closeButtonVisible = isCloceButtonVisible;
	}

	// Buttons event
	private void On_ButtonUp(Button button)
	{
		// No button name is checked, so any button release in this content closes the popup.
		popup.Close(true, true);
	}
}
