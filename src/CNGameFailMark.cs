/*
 * Toggles a fail mark. Setting IsEnabled shows or hides the mark object, then plays FadeIn when
 * enabled and Idle otherwise. Start begins with the mark hidden.
 */
using UnityEngine;

public class CNGameFailMark : MonoBehaviour {
	[SerializeField]
	private Animator animtor;

	[SerializeField]
	private GameObject markObject;

	private bool _isEnabled;
	public bool IsEnabled {
		get{
			return _isEnabled;
		}
		set {
			_isEnabled = value;
			markObject.SetActive (value);
			string anim = "Idle";
			if (_isEnabled) {
				anim = "FadeIn";
			}
			animtor.Play (anim);
		}
	}

	void Start () {
		IsEnabled = false;
	}
}
