using UnityEngine;

/// <summary>
/// The game's touch button. A touch that starts on the button presses it; lifting the finger
/// releases it, and the release counts as a tap only when it is over the button. The receiver
/// gets downMethodName on press and upMethodName on a tap, with the button as argument.
/// </summary>
public class Button : MonoBehaviour {

	public string buttonName;
	public GameObject receiverGameObject;
	public bool useBroadcast = false;
	public string downMethodName = "On_ButtonDown";
	public string upMethodName = "On_ButtonUp";
	public string downSoundName = "Button";

	protected SoundManager soundManager;
	protected bool isDisabled = false;

	private bool _isActive = true;
	private bool _isPressed = false;

	public bool isActive {
		get { return _isActive; }
		set { SetActive(value); }
	}

	public Vector2 size {
		get {
			BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
			if (boxCollider == null) {
				return Vector2.zero;
			}
			Vector3 scale = transform.localScale;
			return new Vector2(boxCollider.size.x * scale.x, boxCollider.size.y * scale.y);
		}
	}

	protected virtual void Awake () {
		soundManager = SoundManager.Instance;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	protected virtual void OnDestroy () {
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	public virtual void SetActive (bool active) {
		_isActive = active;
		if (!active) {
			Release();
		}
	}

	/// <summary>
	/// A whole tap on the button: press, then release over it.
	/// </summary>
	public void Press () {
		ButtonDown();
		ButtonUp(true);
	}

	/// <summary>
	/// Lets go of a pressed button without a tap.
	/// </summary>
	public void Release () {
		ButtonUp(false);
	}

	private void ButtonDown () {
		if (!_isActive || isDisabled || !gameObject.activeInHierarchy) {
			return;
		}
		_isPressed = true;
		OnButtonDown();
	}

	private void ButtonUp (bool byTouch) {
		if (!_isPressed) {
			return;
		}
		_isPressed = false;
		OnButtonUp(byTouch);
	}

	protected virtual void OnButtonDown () {
		if (soundManager != null && !string.IsNullOrEmpty(downSoundName)) {
			soundManager.Play(downSoundName);
		}
		SendToReceiver(downMethodName);
	}

	protected virtual void OnButtonUp (bool byTouch) {
		if (byTouch) {
			SendToReceiver(upMethodName);
		}
	}

	protected void SendToReceiver (string methodName) {
		if (receiverGameObject == null || string.IsNullOrEmpty(methodName)) {
			return;
		}
		if (useBroadcast) {
			receiverGameObject.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
		else {
			receiverGameObject.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void On_TouchStart (Gesture gesture) {
		if (gesture.GetCurrentPickedObject() == gameObject) {
			ButtonDown();
		}
	}

	private void On_TouchUp (Gesture gesture) {
		if (_isPressed) {
			ButtonUp(gesture.GetCurrentPickedObject() == gameObject);
		}
	}
}
