// Stand-in for EasyTouch's EasyTouch component (touch input plug-in): touch events raised by whoever drives the input.
using System;
using System.Collections.Generic;
using UnityEngine;

// Nothing is read from a screen: the host or a test moves the finger with FingerDown, FingerMove and FingerUp
// (On_TouchDown at each of the first two).
public class EasyTouch : MonoBehaviour
{
	public static EasyTouch instance;

	public static event Action<Gesture> On_TouchStart;
	public static event Action<Gesture> On_TouchDown;
	public static event Action<Gesture> On_TouchUp;
	public static event Action<Gesture> On_DragStart;
	public static event Action<Gesture> On_Drag;
	public static event Action<Gesture> On_DragEnd;
	public static event Action<Gesture> On_SwipeStart;
	public static event Action<Gesture> On_Swipe;
	public static event Action<Gesture> On_SwipeEnd;

	// While false no event is raised.
	public bool enable = true;
	public List<ECamera> touchCameras = new List<ECamera>();

	static Gesture _finger;
	static bool _moved;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static void AddCamera(Camera cam)
	{
		instance.touchCameras.Add(new ECamera(cam));
	}

	// A finger touches the screen at position (pixels), over pickedObject or over nothing.
	public static void FingerDown(Vector2 position, GameObject pickedObject = null)
	{
		_finger = new Gesture { position = position, startPosition = position, pickedObject = pickedObject, _currentPickedObject = pickedObject };
		_moved = false;
		Raise(On_TouchStart);
		Raise(On_TouchDown);
	}

	// The finger moves to position: a drag when it went down over an object, else a swipe.
	public static void FingerMove(Vector2 position)
	{
		if (_finger == null)
			return;
		FingerMove(position, _finger._currentPickedObject);
	}

	// The finger moves to position, over currentObject (null: over nothing).
	public static void FingerMove(Vector2 position, GameObject currentObject)
	{
		if (_finger == null)
			return;
		_finger._currentPickedObject = currentObject;
		_finger.deltaPosition = position - _finger.position;
		_finger.position = position;
		bool drag = _finger.pickedObject != null;
		if (!_moved) {
			_moved = true;
			Raise(drag ? On_DragStart : On_SwipeStart);
		}
		Raise(On_TouchDown);
		Raise(drag ? On_Drag : On_Swipe);
	}

	// The finger leaves the screen at position.
	public static void FingerUp(Vector2 position)
	{
		if (_finger == null)
			return;
		FingerUp(position, _finger._currentPickedObject);
	}

	// The finger leaves the screen at position, over currentObject (null: over nothing).
	public static void FingerUp(Vector2 position, GameObject currentObject)
	{
		if (_finger == null)
			return;
		_finger._currentPickedObject = currentObject;
		_finger.deltaPosition = position - _finger.position;
		_finger.position = position;
		if (_moved)
			Raise(_finger.pickedObject != null ? On_DragEnd : On_SwipeEnd);
		Raise(On_TouchUp);
		_finger = null;
	}

	static void Raise(Action<Gesture> handlers)
	{
		if (handlers != null && instance != null && instance.enable)
			handlers(_finger);
	}
}
