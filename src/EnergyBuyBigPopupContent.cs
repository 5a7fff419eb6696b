/*
 * Fills and refreshes an energy popup with three rows: refill, friend request and
 * watch-for-energy. Init sets the localized row labels and button texts, then passes the title and
 * referer info to the base Init with the tag "Energy". Each UpdateContent call picks the
 * description and swaps each row between its live button and an off twin, whose text says why the
 * row is off. UpdateContent is reached through the base class and through the infinite-energy
 * handler. When rewarded video readiness changes, only the watch row is refreshed.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using System;

public class EnergyBuyBigPopupContent : EnergyBuyBasePopupContent
{
	#region Linked Objects

	[Header("Linked Objects")]
	public TextMeshPro refillLabel;
	public TextMeshPro friendLabel;
	public TextMeshPro watchLabel;

	public StandardButton refillOffButton;
	public StandardButton friendButton;
	public StandardButton friendOffButton;
	public StandardButton watchButton;
	public StandardButton watchOffButton;

	#endregion

	#region Unity Methods

	protected override void Awake()
    {
        base.Awake();
		// Set after base.Awake, so this value replaces any value the base assigns during its own
		// Awake.
		updateInBackground = false;
    }
		
	#endregion

	#region Init

	public void Init (string aRefererInfo, bool useSpecialOffer = false)
	{
		refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
		friendLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REQUEST_ENERGY");
        watchLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");

        friendButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/ASK"));
        watchButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/WATCH"));

        // The base overload takes the title first and the referer info fourth, which is the
        // reverse of this method's own argument order.
        Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");

	}

	#endregion

	#region Update

	protected override void UpdateContent(bool withAnimation)
	{
		base.UpdateContent(withAnimation);

		// There are three cases. Infinite energy and a full bar both show the off refill button
		// labelled FULL, and only a count below the auto-fill cap can buy a refill. For example,
		// with cap 5 and count 3 the middle branch runs.
		if (hasInfiniteEnergy) 
		{
			descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/INFINITE_ENERGY");
			SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        } 
        else if (energyCount < maxAutoFillEnergyCount) 
        {
            descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
			SetRefillButtonEnabled(true);
		} 
        else 
        {
            descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
			SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
		}

        UpdateWatchButton();
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// Exactly one of the live refill button and its off twin is shown. The text is applied only
	/// when disabling, so callers that enable can leave it out.
	/// </summary>
	protected void SetRefillButtonEnabled (bool enabled, string offButtonText = null)
	{
		refillButton.gameObject.SetActive(enabled);
		refillOffButton.gameObject.SetActive(!enabled);

		if (!enabled)
		{
			refillOffButton.SetText(offButtonText);
		}
	}

	protected override void EnergyPurchasedViaCoinPopup (CoinBuyPopupContent coinPopup, Popup infoPopup)
	{
		SetEnergyPurchaseInfoPopup(infoPopup);
		// Reopens this popup after the info popup and asks for its content to be refreshed, so the
		// new energy count shows.
		infoPopup.SetNextPopup(popup, updateContent:true);
	}

    private void UpdateWatchButton()
    {
        // The video row follows the refill rule: it is offered only with finite energy below the
        // cap, and then only if a refill video is available. Otherwise the off button reads SOON
        // or FULL.
        if (!hasInfiniteEnergy && energyCount < maxAutoFillEnergyCount) 
        {
            if(!IsAvailableEnergyRefillVideo())
            {
                SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
            } 
            else 
            {
                SetWatchButtonEnabled();
            }
        }
        else 
        {
            SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }
    }

    private void SetWatchButtonEnabled()
    {
        watchButton.gameObject.SetActive(true);
        watchOffButton.gameObject.SetActive(false);
    }

    private void SetWatchButtonDisabled(string offText)
    {
        watchButton.gameObject.SetActive(false);
        watchOffButton.gameObject.SetActive(true);
        watchOffButton.SetText(offText);
    }

	private void LogEnergySlotEvent (string eventName)
	{
		// The event name is built as Purchase:EnergySlot:<event>:<refererInfo>, for example
		// "Purchase:EnergySlot:Watch:Menu" for event Watch and referer Menu.
		AnalyticsManager.LogEvent("Purchase:EnergySlot:" + eventName + ":" + refererInfo);
	}

	private void OnFacebookStatusChange (bool status)
	{
	}

	#endregion

	#region Event Handlers

    protected override void OnRewardedVideoStatusChanged(bool ready)
    {
        base.OnRewardedVideoStatusChanged(ready);
        // Only the watch row depends on video readiness, so only that row is refreshed rather than
        // the whole content.
        UpdateWatchButton();
    }

    protected override void OnUserHasInfiniteEnergy()
    {
        base.OnUserHasInfiniteEnergy();
        // A full refresh without animation switches the description and both rows to the
        // infinite-energy state.
        UpdateContent(false);
    }

	protected override void On_ButtonUp (Button button)
	{
        base.On_ButtonUp(button);

		string buttonName = button.buttonName;
		
		// Buttons are told apart by buttonName. RequestEnergy gets nothing here beyond what the
		// base handler does.
		if (buttonName == "Watch")
		{
            ShowEnergyRefillVideo();
		}
		else if (buttonName == "RequestEnergy")
		{
		}
	}
	
	protected override void SubscribeEvents ()
	{
		base.SubscribeEvents();
	}

	protected override void UnsubscribeEvents ()
	{
		base.UnsubscribeEvents();
	}

    #endregion
}
