// Stand-in for the KTPlay SDK's KTPlay (game community and interstitial notifications): shows nothing.
using System;

public static class KTPlay
{
	public enum KTInterstialNotificationEvent
	{
		InterstitialNotificationWillAppear,
		InterstitialNotificationDidFinish,
		InterstitialNotificationDidCancel,
		InterstitialNotificationUnknown
	}

	public static void Show()
	{
	}

	public static void ShowInterstitialNotification(string identifier, Action<string, KTInterstialNotificationEvent> callback)
	{
	}

	public static void SetNotificationEnabled(bool enabled)
	{
	}
}
