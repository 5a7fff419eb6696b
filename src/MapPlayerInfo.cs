/*
 * The player header on the map, made of the avatar, a message badge and a star counter. Awake
 * records the star container's start position and hides the badge. Init sets the menu used by the
 * avatar button and loads the current user's picture. Message events from GSEventManager are
 * subscribed while the object is enabled and route to UpdateBadge. The visible badge count is set
 * through SetMessageCount.
 */
using UnityEngine;

public class MapPlayerInfo : MonoBehaviour {
	
	[Header ("Linked Objects")]
	
	public PlayerAvatar playerAvatar;
	public NumberBadge playerBadge;
	public Button avatarButton;
	
	public Transform starContainer;
	public TMPro.TextMeshPro starLabel;
	
	/// <summary>
	/// Starts at -1 so the first call, even with 0, writes the label.
	/// </summary>
	private int starCount = -1;
	
	
	private MapMenu mapMenu;
	private string facebookId;
	
	private Vector3 oStarContainerPos;
	
	
#region Init
	
	void Awake () {
		
		oStarContainerPos = starContainer.transform.localPosition;
		
		playerBadge.SetColors(Color.red, Color.white);
		SetMessageCount(0);
	}
	
	public void Init (MapMenu aMapMenu) {
		
		mapMenu = aMapMenu;
		
		// Init player avatar
		SetPlayerAvatar(DataManager.Instance.userData.facebookId);
	}
	
#endregion
	
	public void SetCurrentStarCount (int count) {
		
		if (count == starCount) {
			return;
		}
		starCount = count;
		
		starLabel.text = starCount.ToString();
		
		// Update star container pos
		var starLabelWidth = Duello.Utils.GetTextWidth(starLabel, true);
		if (starLabelWidth > 0.15f) {
			starContainer.transform.localPosition = new Vector3(oStarContainerPos.x + starLabelWidth - 0.15f, oStarContainerPos.y, oStarContainerPos.z);
		}
	}
	
	public void UpdateBadge () {
	}
	
	/// <summary>
	/// Zero or a negative count hides the badge instead of showing a number.
	/// </summary>
	public void SetMessageCount(int count)
	{
		if (count > 0) {
			playerBadge.number = count;
			playerBadge.gameObject.SetActive(true);
		}
		else {
			playerBadge.gameObject.SetActive(false);
		}
	}
	
	private void OnMessagesUpdated () {
		
		UpdateBadge();
	}
	
	private void OnMessageStatusUpdated () {
		
		UpdateBadge();
	}
	
	private void SetPlayerAvatar(string id) {
	
		// facebookId starts null, so a first call with a null id returns here and does not clear
		// the avatar.
		if (facebookId == id) {
			return;
		}
		facebookId = id;
		
		if (!string.IsNullOrEmpty(id)) {
			playerAvatar.Init(id, 113, 113);
		}
		else {
			playerAvatar.Clear ();
		}
	}
	
	public void SetButtonActive (bool active) {
		
		avatarButton.isActive = active;
	}
	
	private void OnAvatarButtonUp (Button button) {
		
		// Forwards the tap only once Init has supplied the menu.
		if (mapMenu != null) {
			mapMenu.OnPlayerInfoButtonUp ();
		}
	}
	
#region Subscribe
	
	void OnEnable () {
		
		SubscribeEvents ();
		UpdateBadge();
	}
	
	void OnDisable () {
		
		UnsubscribeEvents ();
	}
	
	/// <summary>
	/// Unsubscribing again after OnDisable is harmless, because removing a handler that is not
	/// attached leaves the event unchanged.
	/// </summary>
	void OnDestroy () {
		
		UnsubscribeEvents ();
	}
	
	private void SubscribeEvents () {
		
		GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
		GSEventManager.OnMessageStatusUpdated += OnMessageStatusUpdated;
	}
	
	private void UnsubscribeEvents () {
		
		GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
		GSEventManager.OnMessageStatusUpdated -= OnMessageStatusUpdated;
	}
	
#endregion
}
