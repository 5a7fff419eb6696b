// Stand-in for EasyTouch's ECamera (touch input plug-in): a camera the touches are picked through.
using UnityEngine;

public class ECamera
{
	public ECamera(Camera cam)
	{
	}
}
