/*
 * Shows a save-failure popup with no close button and a retry button that calls UserData.Save. The
 * popup closes only when EventManager.OnUserDataSaved fires, and that handler is subscribed only
 * while the component is enabled.
 */
using UnityEngine;

using Ixtefen;

// User data save failure popup with retry button
public class UserDataSaveFailedPopupContent : PopupContent
{
	// Linked objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public StandardButton button;

	// Initialize contents and buttons
	public void Init()
	{
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE"));

		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE_TEXT");
		button.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/RETRY");

		popup.closeButtonVisible = false;
	}

	// Buttons event
	private void On_ButtonUp(Button button)
	{
		// With no user data, nothing is saved, and the popup stays open.
		UserData userData = DataManager.Instance.userData;
		if (userData != null)
			userData.Save();
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		// Reached through StoreSubContent.SetInputEnabled only on a real change, toggling the
		// retry button.
		button.isActive = enabled;
	}

	private void OnUserDataSaved()
	{
		popup.Close(true, true);
	}

	/// <summary>
	/// Subscribed on enable and removed on both disable and destroy; removing a handler that is not
	/// subscribed is a no-op for C# events.
	/// </summary>
	private void OnEnable()
	{
		// Local events
		EventManager.OnUserDataSaved += OnUserDataSaved;
	}

	private void OnDisable()
	{
		UnsubscribeEvent();
	}
	
	private void OnDestroy()
	{
		UnsubscribeEvent();
	}
	
	private void UnsubscribeEvent()
	{
		// Local events
		EventManager.OnUserDataSaved -= OnUserDataSaved;
	}
}
