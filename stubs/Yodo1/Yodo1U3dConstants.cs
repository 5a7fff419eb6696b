// Stand-in for the publisher SDK's Yodo1U3dConstants (its status constants).

public class Yodo1U3dConstants
{
	// Result of a purchase as the SDK reports it.
	public enum PayStatus
	{
		PayCannel,
		PaySuccess,
		PayFail,
		PayCustomCode
	}
}
