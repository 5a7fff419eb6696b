// Stand-in for the publisher SDK's PayType: the payment route of a purchase.

public enum PayType
{
	unknow,
	channel,
	carriers,
	alipay,
	wechat,
	appStore
}
