/*
 * A player picture pinned to a map level and mode. Init hides the frame and picture, then asks the
 * base avatar for a 40×40 picture. The SetProfilePicture override shows both again once a sprite
 * arrives.
 */
using UnityEngine;

public class MapPlayerAvatar : PlayerAvatar {
	
	public SpriteRenderer frameRenderer;
	
	private int _level;
	public int level {
		get {
			return this._level;
		}
	}
	
	private LevelMode _levelMode;
	public LevelMode levelMode {
		get {
			return this._levelMode;
		}
	}
	
#region Init Methods
	
	protected override void Awake () {
	
		base.Awake();
	}
	
	public void Init (int level, LevelMode levelMode, string facebookId) {
		
		this._level = level;
		this._levelMode = levelMode;
		
		// Hiding before base.Init keeps an empty frame from showing while the picture loads.
		SetVisible(false);
		
		base.Init(facebookId, 40, 40);
	}
	
#endregion
	
	protected override void SetProfilePicture (Sprite sprite) {
	
		SetVisible(true);
		
		base.SetProfilePicture (sprite);
	}
	
	private void SetVisible (bool visible) {
		
		frameRenderer.gameObject.SetActive(visible);
		picRenderer.gameObject.SetActive(visible);
	}
}
