using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Runs the boosters and bonuses inside a level: shields, bomb, power slash, thunderbolt, dragon breath,
/// extra bamboo and extra slash, and the effects of the bonuses the player catches.
/// </summary>
public class PowerUpController : MonoBehaviour
{
	/// <summary>
	/// The game speed is multiplied by this while Buddha time runs.
	/// </summary>
	public static float buddhaTimeFactor = 0.5f;

	private const float defaultPowerSlashDuration = 10f;

	private const float powerUpShowDuration = 1f;

	private const float shieldIconSpacing = 0.45f;

	[Header("Prefabs")]
	public GameObject shieldIconPrefab;
	public GameObject extraBambooIconPrefab;
	public GameObject extraSlashIconPrefab;

	private GameController gameController;

	private DataManager dataManager;

	private BoosterType _activeBooster = BoosterType.None;

	private BonusType _activeBonus = BonusType.None;

	private int _shieldCount;

	private List<GameObject> shieldIcons = new List<GameObject>();

	private Vector2 iconStartPosition;

	private float powerSlashTimeLeft;

	private bool isThunderboltSelecting;

	public BoosterType activeBooster
	{
		get { return _activeBooster; }
	}

	public BonusType activeBonus
	{
		get { return _activeBonus; }
	}

	public int shieldCount
	{
		get { return _shieldCount; }
	}

	void Awake()
	{
		dataManager = DataManager.Instance;

		gameController = FindObjectOfType(typeof(GameController)) as GameController;
	}

	void Update()
	{
		if (_activeBooster == BoosterType.PowerSlash)
		{
			powerSlashTimeLeft -= Time.deltaTime;

			if (powerSlashTimeLeft <= 0)
			{
				_activeBooster = BoosterType.None;

				gameController.OnPowerSlashPowerUpDidFinished();
			}
		}
	}

	/// <summary>
	/// The power-up icons line up from x to the left at height y.
	/// </summary>
	public void SetIconStartPosition(float x, float y)
	{
		iconStartPosition = new Vector2(x, y);
	}

	#region Shield

	/// <summary>
	/// Adds a shield unless the most shields at the same time are already held; ignoreLimit (save me, pre-booster) always adds.
	/// </summary>
	public bool AddShieldPowerUp(bool isBonus = false, bool ignoreLimit = false)
	{
		int maxCount = dataManager.basicSettings.shieldBoosterMaxUseCountSameTime;

		if (!ignoreLimit && maxCount > 0 && _shieldCount >= maxCount)
		{
			return false;
		}

		_shieldCount++;

		if (shieldIconPrefab != null)
		{
			Transform icon = Instantiate(shieldIconPrefab).transform;

			icon.parent = transform;

			icon.position = new Vector3(iconStartPosition.x - shieldIcons.Count * shieldIconSpacing, iconStartPosition.y, 0);

			shieldIcons.Add(icon.gameObject);
		}

		EventManager.ShieldCountChanged(_shieldCount);

		return true;
	}

	/// <summary>
	/// A shield takes the hit instead of the player.
	/// </summary>
	public void UseShieldPowerUp()
	{
		if (_shieldCount <= 0)
		{
			return;
		}

		_shieldCount--;

		if (shieldIcons.Count > 0)
		{
			Destroy(shieldIcons[shieldIcons.Count - 1]);

			shieldIcons.RemoveAt(shieldIcons.Count - 1);
		}

		GameObject prefab = gameController.assetManager.GetGameObject("Shield Use Animation");

		if (prefab != null)
		{
			Instantiate(prefab);
		}

		if (_shieldCount == 0 && _activeBonus == BonusType.Shield)
		{
			_activeBonus = BonusType.None;
		}

		EventManager.ShieldCountChanged(_shieldCount);
	}

	public void UsePreShieldPowerUp()
	{
		AddShieldPowerUp(false, true);
	}

	#endregion

	#region Bomb

	/// <summary>
	/// Explodes every explodable star; false when there is none.
	/// </summary>
	public bool UseBombPowerUp(bool isBonus)
	{
		List<Star> targets = gameController.stars.FindAll(star => star.explodable);

		if (targets.Count == 0)
		{
			return false;
		}

		foreach (Star star in targets)
		{
			gameController.ExplodeStarByPowerUp(star, isBonus);
		}

		gameController.Shake(0.05f, 0.3f, true);

		return true;
	}

	#endregion

	#region Power Slash

	/// <summary>
	/// The blade cuts through iron for duration seconds (the default duration when 0 or less).
	/// </summary>
	public bool UsePowerSlashPowerUp(float duration)
	{
		if (_activeBooster == BoosterType.PowerSlash)
		{
			return false;
		}

		_activeBooster = BoosterType.PowerSlash;

		powerSlashTimeLeft = duration > 0 ? duration : defaultPowerSlashDuration;

		gameController.OnPowerSlashPowerUpStart();

		return true;
	}

	#endregion

	#region Thunderbolt

	/// <summary>
	/// Starts the thunderbolt on the iron objects; it strikes when confirmed.
	/// </summary>
	public bool UseThunderboltPowerUp()
	{
		if (isThunderboltSelecting || gameController.ironObjectCount <= 0)
		{
			return false;
		}

		isThunderboltSelecting = true;

		return true;
	}

	public void ConfirmThunderboltPowerUpSelection()
	{
		if (!isThunderboltSelecting)
		{
			return;
		}

		isThunderboltSelecting = false;

		StrikeIronObjects();
	}

	public void CancelThunderboltPowerUp()
	{
		isThunderboltSelecting = false;
	}

	/// <summary>
	/// As a pre-booster the thunderbolt strikes at once.
	/// </summary>
	public void UsePreThunderboltBooster()
	{
		isThunderboltSelecting = false;

		StrikeIronObjects();
	}

	private void StrikeIronObjects()
	{
		List<BaseObstacle> targets = new List<BaseObstacle>();

		foreach (IronEdge ironEdge in gameController.ironEdges)
		{
			targets.Add(ironEdge);
		}

		foreach (Obstacle obstacle in gameController.obstacles)
		{
			if (obstacle.type == ObstacleType.Iron || obstacle.type == ObstacleType.FlatIron)
			{
				targets.Add(obstacle);
			}
		}

		foreach (BaseObstacle obstacle in targets)
		{
			gameController.RemoveObstacleByThunderbolt(obstacle);
		}

		if (targets.Count > 0)
		{
			gameController.Shake(0.05f, 0.3f, true);
		}
	}

	#endregion

	#region Dragon Breath

	public bool UseDragonBreathPowerUp()
	{
		gameController.OnDragonBreathPowerUpUsed();

		return true;
	}

	#endregion

	#region Extra Bamboo & Extra Slash

	/// <summary>
	/// The bamboo icon flies to the ribbon, then the target moves.
	/// </summary>
	public bool UseExtraBambooPowerUp(Vector3 ribbonPosition)
	{
		StartCoroutine(ShowPowerUp(extraBambooIconPrefab, ribbonPosition, gameController.OnExtraBambooPowerUpUsed));

		return true;
	}

	/// <summary>
	/// The slash icon flies to the slash counter, then the slashes are added.
	/// </summary>
	public bool UseExtraSlashPowerUp(bool isPreBooster, Vector3 slashCounterPosition)
	{
		StartCoroutine(ShowPowerUp(extraSlashIconPrefab, slashCounterPosition, () => gameController.OnExtraSlashPowerUpUsed(isPreBooster)));

		return true;
	}

	IEnumerator ShowPowerUp(GameObject iconPrefab, Vector3 targetPosition, Action onArrived)
	{
		gameController.OnPowerUpShowStart();

		GameObject icon = null;

		if (iconPrefab != null)
		{
			icon = Instantiate(iconPrefab);

			icon.transform.parent = transform;

			icon.transform.position = new Vector3(0, 0, targetPosition.z);

			HOTween.To(icon.transform, powerUpShowDuration, new TweenParms().Prop("position", targetPosition));
		}

		yield return new WaitForSeconds(powerUpShowDuration);

		if (icon != null)
		{
			Destroy(icon);
		}

		onArrived();

		gameController.OnPowerUpShowEnd();
	}

	#endregion

	#region Bonuses

	/// <summary>
	/// A caught bonus: bamboo turns the doom stars into bamboo, ice freezes them, the bomb explodes them, the shield adds a shield.
	/// </summary>
	private void OnBonusUsed(Bonus bonus)
	{
		_activeBonus = bonus.type;

		switch (bonus.type)
		{
		case BonusType.Bamboo:
			foreach (Star star in gameController.stars.FindAll(s => !s.sliceable && s.coreStatus != StarStatus.Freezed))
			{
				gameController.ChageStarToBambooByPowerUp(star);
			}

			GameObject prefab = gameController.assetManager.GetGameObject("Bamboo Bonus Anim");

			if (prefab != null)
			{
				Instantiate(prefab);
			}
			break;
		case BonusType.Shield:
			AddShieldPowerUp(true);
			break;
		case BonusType.Ice:
			foreach (Star star in gameController.stars.FindAll(s => s.freezable && s.coreStatus != StarStatus.Freezed))
			{
				gameController.FreezeStarByPowerUp(star);
			}
			break;
		case BonusType.Bomb:
			UseBombPowerUp(true);
			break;
		}

		if (bonus.type != BonusType.Shield)
		{
			_activeBonus = BonusType.None;
		}
	}

	#endregion

	/// <summary>
	/// Ends the running timed power-ups (power slash) and a pending thunderbolt.
	/// </summary>
	public void StopImpermanentTimers()
	{
		isThunderboltSelecting = false;

		if (_activeBooster == BoosterType.PowerSlash)
		{
			_activeBooster = BoosterType.None;

			gameController.OnPowerSlashPowerUpInterrupted();
		}
	}

	/// <summary>
	/// Back to no power-ups at all.
	/// </summary>
	public void Clear()
	{
		StopImpermanentTimers();

		foreach (GameObject icon in shieldIcons)
		{
			Destroy(icon);
		}

		shieldIcons.Clear();

		_activeBonus = BonusType.None;

		if (_shieldCount != 0)
		{
			_shieldCount = 0;

			EventManager.ShieldCountChanged(0);
		}
	}

	void OnEnable()
	{
		EventManager.OnBonusUsed += OnBonusUsed;
	}

	void OnDisable()
	{
		EventManager.OnBonusUsed -= OnBonusUsed;
	}
}
