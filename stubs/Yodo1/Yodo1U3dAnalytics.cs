// Stand-in for the publisher SDK's Yodo1U3dAnalytics: sends nothing, logs each track; super properties
// are kept here.
using System.Collections.Generic;
using UnityEngine;

public static class Yodo1U3dAnalytics
{
	private static readonly Dictionary<string, object> _superProperties = new Dictionary<string, object>();

	public static void onTrack(string eventName)
	{
		Debug.Log("D+ track: " + eventName);
	}

	public static void onSaveTrack<T>(string eventName, string propertyKey, T propertyValue)
	{
		Debug.Log("D+ save track: " + eventName + ", " + propertyKey + " = " + propertyValue);
	}

	public static void onSubmitTrack(string eventName)
	{
		Debug.Log("D+ submit track: " + eventName);
	}

	public static void onRegisterSuperProperty(string propertyName, string propertyValue)
	{
		_superProperties[propertyName] = propertyValue;
	}

	public static void onUnregisterSuperProperty(string propertyName)
	{
		_superProperties.Remove(propertyName);
	}

	public static string onGetSuperProperty(string propertyName)
	{
		object value;
		return _superProperties.TryGetValue(propertyName, out value) ? value as string : null;
	}

	public static Dictionary<string, object> onGetSuperProperties()
	{
		return new Dictionary<string, object>(_superProperties);
	}

	public static void onClearSuperProperties()
	{
		_superProperties.Clear();
	}
}
