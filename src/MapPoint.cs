/*
 * A level marker button on the map, drawn as either a plain point or a boss variant with its
 * label, stars and a "current" marker. Data from Init is buffered while the renderer is off
 * screen. It is applied on OnBecameVisible or ForceRender. Unlock plays an effect, then uses
 * unscaled timers to add the current marker and report back to the Map. Presses and touch releases
 * go to the Map.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class MapPoint : Button {

	/// <summary>
	/// Snapshot of the last applied state. SetButton compares new data against it to skip star work
	/// that has not changed.
	/// </summary>
	private struct MapPointData {
		
		public BossType bossType;
		public bool isActive;
		public bool isCurrent;
		public int starCount;
		
		public MapPointData (BossType bossType, bool isActive, bool isCurrent, int starCount) {
			this.bossType = bossType;
			this.isActive = isActive;
			this.isCurrent = isCurrent;
			this.starCount = starCount;
		}
	}
	
	
	private Map _map;
	
	[SerializeField]
	private int _level;
	public int level {
		get {
			return this._level;
		}
	}
	
	private MapPointData pointData;
	
	public Sprite activeSprite;
	public Sprite passiveSprite;
	
	public Sprite bossBottomActiveSprite;
	public Sprite bossBottomPassiveSprite;
	
	[System.Serializable]
	public struct MapBossSprite {
		
		public BossType bossType;
		
		public Sprite activeSprite;
		public Sprite passiveSprite;
	}
	
	public List<MapBossSprite> bossSprites;
	
	public TMPro.TextMeshPro label;
	
	public SpriteRenderer bossHeadRenderer;
	
	public Material activeFontMaterial;
	public Material passiveFontMaterial;
	
	public GameObject[] stars = new GameObject[3];
	
	private GameObject currentPointAnim;
	
	private SpriteRenderer spriteRenderer;
	
	// Save the incoming data temporitly and apply it when we are visible
	private MapPointData tmpPointData;
	private bool isPointDataDirty = false;
	private bool _isVisible = false;
	public bool isVisible {
		get {
			return _isVisible;
		}
	}
	
	// Color
	public Color color {
		get {
			return spriteRenderer.color;
		}
		set {
			spriteRenderer.color = bossHeadRenderer.color = value;
		}
	}
	
#region Init
	
	protected override void Awake () {
		
		base.Awake();
		
		// The point stays disabled until SetButton applies active data.
		isDisabled = true;
		
		// Because this starts as a plain point with no stars, a first SetButton with a plain point
		// and zero stars leaves the stars as the prefab set them.
		pointData = new MapPointData(BossType.None, false, false, 0);
		
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public void Init (Map map, bool isActiveLevel, bool isCurrentLevel, BossType bossType, int starCount) {
		
		this._map = map;
		
		if (_isVisible) {
			SetButton(new MapPointData(bossType, isActiveLevel, isCurrentLevel, starCount));
		}
		else {
			// Apply it when we are back visible
			tmpPointData = new MapPointData(bossType, isActiveLevel, isCurrentLevel, starCount);
			isPointDataDirty = true;
		}
	}
	
	private void SetButton (MapPointData data) {
		
		BossType type = data.bossType;
		
		// This is a point
		if (type == BossType.None) {
			
			spriteRenderer.sprite = (data.isActive)? activeSprite : passiveSprite;
			
			bossHeadRenderer.sprite = null;
			bossHeadRenderer.gameObject.SetActive(false);
			
			label.transform.localPosition = new Vector3(0f, 0.17f, -0.1f);
			label.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
			label.fontSize = 3f;
		}
		// This is a boss
		else {
			spriteRenderer.sprite = (data.isActive)? bossBottomActiveSprite : bossBottomPassiveSprite;
			
			// If no entry matches, a default struct with null sprites is returned, leaving the
			// boss head blank.
			MapBossSprite bs = GetBossSprites(type);
			
			bossHeadRenderer.gameObject.SetActive(true);
			bossHeadRenderer.sprite = (data.isActive)? bs.activeSprite : bs.passiveSprite;
			
			label.transform.localPosition = new Vector3(0f, -0.201f, -0.1f);
			label.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			label.fontSize = 2.3f;
		}
		
		if (data.isActive) {
			label.fontMaterial = activeFontMaterial;
		}
		else {
			label.fontMaterial = passiveFontMaterial;
		}
		label.gameObject.SetActive(true);
		
		label.text = _level.ToString();
		
		// Stars are moved only when the point switches between plain and boss layouts.
		if (type != pointData.bossType) {
			if (type == BossType.None) {
				stars[0].transform.localPosition = new Vector3(-0.14f, 0.428f, -0.2f);
				stars[1].transform.localPosition = new Vector3(0.136f, 0.432f, -0.2f);
				stars[2].transform.localPosition = new Vector3(0f, 0.38f, -0.3f);
			}
			else {
				stars[0].transform.localPosition = new Vector3(-0.14f, 0.08f, -0.2f);
				stars[1].transform.localPosition = new Vector3(0.136f, 0.084f, -0.2f);
				stars[2].transform.localPosition = new Vector3(0f, 0.032f, -0.3f);
			}
		}
		
		if (data.starCount != pointData.starCount) {
			// One star shows only the third, centre star. Otherwise the first starCount stars are
			// shown, so 2 shows stars 0 and 1, and 0 hides all three.
			if (data.starCount == 1) {
				stars[0].SetActive(false);
				stars[1].SetActive(false);
				stars[2].SetActive(true);
			}
			else {
				for (int i=0; i<3; i++) {
					stars[i].SetActive(data.starCount > i);
				}
			}
		}
		
		// This must run before pointData is replaced below, because SetCurrentLevel compares
		// against the old isCurrent value.
		SetCurrentLevel(data.isCurrent);
		
		isDisabled = !data.isActive;
		
		pointData = data;
	}
	
	private MapBossSprite GetBossSprites (BossType type) {
		
		foreach (MapBossSprite bs in bossSprites) {
			if (bs.bossType == type) {
				return bs;
			}
		}
		
		return new MapBossSprite();
	}
	
#endregion
	
	public void Unlock (object onCompleteArg) {
		
		// The effect is spawned in world space, slightly above and in front of the point, and is
		// not parented to it.
		GameObject go = GameObject.Instantiate(_map.assetManager.GetGameObject("Map Point Unlock"));
		Vector3 pos = transform.position;
		pos.y += 0.2f;
		pos.z -= 0.25f;
		go.transform.position = pos;
		
		// The point becomes active but not current, which removes any existing marker. The marker
		// is added after 0.6 s and the map is notified after 1.15 s, both on unscaled time.
		SetButton (new MapPointData(pointData.bossType, true, false, pointData.starCount));
		HOTweenTools.Invoke(SetAsCurrentLevel, 0.6f, UpdateType.TimeScaleIndependentUpdate);
		
		HOTweenTools.Invoke1(OnUnlockAnimDidFinish, onCompleteArg, 1.15f, UpdateType.TimeScaleIndependentUpdate);
		
		if (soundManager != null) {
			soundManager.Play("New Level Unlock");
		}
	}
	
	private void SetAsCurrentLevel () {
		
		SetCurrentLevel(true);
	}
	
	private void OnUnlockAnimDidFinish (object arg) {
		
		isDisabled = false;
		
		_map.OnMapPointUnlockAnimDidFinish(this, arg);
	}
	
	private void SetCurrentLevel (bool current) {
		
		// A marker is created only on a change, so repeated calls cannot stack duplicates.
		if (current == pointData.isCurrent) {
			return;
		}
		pointData.isCurrent = current;
		
		if (current) {
			
			currentPointAnim = GameObject.Instantiate(_map.assetManager.GetGameObject("Map Point Current"));
			currentPointAnim.transform.parent = transform;
			currentPointAnim.transform.localPosition = new Vector3(0f, -0.17f, 0.1f);
		}
		else if (currentPointAnim != null) {
			
			Destroy(currentPointAnim);
			currentPointAnim = null;
		}
	}
	
#region Visible
	
	public void SetLevel (int level) {
		
		_level = level;
		
		// A point with no parent keeps its name.
		if (transform.parent != null) {
			name = "Level - " + level;
		}
	}
	
	/// <summary>
	/// Unity calls this when any camera starts rendering the sprite. Pending data is applied at
	/// that moment.
	/// </summary>
	void OnBecameVisible () {
	
		_isVisible = true;
		
		if (isPointDataDirty) {
			isPointDataDirty = false;
			SetButton (tmpPointData);
		}
		
		if (_map != null) {
			_map.OnPointVisible(this);
		}
	}
	
	void OnBecameInvisible () {
		
		_isVisible = false;
		
		if (_map != null) {
			_map.OnPointInvisible(this);
		}
	}
	
	/// <summary>
	/// Applies pending data even while off screen, for callers that need the final look
	/// immediately.
	/// </summary>
	public void ForceRender () {
		
		if (!isPointDataDirty) {
			return;
		}
		
		SetButton (tmpPointData);
		isPointDataDirty = false;
	}
	
#endregion
	
#region Button Delegates
	
	protected override void OnButtonDown () {
		
		base.OnButtonDown();
		
		_map.OnMapPointButtonDown (this);
	}
	
	/// <summary>
	/// Only touch releases are forwarded to the map.
	/// </summary>
	protected override void OnButtonUp (bool byTouch) {
		
		base.OnButtonUp(byTouch);
		
		if (byTouch) {
			_map.OnMapPointButtonUp (this);
		}
	}
	
#endregion
}
