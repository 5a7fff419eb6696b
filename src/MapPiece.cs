/*
 * Builds one map background piece. It loads a comma-separated list of sprites from Resources under
 * "Map/" one at a time, then instantiates the background prefab as a child and collects its lights
 * and particles by child name. Init must come first. Load is ignored before Init and while loading
 * or already ready. An Unload during async loading is deferred through willUnload until the
 * current request returns. Darkness mode shows or hides the lights and switches between the
 * darkness and daylight particle sets.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public struct MapPieceItem {
	
	public GameObject prefab;
	public string spriteNames;
	
	public MapPieceItem (GameObject prefab, string spriteNames) {
		this.prefab = prefab;
		this.spriteNames = spriteNames;
	}
}

public class MapPiece : MonoBehaviour {
	
	private GameObject container;
	private string[] spritesToLoad;
	private GameObject prefab;
	
	private int loadIndex;
	private Sprite[] loadedSprites;
	
	// Fx
	private MapLight[] darknessLights;
	private ParticleSystem[] darknessParticles;
	private ParticleSystem[] daylightParticles;
	
	
	private bool _init = false;
	
	public bool _isReady = false;
	public bool isReady {
		get {
			return _isReady;
		}
	}
	
	private bool _isLoading = false;
	public bool isLoading {
		get {
			return _isLoading;
		}
	}
	
	private bool willUnload = false;
	
	public void Init (string bgSpritesToLoad, GameObject bgPrefab) {
	
		this.prefab = bgPrefab;
		
		if (!string.IsNullOrEmpty(bgSpritesToLoad)) {
			this.spritesToLoad = bgSpritesToLoad.Split(',');
			
			this.loadedSprites = new Sprite[bgSpritesToLoad.Length];
		}
		
		_init = true;
	}
	
	public void Load (bool asyncLoad = true) {
		
		if (!_init || _isReady || _isLoading) {
			return;
		}
		
		_isLoading = true;
		
		willUnload = false;
		
		// Coroutines cannot run on an inactive object, so this falls back to the synchronous path.
		if (!gameObject.activeInHierarchy) {
			asyncLoad = false;
		}
		
		// The synchronous path, and a piece with no sprite list, skip sprite loading and build the
		// piece immediately.
		if (asyncLoad && spritesToLoad != null) {
			loadIndex = 0;
			StartCoroutine(LoadSprite(0));
		}
		else {
			SetPiece ();
		}
	}
	
	
	public void Unload (bool force=false) {
		
		// With no force, an idle piece is left alone. A loading piece is only flagged, and
		// LoadSprite finishes the unload after its pending request.
		if (!force && !_isReady && !_isLoading) {
			return;
		}
		
		if (force || !_isLoading) {
			
			// Remove gameobject
			Destroy(container);
			container = null;
		
			// Reset defaults
			_isReady = false;
			_isLoading = false;
			
			OnUnload();
			
			// Destroy loaded sprites
			if (loadedSprites != null) {
				for (int i=0; i<loadedSprites.Length; i++) {
					Sprite sprite = loadedSprites[i];
					if (sprite != null) {
						// Each loaded sprite is released from Resources and its slot cleared, so a
						// later Load fetches it again.
						Resources.UnloadAsset (sprite);
						loadedSprites[i] = null;
					}
				}
			}
			
			willUnload = false;
		}
		else {
			willUnload = true;
		}
	}
	
	IEnumerator LoadSprite (int index) {
		
		string spriteName = spritesToLoad[index];
		
		ResourceRequest request = Resources.LoadAsync("Map/" + spriteName, typeof(Sprite));
		// Waits for the async request, then stores the result even if it is null. The load then
		// either continues or performs the deferred forced unload.
		yield return request;
		
		loadedSprites[index] = request.asset as Sprite;
		
		if (!willUnload) {
			LoadNextSprite ();
		}
		else {
			Unload(true);
		}
	}
	
	private void LoadNextSprite () {
		
		// With three names, loadIndex goes 0, 1, 2, and after index 2 the piece is built.
		if (loadIndex < spritesToLoad.Length - 1) {
			StartCoroutine(LoadSprite(++loadIndex));
		}
		else {
			SetPiece ();
		}
	}
	
	private void SetPiece () {
		
		SetBg();
		
		SetFx();
	}
	
	private void SetBg () {
		
		container = Instantiate(prefab);
		
		Transform t = container.transform;
		t.parent = transform;
		
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		
		_isReady = true;
		_isLoading = false;
	}
	
	/// <summary>
	/// Looks for "Daylight/Particles", "Darkness/Lights" and "Darkness/Particles" under the prefab
	/// instance. A missing branch leaves its array as it was.
	/// </summary>
	private void SetFx () {
		
		Transform t;
		
		t = container.transform.Find("Daylight");
		if (t != null) {
			t = t.Find("Particles");
			if (t != null) {
				daylightParticles = new ParticleSystem[t.childCount];
				for (int i=0; i<t.childCount; i++) {
					daylightParticles[i] = t.GetChild(i).GetComponent<ParticleSystem>();
				}
			}
		}
		
		t = container.transform.Find("Darkness");
		if (t != null) {
			Transform t2 = t.Find("Lights");
			if (t2 != null) {
				darknessLights = new MapLight[t2.childCount];
				for (int i=0; i<t2.childCount; i++) {
					darknessLights[i] = t2.GetChild(i).GetComponent<MapLight>();
				}
			}
			
			t = t.Find("Particles");
			if (t != null) {
				darknessParticles = new ParticleSystem[t.childCount];
				for (int i=0; i<t.childCount; i++) {
					darknessParticles[i] = t.GetChild(i).GetComponent<ParticleSystem>();
				}
			}
		}
		
		// The piece starts in darkness when the current level mode is Ninja, applied without
		// animation.
		bool isDarknessMode = (DataManager.Instance.currentLevelMode == LevelMode.Ninja);
		SetDarknessMode(isDarknessMode, false);
	}
	
	/// <summary>
	/// Ignored until SetBg has marked the piece ready.
	/// </summary>
	public void SetDarknessMode (bool enabled, bool withAnimation = true, float time=1f, float delay=0f) {
		
		if (!_isReady) {
			return;
		}
		
		if (darknessLights != null) {
			if (enabled) {
				for (int i=0; i<darknessLights.Length; i++) {
					darknessLights[i].Show(withAnimation, delay);
				}
			}
			else {
				for (int i=0; i<darknessLights.Length; i++) {
					darknessLights[i].Hide(withAnimation, delay);
				}
			}
		}
		
		if (darknessParticles != null) {
			for (int i=0; i<darknessParticles.Length; i++) {
				ParticleSystem ps = darknessParticles[i];
				
				// When switching off with animation, the particle objects stay active and are only
				// stopped. They are deactivated only without animation.
				if (enabled || !withAnimation) {
					ps.gameObject.SetActive(enabled);
				}
				
				if (enabled) {
					ps.Play();
				}
				else {
					ps.Stop();
				}
			}
		}
		
		if (daylightParticles != null) {
			for (int i=0; i<daylightParticles.Length; i++) {
				ParticleSystem ps = daylightParticles[i];
				
				if (!enabled || !withAnimation) {
					ps.gameObject.SetActive(!enabled);
				}
				
				if (!enabled) {
					ps.Play();
				}
				else {
					ps.Stop();
				}
			}
		}
	}
	
	private void OnUnload () {
		
		darknessLights = null;
		darknessParticles = null;
	}
	
	/// <summary>
	/// Forces a full unload so the instance and its sprites are released with the piece.
	/// </summary>
	void OnDestroy () {
	
		Unload(true);
	}
}
