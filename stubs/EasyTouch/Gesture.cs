// Stand-in for EasyTouch's Gesture (touch input plug-in): what a touch event hands its handlers.
using UnityEngine;

public class Gesture
{
	// Screen positions in pixels: where the finger is, where it went down, how far it moved since the last event.
	public Vector2 position;
	public Vector2 startPosition;
	public Vector2 deltaPosition;
	// The object under the finger when it went down, as the one who drives the input names it (no picking is done).
	public GameObject pickedObject;

	internal GameObject _currentPickedObject;

	// The object under the finger now.
	public GameObject GetCurrentPickedObject()
	{
		return _currentPickedObject;
	}
}
