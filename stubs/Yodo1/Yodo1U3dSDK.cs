// Stand-in for the publisher SDK's Yodo1U3dSDK: holds the cloud-value answer handler.
using System;

public static class Yodo1U3dSDK
{
	internal static Action<int, string, string> iCloudGetValueDelegate;

	public static void setiCloundGetValueDelegate(Action<int, string, string> callback)
	{
		iCloudGetValueDelegate = callback;
	}
}
