// Stand-in for the publisher SDK's Android sign-in types (namespace AndroidLogStates).

namespace AndroidLogStates
{
	public enum LoginType
	{
		Offline,
		LastLogin,
		Guest,
		QQ,
		WeiXin
	}

	public enum LoginStates
	{
		Success,
		Failed
	}

	public enum LogoutStates
	{
		Success,
	}
}
