// Stand-in for the publisher SDK's AndroidPayMode: the channel's billing mode (Null: none set).

public enum AndroidPayMode
{
	Null,
	QuickPay
}
