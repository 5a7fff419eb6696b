// Stand-in for the publisher SDK's AndroidChannelSettings: the billing settings of the build's channel,
// here a plain channel with no pay mode set, paid through the publisher, with no automatic unlock
// of the loading screen.

public static class AndroidChannelSettings
{
	public static AndroidPayMode GetPayMode(string channelCode = "")
	{
		return AndroidPayMode.Null;
	}

	public static AndroidPayChannel GetPayChannel(string channelCode)
	{
		return AndroidPayChannel.Yodo1;
	}

	public static bool IsAutoUnlockScreen(string channelCode)
	{
		return false;
	}
}
