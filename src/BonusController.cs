using UnityEngine;
using System.Collections.Generic;
using iSlash;

/// <summary>
/// Throws the level's bonuses out of the cuts and lets the player catch them by touch.
/// </summary>
public class BonusController : MonoBehaviour
{
	/// <summary>
	/// Cuts that remove less than this share of the remaining shape throw nothing.
	/// </summary>
	private const float minAreaRatio = 0.05f;

	/// <summary>
	/// The cut's push force times this is the bonus's starting speed.
	/// </summary>
	private const float throwSpeedRatio = 0.02f;

	/// <summary>
	/// A touch this close (world units) to a bonus catches it.
	/// </summary>
	private const float catchRadius = 0.5f;

	[Header("Prefabs")]
	public Bonus bonusPrefab;

	private DataManager dataManager;

	private GameController gameController;

	private List<LevelBonusData> bonuses = new List<LevelBonusData>();

	private List<Bonus> thrownBonuses = new List<Bonus>();

	private bool isInteractionEnabled;

	private bool isStopped;

	void Awake()
	{
		dataManager = DataManager.Instance;

		gameController = FindObjectOfType(typeof(GameController)) as GameController;
	}

	/// <summary>
	/// The level's enabled bonuses that are unlocked at this level; a bonus reached for the first time is unlocked now.
	/// </summary>
	public void SetBonuses(int level, List<LevelBonusData> data)
	{
		bonuses.Clear();

		isStopped = false;

		if (data == null)
		{
			return;
		}

		foreach (LevelBonusData bonusData in data)
		{
			if (!bonusData.enabled || bonusData.type == BonusType.None)
			{
				continue;
			}

			int unlockLevel = dataManager.GetBonusUnlockLevel(bonusData.type);

			if (unlockLevel < 0 || unlockLevel > level)
			{
				continue;
			}

			if (!dataManager.IsBonusUnlocked(bonusData.type))
			{
				dataManager.BonusUnlocked(bonusData.type);
			}

			bonuses.Add(bonusData);
		}
	}

	/// <summary>
	/// After a cut: each bonus of the level is tried in random order with its rate, and the first that wins is thrown
	/// from the middle of the cut. Only one bonus flies at a time.
	/// </summary>
	public void ThrowBonus(float areaRatio, IntersectionPoint point1, IntersectionPoint point2, Vector3 force)
	{
		if (isStopped || bonuses.Count == 0 || thrownBonuses.Count > 0 || areaRatio < minAreaRatio || bonusPrefab == null)
		{
			return;
		}

		List<LevelBonusData> candidates = new List<LevelBonusData>(bonuses);

		while (candidates.Count > 0)
		{
			int index = Random.Range(0, candidates.Count);

			LevelBonusData bonusData = candidates[index];

			candidates.RemoveAt(index);

			if (Random.value < bonusData.rate)
			{
				Throw(bonusData.type, new Vector2((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f), force);

				return;
			}
		}
	}

	private void Throw(BonusType type, Vector2 position, Vector3 force)
	{
		Bonus bonus = Instantiate(bonusPrefab);

		bonus.name = "Bonus - " + type;

		bonus.transform.parent = gameController.boundaryShape.fxContainer;

		Vector3 velocity = force * throwSpeedRatio;
		velocity.y = Mathf.Abs(velocity.y);
		velocity.z = 0;

		bonus.Init(this, type, new Vector3(position.x, position.y, gameController.boundaryShape.frontZ - 0.1f), velocity);

		thrownBonuses.Add(bonus);

		EventManager.BonusThrowed(bonus);
	}

	public void OnBonusMissed(Bonus bonus)
	{
		thrownBonuses.Remove(bonus);
	}

	public void SetInteractionEnabled(bool enabled)
	{
		isInteractionEnabled = enabled;
	}

	/// <summary>
	/// The level is over or waits for a popup: cuts throw no more bonuses.
	/// </summary>
	public void StopNewGeneratedBonuses()
	{
		isStopped = true;
	}

	private void OnTouch(Gesture gesture)
	{
		if (!isInteractionEnabled || thrownBonuses.Count == 0)
		{
			return;
		}

		Camera cam = GameController.cameraPerspective;

		foreach (Bonus bonus in thrownBonuses.ToArray())
		{
			Vector3 bonusPosition = bonus.transform.position;

			Vector3 touch = cam.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, bonusPosition.z - cam.transform.position.z));

			if (Vector2.Distance(touch, bonusPosition) <= catchRadius)
			{
				thrownBonuses.Remove(bonus);

				bonus.Use();
			}
		}
	}

	private void OnGameReset()
	{
		foreach (Bonus bonus in thrownBonuses)
		{
			if (bonus)
			{
				Destroy(bonus.gameObject);
			}
		}

		thrownBonuses.Clear();

		isStopped = false;
	}

	void OnEnable()
	{
		EasyTouch.On_TouchStart += OnTouch;
		EasyTouch.On_TouchDown += OnTouch;

		EventManager.OnGameReset += OnGameReset;
	}

	void OnDisable()
	{
		EasyTouch.On_TouchStart -= OnTouch;
		EasyTouch.On_TouchDown -= OnTouch;

		EventManager.OnGameReset -= OnGameReset;
	}
}
