using UnityEngine;

/// <summary>
/// The screen in world units of the orthographic UI camera, filled by InitDeviceData at start.
/// </summary>
public static class Device
{
	/// <summary>
	/// Half the screen height in world units when no main camera exists yet: a 1136 px design
	/// height at Config.pixelToPointRatio.
	/// </summary>
	private const float defaultOrthographicSize = 5.68f;

	public static float orthoScreenWidth;
	public static float orthoScreenHeight;

	public static void InitDeviceData()
	{
		float orthographicSize = Camera.main != null ? Camera.main.orthographicSize : defaultOrthographicSize;
		orthoScreenHeight = orthographicSize * 2f;
		orthoScreenWidth = orthoScreenHeight * Screen.width / Screen.height;
	}
}
