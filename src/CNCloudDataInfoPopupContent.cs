/*
 * Shows a cloud-data conflict dialog. Init stores the callback, fills the localized texts and
 * hides the close button; any button press passes that button's name to the callback and then
 * closes the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class CNCloudDataInfoPopupContent : PopupContent {

	[Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TextMeshPro descLabel;
	public StandardButton buttonOk;
	public StandardButton buttonCancel;

	private Action<string> onCloseHandler;

	public void Init(Action<string> callabck)
	{
		onCloseHandler = callabck;
		DataManager dataManager = DataManager.Instance;
		
		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("MESSAGES/CLOUD_DATA_TITLE");
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation ("MESSAGES/CLOUD_DATA_CONFLICTED");
		
		buttonCancel.text = I2.Loc.LocalizationManager.GetTermTranslation ("BUTTON/CANCEL");
		buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation ("BUTTON/OK");
		
		popup.ShowCloseButton (false);
	}
	
	private void On_ButtonUp(StandardButton button)
	{
		// The button name is the only value reported, so callers tell OK and Cancel apart by the
		// names set on the buttons.
		string currentButton = button.buttonName;

		if (onCloseHandler != null) {
			onCloseHandler (currentButton);
		}
		popup.Close (true, true);
	}
	
	public override void OnButtonStatusChanged(bool enabled)
	{
		buttonOk.isActive = enabled;
		buttonCancel.isActive = enabled;
	}
	
	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
	}
}
