using UnityEngine;

/// <summary>
/// A player's profile picture. Init asks for the picture of a player id at a size; the game has
/// no social picture source, so the default picture shows until SetProfilePicture gets one.
/// </summary>
public class PlayerAvatar : MonoBehaviour {

	public SpriteRenderer picRenderer;

	private Sprite _defaultPicture;

	protected virtual void Awake () {
		_defaultPicture = picRenderer.sprite;
	}

	public void Init (string playerId, int width, int height) {
		picRenderer.sprite = _defaultPicture;
	}

	public void Clear () {
		picRenderer.sprite = _defaultPicture;
	}

	protected virtual void SetProfilePicture (Sprite sprite) {
		picRenderer.sprite = sprite;
	}
}
