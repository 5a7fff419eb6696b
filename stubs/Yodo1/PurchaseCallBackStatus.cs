// Stand-in for the publisher SDK's PurchaseCallBackStatus: another name for a purchase's result status
// (PurchaseCallBackVO.status), so it compares with Yodo1U3dConstants.PayStatus values.

public static class PurchaseCallBackStatus
{
	public const Yodo1U3dConstants.PayStatus Cancel = Yodo1U3dConstants.PayStatus.PayCannel;
}
