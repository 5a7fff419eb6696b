/*
 * Base component for a store sub-page. It holds the owning StoreContent, the referer string and
 * the purchase callbacks, and tracks whether input is enabled. SetInputEnabled calls the virtual
 * OnButtonStatusChanged only when that state actually changes.
 */
using UnityEngine;

using Ixtefen;

public class StoreSubContent : MonoBehaviour
{
	// Response callback delegates
	public delegate void PurchaseAction(Popup infoPopup);

	// Protected members
	protected StoreContent _storeContent;

	// Response callbacks
	protected PurchaseAction OnPurchaseComplete;
	protected PurchaseAction OnPurchaseFailed;
	protected string refererInfo;

	// User input status
	protected bool isInputEnabled = true;

	// Getter methods
	public StoreContent storeContent { get { return _storeContent; } }

	/// <summary>
	/// Stores the owner and referer and reports success with true.
	/// </summary>
	public virtual bool Init(StoreContent aStoreContent, string aRefererInfo)
	{
		_storeContent = aStoreContent;
		refererInfo = aRefererInfo;

		return true;
	}

	// Set response callback functions
	public void SetPurhcaseActions(PurchaseAction onPurchaseComplete, PurchaseAction onPurchaseFailed)
	{
		OnPurchaseComplete = onPurchaseComplete;
		OnPurchaseFailed = onPurchaseFailed;
	}

	// Enable input buttons
	public void SetInputEnabled(bool enabled)
	{
		// Repeating the current value returns early, so the hook never fires twice for the same
		// state.
		if (isInputEnabled == enabled)
			return;

		isInputEnabled = enabled;

		OnButtonStatusChanged(enabled);
	}

	// Event Handler methods
	public virtual void OnButtonStatusChanged(bool enabled)
	{
	}

	public virtual void OnCloseButtonPressed()
	{
	}

	public virtual void OnContentClosed()
	{
	}
}
