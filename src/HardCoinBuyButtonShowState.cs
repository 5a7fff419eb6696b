/// <summary>
/// Produced by CNUIShowHelper.GetShowPurchaseButtonState from a pack's cost to lay out its buttons.
/// </summary>
public enum HardCoinBuyButtonShowState
{
	ShowNone,
	ShowCarriersBtn,
	ShowChannelBtn,
	ShowBothCarriersChannelBtn,
	ShowMainChannelCarriersBtn,
	ShowIOSPurchaseBtn
}
