using UnityEngine;
using System;

/// <summary>
/// A vertical list that the player drags. content holds the items and moves up by at most
/// contentSize - viewSize. A drag counts when it starts on an object under the scroller;
/// OnScrollStart and OnScrollStop tell listeners when it starts and ends.
/// </summary>
public class Scroller : MonoBehaviour {

	public static event Action<Scroller> OnScrollStart;
	public static event Action<Scroller> OnScrollStop;

	public Transform content;
	public float contentSize = 0f;
	public float viewSize = 5f;

	private Camera _scrollCamera;
	private bool _isScrolling = false;
	private float _startY;

	void Awake () {
		_startY = content.localPosition.y;
	}

	public void SetScrollCamera (Camera scrollCamera) {
		_scrollCamera = scrollCamera;
	}

	void OnEnable () {
		EasyTouch.On_DragStart += On_DragStart;
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_DragEnd += On_DragEnd;
	}

	void OnDisable () {
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragEnd -= On_DragEnd;
		StopScroll();
	}

	private void On_DragStart (Gesture gesture) {
		GameObject picked = gesture.GetCurrentPickedObject();
		if (_scrollCamera == null || picked == null || !picked.transform.IsChildOf(transform)) {
			return;
		}
		_isScrolling = true;
		if (OnScrollStart != null) {
			OnScrollStart(this);
		}
	}

	private void On_Drag (Gesture gesture) {
		if (!_isScrolling) {
			return;
		}
		// Screen pixels to world units: the camera shows 2 * orthographicSize over the screen height.
		float deltaY = gesture.deltaPosition.y * _scrollCamera.orthographicSize * 2f / Screen.height;
		float maxY = _startY + Mathf.Max(0f, contentSize - viewSize);
		Vector3 pos = content.localPosition;
		pos.y = Mathf.Clamp(pos.y + deltaY, _startY, maxY);
		content.localPosition = pos;
	}

	private void On_DragEnd (Gesture gesture) {
		StopScroll();
	}

	private void StopScroll () {
		if (!_isScrolling) {
			return;
		}
		_isScrolling = false;
		if (OnScrollStop != null) {
			OnScrollStop(this);
		}
	}
}
