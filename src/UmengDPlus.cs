/*
 * Static pass-through wrappers that forward event tracking and super-property calls directly to
 * Yodo1U3dAnalytics, with no state or checks of their own.
 */
using System.Collections.Generic;

public class UmengDPlus
{
	public static void Track(string eventName)
	{
		Yodo1U3dAnalytics.onTrack(eventName);
	}
	
	public static void SaveTrack(string eventName, string propertyKey, string propertyValue)
	{
		// Passes the property value through the library's generic call with string as the type
		// argument.
		Yodo1U3dAnalytics.onSaveTrack<string>(eventName, propertyKey, propertyValue);
	}
	
	public static void SubmitTrack(string eventName)
	{
		Yodo1U3dAnalytics.onSubmitTrack(eventName);
	}
	
	public static void RegisterSuperProperty(string propertyName, string propertyValue)
	{
		Yodo1U3dAnalytics.onRegisterSuperProperty(propertyName, propertyValue);
	}
	
	public static void UnregisterSuperProperty(string propertyName)
	{
		Yodo1U3dAnalytics.onUnregisterSuperProperty(propertyName);
	}
	
	public static string GetSuperProperty(string propertyName)
	{
		return Yodo1U3dAnalytics.onGetSuperProperty(propertyName);
	}
	
	public static Dictionary<string, object> GetSuperProperties()
	{
		// Returns the library's dictionary as given, without copying or filtering it.
		return Yodo1U3dAnalytics.onGetSuperProperties();
	}
	
	public static void ClearSuperProperties()
	{
		Yodo1U3dAnalytics.onClearSuperProperties();
	}
}
