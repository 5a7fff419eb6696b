/*
 * Holds one controller, found under the Controllers object, and builds energy pack bottom popups
 * from its prefab. Instance looks the controller up lazily. Init runs from Awake or from that
 * lookup and claims the static slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CNPopupController : MonoBehaviour
{
	private static CNPopupController instance;

	public GameObject energyPackBottomPopupPrefab;

	public List<PopupControllerItem> popups;

	public static CNPopupController Instance {
		get {
			if (instance == null) {
				GameObject gameObj = GameObject.Find ("Controllers");
				if (gameObj != null) {
					instance = gameObj.GetComponentInChildren<CNPopupController> ();
				}

				if (instance != null) {
					instance.Init ();
				}
			}
			return instance;
		}
	}

	private static bool didInitOnce = false;

	void Awake ()
	{
		Init ();
	}

	void Init ()
	{
		// didInitOnce is static and never cleared, so only the first Init does anything. A later
		// controller is neither registered nor destroyed here, and the Instance lookup can still
		// pick it up.
		if (didInitOnce) {
			return;
		}
		didInitOnce = true;
		if (instance == null) {
			instance = this;
		} else {
			Destroy (this.gameObject);
		}
	}

	void OnDestroy ()
	{
		instance = null;
		Dispose ();
	}

	public void Dispose ()
	{
		if (instance == this) {
			instance = null;
		}
		energyPackBottomPopupPrefab = null;
	}

	public static CNEnergyPackBottomPopup GetEnergyPackButtonPopup (Popup popup)
	{
		if (Instance != null) {
			return Instance.CreateEnergyPackButtonPopup (popup);
		}
		return null;
	}

	CNEnergyPackBottomPopup CreateEnergyPackButtonPopup (Popup popup)
	{
		// Each call makes a new popup object and hands it the popup through Init.
		GameObject obj = GameObject.Instantiate (energyPackBottomPopupPrefab);
		if (obj != null) {
			CNEnergyPackBottomPopup popupComponent = obj.GetComponent<CNEnergyPackBottomPopup> ();
			popupComponent.Init (popup);
			return popupComponent;
		}

		return null;
	}
}
