using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The scene's store of prefabs and sprites by name. Prefabs and art are engine data: a name the
/// player's resources hold (Resources.Load) is handed out as is; any other name gets a blank
/// placeholder prefab named after it, made on first use and kept, carrying the component its
/// users look up on it.
/// </summary>
public class AssetManager : MonoBehaviour {

	private static AssetManager _instance;

	public static AssetManager Instance {
		get { return _instance; }
	}

	// The component each placeholder prefab carries, by name.
	private static readonly Dictionary<string, Type> placeholderComponents = new Dictionary<string, Type> {
		{ "Collected Energy Use", typeof(CollectedEnergyUse) },
		{ "Dragon Breath Wind", typeof(DragonBreathWind) },
		{ "Electric Pod", typeof(ElectricPod) },
		{ "Flamethrower", typeof(Flamethrower) },
		{ "Iron Edge", typeof(IronEdge) },
		{ "Level Complete Anim", typeof(LevelCompleteAnimation) },
		{ "Level Refresh Anim", typeof(SpriteRenderer) },
		{ "Map Gift", typeof(MapGift) },
		{ "Tutorial First Level", typeof(TutorialMapFirstLevel) },
		{ "Tutorial Ninja Mode", typeof(TutorialMapNinjaMode) },
		{ "Tutorial Slash Power", typeof(TutorialBossSlashPower) },
		{ "Wind Blade", typeof(WindBlade) },
		{ "Star - " + StarType.Bamboo, typeof(BambooStar) },
		{ "Star - " + StarType.Doom, typeof(Star) }
	};

	private readonly Dictionary<string, GameObject> _gameObjects = new Dictionary<string, GameObject>();
	private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
	private Transform _placeholderRoot;

	void Awake () {
		_instance = this;
		// Placeholders sit under an inactive object, so, like prefabs, they never wake; their
		// copies do.
		GameObject root = new GameObject("Placeholders");
		root.transform.parent = transform;
		root.SetActive(false);
		_placeholderRoot = root.transform;
	}

	void OnDestroy () {
		if (_instance == this) {
			_instance = null;
		}
	}

	public GameObject GetGameObject (string name) {
		GameObject go;
		if (!_gameObjects.TryGetValue(name, out go) || go == null) {
			go = Resources.Load<GameObject>(name);
			if (go == null) {
				go = CreatePlaceholder(name);
			}
			_gameObjects[name] = go;
		}
		return go;
	}

	public Sprite GetSprite (string name) {
		Sprite sprite;
		if (!_sprites.TryGetValue(name, out sprite) || sprite == null) {
			sprite = Resources.Load<Sprite>(name);
			_sprites[name] = sprite;
		}
		return sprite;
	}

	public GameObject GetStarPrefab (StarType type) {
		return GetGameObject("Star - " + type);
	}

	public GameObject GetBossPrefab (BossType type) {
		return GetGameObject("Boss - " + type);
	}

	public GameObject GetObstaclePrefab (ObstacleType type) {
		return GetGameObject("Obstacle - " + type);
	}

	/// <summary>
	/// Loads the prefab now, so that it is ready when the level needs it.
	/// </summary>
	public void CacheGameObject (string name) {
		GetGameObject(name);
	}

	public void CacheStar (StarType type) {
		GetStarPrefab(type);
	}

	private GameObject CreatePlaceholder (string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = _placeholderRoot;
		Type component;
		if (placeholderComponents.TryGetValue(name, out component)) {
			go.AddComponent(component);
		}
		else if (name.StartsWith("Boss - ")) {
			go.AddComponent<Boss>();
		}
		else if (name.StartsWith("Obstacle - ")) {
			go.AddComponent<Obstacle>();
		}
		Engine.Placeholder(go);
		return go;
	}
}
