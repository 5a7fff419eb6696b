/*
 * Times cloud appearances during play. A random wait counts down only while no clouds exist and
 * the game is playing; then a Clouds object is made, which reports back through
 * OnCloudsEnterScreen and OnCloudsExitScreen. Removing the clouds sends the exit event only if the
 * enter event was sent, and the next wait depends on whether the clouds were blown away.
 */
using UnityEngine;
using iSlash;

/// <summary>
/// Brings the clouds over the board from time to time in cloud levels.
/// </summary>
public class CloudController : MonoBehaviour
{
	private GameController gameController;

	private Cloud.CloudSettings settings;

	private Clouds _clouds;

	/// <summary>
	/// True from the enter report until removal; keeps enter and exit events in pairs.
	/// </summary>
	private bool isOnScreen;

	private float appearTimer;

	/// <summary>
	/// The clouds now on their way over the board, or null.
	/// </summary>
	public Clouds clouds
	{
		get { return _clouds; }
	}

	/// <summary>
	/// Must run before the first Update, which reads gameController and settings.
	/// </summary>
	public void Init(GameController controller, BoundaryShape shape)
	{
		gameController = controller;
		settings = DataManager.Instance.cloudSettings;

		appearTimer = Random.Range(settings.minAppearTime, settings.maxAppearTime);
	}

	/// <summary>
	/// Takes the clouds away and starts waiting for the first clouds again.
	/// </summary>
	public void Restart()
	{
		RemoveClouds();

		appearTimer = Random.Range(settings.minAppearTime, settings.maxAppearTime);
	}

	void Update()
	{
		if (_clouds == null && gameController.status == GameStatus.Playing)
		{
			appearTimer -= Time.deltaTime;

			if (appearTimer <= 0)
			{
				CreateClouds();
			}
		}
	}

	private void CreateClouds()
	{
		GameObject prefab = gameController.assetManager.GetGameObject("Clouds");

		// Without a prefab an empty object is made, and a Clouds component is added to it below.
		GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Clouds");

		go.transform.parent = transform;

		_clouds = go.GetComponent<Clouds>();

		if (_clouds == null)
		{
			_clouds = go.AddComponent<Clouds>();
		}

		// Random.Range with ints excludes the upper bound, so this picks 0 or 1 with equal chance.
		_clouds.Init(this, settings, Random.Range(0, 2) == 1 ? Direction.Left : Direction.Right);
	}

	public void OnCloudsEnterScreen()
	{
		isOnScreen = true;

		EventManager.CloudEnterScreen();
	}

	public void OnCloudsExitScreen(Clouds leavingClouds, bool blownAway)
	{
		RemoveClouds();

		// Clouds blown away by wind wait the after-wind range; clouds that drift off wait the
		// reappear range.
		appearTimer = blownAway ? Random.Range(settings.minAfterWindAppearTime, settings.maxAfterWindAppearTime) : Random.Range(settings.minReappearTime, settings.maxReappearTime);
	}

	private void RemoveClouds()
	{
		if (_clouds != null)
		{
			Destroy(_clouds.gameObject);

			_clouds = null;
		}

		if (isOnScreen)
		{
			isOnScreen = false;

			EventManager.CloudExitScreen();
		}
	}

	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		if (_clouds != null)
		{
			_clouds.Dissipate(windDirection);
		}
	}

	private void OnLevelComplete()
	{
		if (settings.removeAtEndOfLevel && _clouds != null)
		{
			// The clouds choose their own direction to leave.
			_clouds.Dissipate(_clouds.GetDissipateDirection());
		}
	}

	void OnEnable()
	{
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
		EventManager.OnLevelComplete += OnLevelComplete;
	}

	void OnDisable()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
		EventManager.OnLevelComplete -= OnLevelComplete;
	}
}
