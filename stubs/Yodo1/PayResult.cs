// Stand-in for the publisher SDK's PayResult: another name for a purchase's result status
// (PurchaseCallBackVO.status), so it compares with Yodo1U3dConstants.PayStatus values.

public static class PayResult
{
	public const Yodo1U3dConstants.PayStatus userCancel = Yodo1U3dConstants.PayStatus.PayCannel;
}
