using UnityEngine;
using Holoville.HOTween;
using I2.Loc;

/// <summary>
/// The boss of a Boss-mode level. Every cut hits it by the share of the shape cut off (times the boss booster power);
/// it is beaten when its hit points reach 0. Smoke and General bosses cover the board with smoke from time to time.
/// </summary>
public class Boss : MonoBehaviour
{
	/// <summary>
	/// Seconds of play before the smoke comes, and again after it has gone.
	/// </summary>
	private const float smokeInterval = 8f;

	private const float smokeDuration = 10f;

	[Header("Linked Objects")]
	public GameObject smoke;

	private BossType type;

	private GameController gameController;

	private SliceBar sliceBar;

	private float _hitPoint;

	private float _originalHitPoint;

	private bool isSmoking;

	private float smokeTimer;

	private Vector3 originalLocalPosition;

	/// <summary>
	/// Hit points, as the share of the shape still to cut off (HP 60 is 0.6).
	/// </summary>
	public float hitPoint
	{
		get { return _hitPoint; }
	}

	public float originalHitPoint
	{
		get { return _originalHitPoint; }
	}

	public static string GetLocalizedName(BossType bossType)
	{
		return LocalizationManager.GetTermTranslation("BOSS/NAME/" + bossType.ToString().ToUpper());
	}

	public static string GetLocalizedInfo(BossType bossType)
	{
		return LocalizationManager.GetTermTranslation("BOSS/INFO/" + bossType.ToString().ToUpper());
	}

	public void Init(LevelBossData data, GameController controller, SliceBar bar)
	{
		type = data.type;
		gameController = controller;
		sliceBar = bar;

		_originalHitPoint = data.GetBossHp(controller.levelMode) / 100f;

		originalLocalPosition = transform.localPosition;

		ResetBoss();
	}

	/// <summary>
	/// damage is in hit points; slicePower (0 to 1) makes the boss shake harder.
	/// </summary>
	public void Hit(float damage, float slicePower)
	{
		if (_hitPoint <= 0)
		{
			return;
		}

		_hitPoint = Mathf.Max(0, _hitPoint - damage);

		sliceBar.SetPercentage(_originalHitPoint > 0 ? _hitPoint / _originalHitPoint : 0);

		transform.localPosition = originalLocalPosition;

		HOTween.To(transform, 0.05f, new TweenParms().Prop("localPosition", originalLocalPosition + new Vector3(0.05f + 0.1f * slicePower, 0, 0)).Loops(2, LoopType.Yoyo));

		if (_hitPoint <= 0)
		{
			EndSmoke();
		}
	}

	void Update()
	{
		if (type != BossType.Smoke && type != BossType.General)
		{
			return;
		}

		if (gameController.status != GameStatus.Playing || _hitPoint <= 0)
		{
			return;
		}

		smokeTimer += Time.deltaTime;

		if (!isSmoking && smokeTimer >= smokeInterval)
		{
			StartSmoke();
		}
		else if (isSmoking && smokeTimer >= smokeDuration)
		{
			EndSmoke();
		}
	}

	private void StartSmoke()
	{
		isSmoking = true;

		smokeTimer = 0;

		if (smoke != null)
		{
			smoke.SetActive(true);
		}

		EventManager.BossSmokeStart();
	}

	private void EndSmoke()
	{
		smokeTimer = 0;

		if (smoke != null)
		{
			smoke.SetActive(false);
		}

		if (!isSmoking)
		{
			return;
		}

		isSmoking = false;

		EventManager.BossSmokeEnd();
	}

	private void ResetBoss()
	{
		_hitPoint = _originalHitPoint;

		sliceBar.SetPercentage(1f, false);

		EndSmoke();
	}

	/// <summary>
	/// The dragon breath blows the smoke away.
	/// </summary>
	private void OnDragonBreathPowerUpUsed(iSlash.Direction windDirection)
	{
		EndSmoke();
	}

	private void OnGameReset()
	{
		ResetBoss();
	}

	void OnEnable()
	{
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
		EventManager.OnGameReset += OnGameReset;
	}

	void OnDisable()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
		EventManager.OnGameReset -= OnGameReset;
	}
}
