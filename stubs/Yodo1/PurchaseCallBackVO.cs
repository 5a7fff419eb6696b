// Stand-in for the publisher SDK's PurchaseCallBackVO: the answer to a purchase.

public class PurchaseCallBackVO
{
	public Yodo1U3dConstants.PayStatus status;

	public PurchaseCallBackVO(Yodo1U3dConstants.PayStatus status, string orderId, string productId)
	{
		this.status = status;
	}

	public bool isSuccess
	{
		get { return status == Yodo1U3dConstants.PayStatus.PaySuccess; }
	}
}
