/*
 * Base for debug widgets that register with the CheatManager singleton on Awake, take visibility
 * from its isShowDebugUI flag, and unregister when destroyed.
 */
using UnityEngine;

public class BaseDebugUI : MonoBehaviour {

	public CheatManager manager;
	public string id;

	public bool isActive {
		get {
			return gameObject.activeSelf;
		}
		set {
			gameObject.SetActive (value);
		}
	}

	void Awake() {
		 Init();
	}

	public virtual void Init(){
		manager = CheatManager.Instance;
		if (manager != null) {
			manager.AddUI (this);
			isActive = manager.isShowDebugUI;
		}
	}

	void OnDestroy(){
		if (manager != null) {
			manager.RemoveUI (this);
			manager = null;
		}
	}
}
