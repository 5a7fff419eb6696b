/// <summary>
/// The value is the suffix of the channel's settings nodes ("hardCoin_1", "quickItem_1").
/// </summary>
public enum RechargeChannel
{
	APL = 1
}
