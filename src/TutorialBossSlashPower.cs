using UnityEngine;

/// <summary>
/// The boss booster popup's tutorial: a pointer on the free booster and a hint over the popup. It goes when the popup closes.
/// </summary>
public class TutorialBossSlashPower : MonoBehaviour
{
	[Header("Linked Objects")]
	public Transform pointer;
	public CNTutorialLable label;

	/// <summary>
	/// Placed just in front of the popup as the camera sees it.
	/// </summary>
	public void Init(Vector3 boosterButtonPosition, Vector3 popupPosition, Camera cam)
	{
		float z = Mathf.Min(boosterButtonPosition.z, popupPosition.z) - 1f;

		if (cam != null)
		{
			z = Mathf.Max(z, cam.transform.position.z + 1f);

			gameObject.layer = cam.gameObject.layer;
		}

		transform.position = new Vector3(0, 0, z);

		pointer.position = new Vector3(boosterButtonPosition.x, boosterButtonPosition.y, z);

		label.transform.position = new Vector3(popupPosition.x, popupPosition.y, z);

		label.Init(popupPosition, "BOSS/BOOST/TUTORIAL");
	}

	private void OnPopupLayerInvisible()
	{
		Destroy(gameObject);
	}

	void OnEnable()
	{
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
	}

	void OnDisable()
	{
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
	}
}
