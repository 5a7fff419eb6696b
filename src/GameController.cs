/*
 * Runs one level of a shape-slicing game in a Unity scene. Start finds the scene's controllers,
 * builds the background, shape, HUD and hazards from the level data, and opens play after
 * booster-unlock popups and pre-boosters. Each touch move becomes a segment at the shape's depth.
 * When a stroke crosses the outline twice within one second, the segment is checked against stars
 * and hazards, then the shape is cut and the removed piece and the objects on it are kicked away.
 * Cuts feed the bamboo bar or the boss, the score and the slash count, while hazards fail the
 * level, offer a revive or force a retry. Popups, Invoke and tweens reach several methods by their
 * names.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

using Ixtefen;
using Ixtefen.Tweens;

using iSlash;

using Ease = Holoville.HOTween.EaseType;
using Math = iSlash.Math;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Physics step used at speed 1. SetGameSpeed scales it with the game speed so physics keeps
	/// the same steps per scaled second: at speed 0.3 it becomes 0.016 × 0.3 = 0.0048 s.
	/// </summary>
	private const float ORIGINAL_FIXED_DELTA = 0.016f;
	private const float ORIGINAL_TIME_SCALE = 1.0f;

	/// <summary>
	/// Seconds a stroke may take from its first crossing of the shape outline. Update and
	/// SliceShape drop a stroke older than this without cutting.
	/// </summary>
	private const float sliceTimeOutDuration = 1.0f;
	
	/// <summary>
	/// Static cameras set in Awake and cleared in Dispose, so other objects can reach them while
	/// this controller lives. The perspective camera turns touches into shape space and places the
	/// trail.
	/// </summary>
	[NonSerialized]
	public static Camera cameraOrthographic;

	[NonSerialized]
	public static Camera cameraPerspective;


	/// <summary>
	/// Moves from Initializing to Starting to Playing, then to LevelCompleted or GameOver. Those
	/// last two values also stop LevelCompleted, SetLevelWin and GameOver from running their main
	/// work twice.
	/// </summary>
	private GameStatus _status = GameStatus.Initializing;
	
	private GameMode _gameMode;
	
	
	/// <summary>
	/// Set by Pause and cleared by Resume only when the retain count falls to zero. Update skips
	/// tilt, stats and stroke timing while it is set.
	/// </summary>
	private bool _isPaused;
	
	/// <summary>
	/// Counts outstanding Pause calls so each nested pauser (popup, tutorial) needs its own Resume.
	/// Two Pause calls followed by one Resume leave the game paused.
	/// </summary>
	private int _pauseRetainCount;
	
	
	private DataManager dataManager;

	private GameAPI gameAPI;
	
	
	private GameBackground _bg;
	
	private BoundaryShape _boundaryShape;
	
	private SlashLineController slashLineCtrl;
	
	private PowerUpController _powerUpCtrl;
	
	private BoosterController _boosterCtrl;

	private BonusController bonusCtrl;
	private CloudController cloudCtrl;
	
	
	private EasyTouch easyTouch;
	
	private Boss boss;

	private Combo combo;
	
	
	private GameBoard _gameBoard;
	
	private GameSoundManager _soundManager;
	
	private MusicManager _musicManager;

	private SlashSoundHelper slashSoundHelper;
	
	
	private TutorialManager _tutorialManager;
	
	
	private AssetManager _assetManager;
	
	private StarBar _starBar;
    private string _levelSetName = Level.mainLevelSetName;

	private PopupController popupCtrl;
	
	/// <summary>
	/// Screen-space points of the current and previous touch event. A last point of zero means no
	/// stroke has started, and HandleTouch ignores moves then.
	/// </summary>
	private Vector2 touchPosition = Vector2.zero;
	private Vector2 lastTouchPosition = Vector2.zero;
	
	/// <summary>
	/// The same touch points projected to the shape's depth, keeping only x and y. Zero marks that
	/// no previous point exists, so no segment is formed from it.
	/// </summary>
	private Vector2 shapeTouchPosition = Vector2.zero;
	private Vector2 lastShapeTouchPosition = Vector2.zero;
	
	/// <summary>
	/// Last outline crossing of the stroke in progress. A crossing at exactly (0, 0) is the
	/// no-crossing marker. UpdateIntersections puts it first in the next move's crossing list.
	/// </summary>
	private IntersectionPoint lastIntersection = IntersectionPoint.zero;
	
	
	/// <summary>
	/// Lowest slice power, given to very slow strokes. SliceShape maps stroke speed linearly from
	/// this value up to 1.
	/// </summary>
	public float minSlicePower = 0.2f;
	
	/// <summary>
	/// Stroke speed, in shape units per second, at which slice power reaches 1.
	/// </summary>
	public float slicePowerUnitSpeed = 100;
	
	/// <summary>
	/// When set, the removed piece's collider is switched off for disableColliderForDuration
	/// seconds after each cut.
	/// </summary>
	public bool disableColliderWhenSlice = true;
	
	public float disableColliderForDuration = 0.25f;
	
	/// <summary>
	/// Clamp for the x part of the removed piece's kick, applied before the kick is scaled by slice
	/// power.
	/// </summary>
	public float sliceForceRangeXmin = -150;
	public float sliceForceRangeXmax = 150;
	
	///<summary>
	///Shape (Slice) Force
	///</summary>
	public Vector3 sliceForceMin = new Vector3(0, 100, -25);
	/// <summary>
	/// Upper corner of the kick. RemovedShapeForce blends x and y from sliceForceMin toward this by
	/// the cut angle and power, and draws z at random between the two z values.
	/// </summary>
	public Vector3 sliceForceMax = new Vector3(250, 350, -100);
	
	///<summary>
	///Shape (Slice) Torque
	///</summary>
	public Vector3 sliceTorqueMin = new Vector3(0, 0, 0);
	/// <summary>
	/// Torque counterpart of the kick. The x part scales with power only, the y part with the
	/// cosine of the cut angle, and the z part with its sine.
	/// </summary>
	public Vector3 sliceTorqueMax = new Vector3(50, 75, 75);
	
	
	private LevelStats _levelStats;
	
	
	private List<Star> _stars;
	private List<Obstacle> _obstacles;
	private List<IronEdge> _ironEdges;
	private List<ElectricPod> _electricPods;
	private List<Flamethrower> _flamethrowers;
	private List<WindBlade> _windBlades;
	/// <summary>
	/// Reused crossing lists. intersections holds the ordered crossings of one touch move, while
	/// intersections1 and intersections2 receive raw results from the shape. All three are cleared
	/// rather than reallocated on each move.
	/// </summary>
	private List<IntersectionPoint> intersections = new List<IntersectionPoint>(25);
	private List<IntersectionPoint> intersections1 = new List<IntersectionPoint>(10);
	private List<IntersectionPoint> intersections2 = new List<IntersectionPoint>(10);
	
	private InGameItem energyItem;
	
	/// <summary>
	/// Tilt input is clamped to ±0.5 before filtering, so tilting further has no more effect.
	/// </summary>
	public float accelerationLimit = 0.5f;

	/// <summary>
	/// Weight of the new accelerometer sample in the low-pass filter in Update. A value of 0.3
	/// keeps 70% of the previous value each frame.
	/// </summary>
	public float accelerometerFilteringFactor = 0.3f;
	
	
	private LevelData _levelData;
	
	private SlashType _slashType;

	/// <summary>
	/// Slash type set when the level is built: normal, or a boss booster type. When a power-slash
	/// booster or power combo ends, the slash type returns to this value.
	/// </summary>
	private SlashType defaultSlashType; //保存初始切片类型
	
	private LevelMode _levelMode;
	
	private int _level;
	
	/// <summary>
	/// Seconds since the stroke's first outline crossing. Recomputed every frame in Update and
	/// again at each cut.
	/// </summary>
	private float sliceTime;
	
	/// <summary>
	/// Power of the current cut, from minSlicePower to 1. Set in SliceShape and used for forces and
	/// boss hits in CreateSlices.
	/// </summary>
	private float slicePower;
	
	/// <summary>
	/// Time.time of the stroke's first outline crossing. Only meaningful while firstIntOccured is
	/// true.
	/// </summary>
	private float firstIntersectionTime;
	
	private bool firstIntOccured;
	
	/// <summary>
	/// Whether the latest shape touch point lies inside the shape. When false, CheckSlices ends the
	/// pending crossing.
	/// </summary>
	private bool isTouchInsideShape;
	
	
	/// <summary>
	/// Shape fraction the player must cut down to in standard mode; the level completes when
	/// shapePercent reaches it. Extra-bamboo boosters raise it, and boss mode leaves it at 0.
	/// </summary>
	private float _targetPercent;
	
	/// <summary>
	/// Fraction of the original shape area still left, starting at 1.
	/// </summary>
	private float _shapePercent = 1;

	/// <summary>
	/// Slash budget. A value of 0 means unlimited and is forced in normal level mode, so the
	/// counter HUD and the extra-slash popup appear only in other modes.
	/// </summary>
	private int targetSlashCount = 0;
	
	private int _remainingSlashCount = 0;
	
	/// <summary>
	/// Boss booster level, 0, 1 or 2, taken from scene arguments. Only level 0 lets the boss
	/// booster helper popup appear after repeated failures.
	/// </summary>
	private int _bossBoosterLevel = 0;
	
	/// <summary>
	/// Multiplier from the boss booster table. A cut removing 10% of the shape with power 2 sends
	/// 0.1 × 2 = 0.2 to boss.Hit.
	/// </summary>
	private float _bossBoosterPower = 0;
	
	
	/// <summary>
	/// Boss fight failures counted toward the next helper popup. Reset to 0 each time the popup is
	/// shown.
	/// </summary>
	private int bossFightFailCountForHelper;

	private int bossBoosterHelperPromptCount;
	
	
	/// <summary>
	/// Gates the EasyTouch handlers. It is kept apart from bonus and board interaction so tutorials
	/// can block only slashing.
	/// </summary>
	private bool _touchesEnabled;
	
	/// <summary>
	/// Touch cameras found at start. Popups swap them for the main camera, and
	/// OnPopupLayerInvisible puts these back.
	/// </summary>
	private List<ECamera> defaultTouchCameras = new List<ECamera>(3);
	
	
	private NewScoreKeeper _scoreKeeper;
	
	
	private bool _isTutorialEnabled;
	
	
	/// <summary>
	/// Set when a booster tutorial is queued. Closing the popup then resumes the game without
	/// giving touches back before the tutorial runs.
	/// </summary>
	private bool _keepInteractionDisabledAfterPopupInvisible;
	
	/// <summary>
	/// Current game speed. It scales Time.timeScale and fixedDeltaTime, and a value of 0 freezes
	/// scaled time.
	/// </summary>
	private float _gameSpeed;
	
	/// <summary>
	/// Speed saved by Pause and OnBossSmokeStart, restored by Resume and OnDragonBreathPowerUpUsed.
	/// </summary>
	private float oldGameSpeed;
	
	/// <summary>
	/// Filtered horizontal device tilt, kept between frames for the low-pass filter.
	/// </summary>
	private float ax;
	
	
	private bool _isLevelHasPlayed;

	/// <summary>
	/// Set while the extra bamboo or extra slash pre-booster animations still play.
	/// OnPowerUpShowEnd then makes the game playable.
	/// </summary>
	private bool isGameWaitPreBoostersForStart;
	
	
	private BoosterType newUnlockedBooster;
	
	/// <summary>
	/// Blocks a second save-me, extra-slash or energy popup while one is open. Cleared when the
	/// popup layer hides.
	/// </summary>
	private bool isHelperPopupOpen;
	
	
	/// <summary>
	/// Counts read by other systems. LateUpdate recomputes them when the willUpdate flags are set,
	/// and their events fire only when a value changes.
	/// </summary>
	private int _explodableStarCount;
	
	private int _ironObjectCount;
	
	
	private Color32 slashParticleColor1;
	
	private Color32 slashParticleColor2;
	
	
	/// <summary>
	/// Set while a fail interstitial is open. OnApplicationPause then neither opens the pause popup
	/// nor sends statistics.
	/// </summary>
	private bool isAdOpen;

	/// <summary>
	/// Dirty flags set by add, remove and detach calls, so several changes in one frame cost a
	/// single recount in LateUpdate.
	/// </summary>
	private bool willUpdateStarCount;
	
	private bool willUpdateIronEdgeCount;
	
	private bool willUpdateObstacleCount;
	
	
	private float shapeFrontZ;
	private float slashLineZ;
	private float slashFxDistanceFromCamera;
	
	
	private CameraFade cameraFade;
	
	/// <summary>
	/// One-element array reused for the cut plane passed to CreateSlice and to bamboo star slicing.
	/// </summary>
	private Plane[] tmpSlicePlanes = new Plane[1];
	
	/// <summary>
	/// Bamboo stars crossed by the current cut. Filled in CreateSlices and sliced in
	/// SliceObjectsOnShape.
	/// </summary>
	private List<BambooStar> tmpStarsToSlice;
	
	/// <summary>
	/// Frozen stars seen during the current cut. Those inside the removed piece are kicked away
	/// with it.
	/// </summary>
	private List<Star> _freezedStars;
	
	
	/// <summary>
	/// Particle Effects
	/// </summary>
	public SlashTrail slashTrail;
	public ParticleSystem slashParticles;
	
	/// <summary>
	/// Containers
	/// </summary>
	public Transform controllerContainer;
	public Transform fxContainer;
	public Transform hudContainer;
	
	/// <summary>
	/// HUD
	/// </summary>
	private BambooBar bambooBar;
	private Transform bossStage;
	private SliceBar bossBar;
	

	private SlashCounter slashCounter;
	

	/// <summary>
	/// Prefabs
	/// </summary>
	public GameObject bambooBarPrefab;
	public GameObject bambooSlashCounterPrefab;
	public GameObject bossBarPrefab;
	public GameObject bossStagePrefab;
	public GameObject bossSlashCounterPrefab;
	
	
	public bool isDebugMode = false;
	
    public GameStatus status
    {
        get { return _status; }
    }
	
	public GameMode gameMode
	{
		get { return _gameMode; }
	}
	
	public string levelSetName
	{
		get { return _levelSetName; }
	}
	
	public LevelMode levelMode
	{
		get { return _levelMode; }
	}
	
	
	public bool isPaused
	{
		get { return _isPaused; }
	}
	
	public bool isLevelHasPlayed
	{
		get { return _isLevelHasPlayed; }
	}
	
	
	public int level
	{
		get { return _level; }
	}
	
	public List<Star> stars
	{
		get { return _stars; }
	}
	
	public List<Obstacle> obstacles
	{
		get { return _obstacles; }
	}
	
	public List<IronEdge> ironEdges
	{
		get { return _ironEdges; }
	}
	
	public List<ElectricPod> electricPods
	{
		get { return _electricPods; }
	}
	
	public List<Flamethrower> flamethrowers
	{
		get { return _flamethrowers; }
	}
	
	public List<WindBlade> windBlades
	{
		get { return _windBlades; }
	}
	
	
	public GameBackground gameBackground
	{
		get { return _bg; }
	}
	
	public BoundaryShape boundaryShape
	{
		get { return _boundaryShape; }
	}
	
	public AssetManager assetManager
	{
		get { return _assetManager; }
	}
	
	public List<Star> freezedStars
	{
		get { return _freezedStars; }
	}
	
	
	public int explodableStarCount
	{
		get { return _explodableStarCount; }
	}
	
	public int ironObjectCount
	{
		get { return _ironObjectCount; }
	}
	
	public float bossBoosterPower
	{
		get { return _bossBoosterPower; }
	}
	
	public SlashType slashType
	{
		get { return _slashType; }
	}
	
	
	public GameBoard gameBoard
	{
		get { return _gameBoard; }
	}
	
	public LevelStats levelStats
	{
		get { return _levelStats; }
	}
	
	public LevelData levelData
	{
		get { return _levelData; }
	}
	
	
	public float shapePercent
	{
		get { return _shapePercent; }
	}
	
	public float targetPercent
	{
		get { return _targetPercent; }
	}
	
	/// <summary>
	/// What is left to cut. In standard mode it is the shape fraction above the target (0.7 − 0.3 =
	/// 0.4); in boss mode it is the boss's hit-point fraction. Save-me offers read it.
	/// </summary>
	public float leftPercent
	{
		get { return gameMode == GameMode.Standard ? _shapePercent - _targetPercent : boss.hitPoint / boss.originalHitPoint; }
	}
	
	
	public PowerUpController powerUpContoller
	{
		get { return _powerUpCtrl; }
	}
	
	public BoosterController boosterController
	{
		get { return _boosterCtrl; }
	}
	
	public GameSoundManager soundManager
	{
		get { return _soundManager; }
	}
	
	public MusicManager musicManager
	{
		get { return _musicManager; }
	}
	
	public TutorialManager tutorialManager
	{
		get { return _tutorialManager; }
	}
	
	public bool isTutorialEnabled
	{
		get { return _isTutorialEnabled; }
	}
	
	public NewScoreKeeper scoreKeeper
	{
		get { return _scoreKeeper; }
	}
	
	public float gameSpeed
	{
		get { return _gameSpeed; }
		// Routes through SetGameSpeed, so assigning the property also updates Time.timeScale. The
		// tween in SetGameSpeed(float, float) animates this property by its name, so the name must
		// stay.
		set { SetGameSpeed(value); }
	}
	
	/// <summary>
	/// Forwards to static fields on BoundaryShape, so the setting applies to every boundary shape,
	/// not only this level's.
	/// </summary>
	public ShapeColliderType boundaryShapeCollider
	{
		get { return BoundaryShape.shapeColliderType; }
		set { BoundaryShape.shapeColliderType = value; }
	}
	
	public ShapeColliderType boundaryRemovedShapeCollider
	{
		get { return BoundaryShape.removedShapeColliderType; }
		set { BoundaryShape.removedShapeColliderType = value; }
	}
	
	
	void Awake()
	{
		_status = GameStatus.Initializing;

		// _gameSpeed starts at 0, so SetGameSpeed's equality check does not skip this assignment.
		// Time scale and physics step therefore start at 1 and 0.016 in this scene.
		gameSpeed = 1;
		
		// The first camera tagged PerspectiveCamera wins. Touch projection, the trail and the cut
		// plane all use it.
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam.tag == "PerspectiveCamera")
			{
				cameraPerspective = cam;
				break;
			}
		}

		cameraOrthographic = Camera.main;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Reports a game start to the analytics SDK before anything else is set up.
		Yodo1SDK.CustomEvent ("Game_Start_Times", null);
		
		// Created here because SetLevel, called further down, relies on them.
		tmpStarsToSlice = new List<BambooStar>(10);
		_freezedStars = new List<Star>(10);
		
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;

		// Scene singletons are found by type. Later steps in Start call them directly, so each
		// must be present in the scene.
		_powerUpCtrl = FindObjectOfType(typeof(PowerUpController)) as PowerUpController;
		
		_boosterCtrl = FindObjectOfType(typeof(BoosterController)) as BoosterController;

		bonusCtrl = FindObjectOfType(typeof(BonusController)) as BonusController;
		slashLineCtrl = FindObjectOfType(typeof(SlashLineController)) as SlashLineController;
		cameraFade = Camera.main.GetComponent<CameraFade>();
		easyTouch = FindObjectOfType(typeof(EasyTouch)) as EasyTouch;
		
		_assetManager = FindObjectOfType(typeof(AssetManager)) as AssetManager;

		combo = FindObjectOfType(typeof(Combo)) as Combo;
		
		_gameBoard = FindObjectOfType(typeof(GameBoard)) as GameBoard;
		
		_soundManager = FindObjectOfType(typeof(GameSoundManager)) as GameSoundManager;
		_musicManager = FindObjectOfType(typeof(MusicManager)) as MusicManager;

		slashSoundHelper = new SlashSoundHelper(_soundManager);
		
		_tutorialManager = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
		
		_starBar = FindObjectOfType(typeof(StarBar)) as StarBar;

		popupCtrl = FindObjectOfType(typeof(PopupController)) as PopupController;
		
		energyItem = dataManager.energyItem;
		
		
		_stars = new List<Star>();
		_obstacles = new List<Obstacle>();
		_ironEdges = new List<IronEdge>();
		_electricPods = new List<ElectricPod>();
		_flamethrowers = new List<Flamethrower>();
		_windBlades = new List<WindBlade>();

		
		// Copy of EasyTouch's cameras, so the list can be restored after popups clear it.
		foreach (ECamera cam in easyTouch.touchCameras)
		{
			defaultTouchCameras.Add(cam);
		}
		
		
		// Scene arguments supply the level number. A pending test level from DataManager overrides
		// it and is reset to -1 so it applies once.
		Hashtable sceneArgs = SceneController.GetSceneArguments();
		
		if (sceneArgs != null)
		{	
			_level = (int)sceneArgs["level"];	
		}
		
		if (dataManager.testLevel != -1)
		{
			_level = dataManager.testLevel;
			dataManager.testLevel = -1;
		}
        _levelSetName = dataManager.currentLevelSetName;
		_levelMode = dataManager.currentLevelMode;
		
		// Stats are created before combo and board initialisation, which receive them or this
		// controller.
		_levelStats = new LevelStats(_levelSetName, _levelMode, _level);
		
		
		combo.Init(_soundManager, _levelStats);

		_gameBoard.Init(this);
		
		_tutorialManager.Init(this);
		
		// SetLevel builds everything and leaves all moving objects at speed 0. Touches then stay
		// off until SetGameAsPlayable turns them on.
		SetLevel();
		
		SetInteractionEnabled(false);

        InitRetryCell();

		// StartGame only schedules the start. The level-started notification and GameReady follow
		// at once, before the player can slash.
		StartGame();
		
		gameAPI.DidStartLevel(
		    _levelSetName,
		    _levelMode,
		    _level);
		EventManager.GameReady();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While paused, tilt, stats and stroke timing are all skipped.
		if (_isPaused)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		
		float tmpAx = ax;
		// Low-pass filter that blends the clamped tilt in at 30%. From ax 0 with input 0.8: clamp
		// to 0.5, then ax = 0.5 × 0.3 + 0.7 × 0 = 0.15, so tilt = 0.15 / 0.5 = 0.3 rotates the
		// shape and pans the background.
		ax = Mathf.Clamp(Input.acceleration.x, -accelerationLimit, accelerationLimit) * accelerometerFilteringFactor + (1.0f - accelerometerFilteringFactor) * ax;
		
		// Shape and background move only when the filtered value changed.
		if (tmpAx != ax)
		{
			
			
			float tilt = ax / accelerationLimit;
            boundaryShape.Rotate(tilt);
            _bg.Pan(tilt);
		}
		
		_levelStats.Update(deltaTime);

		// Each frame of an open stroke re-tests its latest segment, so a star or hazard moving
		// into a stroke held still is still a hit.
		if (firstIntOccured)
		{
			sliceTime = Time.time - firstIntersectionTime;
			
			// Within one second of the first crossing, hazards are checked in the order star,
			// electricity, flame, wind blade, and the first hit wins. Tutorials skip these checks.
			if (sliceTime < sliceTimeOutDuration)
			{
				Star collectedStar;
				
				Vector3 collidePoint;
				
				bool noHazardHit = true;
				
				if (!_isTutorialEnabled)
				{
					if (CheckStarsCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collectedStar, out collidePoint))
					{
						PlayerCollidedWithStar(collectedStar, collidePoint);

						// Hitting a star or a hazard already counts as a failure, so obstacles are
						// not checked as well.
						noHazardHit = false;
					}
					else if (_electricPods != null && CheckElectricityCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint))
					{
						PlayerCollidedWithElectricity(collidePoint);
						
						noHazardHit = false;
					}
					else if (_flamethrowers != null && CheckFlamethrowerFlameCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint))
					{
						PlayerCollidedWithFlamethrowerFlame(collidePoint);
						
						noHazardHit = false;
					}
					else if (_windBlades != null && CheckWindBladeCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint))
					{
						PlayerCollidedWithWindBlade(collidePoint);
						
						noHazardHit = false;
					}
				}
				
				// Obstacles and pods are checked only when no hazard was hit, since a hazard
				// already ends the stroke.
				if (noHazardHit)
				{
					CheckObstacleCollide(lastShapeTouchPosition, shapeTouchPosition);
				}
			}
			else
			{
				// A stroke held across the outline for longer than one second is dropped without a
				// cut.
				SliceCanceled();
			}
		}
	}
	
	void LateUpdate()
	{
		// Recounts run here, after all of this frame's additions and removals.
		if (willUpdateStarCount)
		{
			willUpdateStarCount = false;
			
			UpdateStarCount();
		}
		
		if (willUpdateIronEdgeCount)
		{
			willUpdateIronEdgeCount = false;
			
			UpdateIronEdgeCount();
		}
		
		if (willUpdateObstacleCount)
		{
			willUpdateObstacleCount = false;
			
			UpdateObstacleCount();
		}
	}
	
	private void SetLevel()
	{
		// The build order matters. The stage and boundary shape must exist before the HUD and
		// before objects that attach to the shape's containers.
		_levelData = dataManager.GetLevelData(_levelSetName, _level);
		
		LevelSettings levelSettings = _levelData.settings;
		
		ShapeSettingsData shapeSettings = dataManager.GetShapeSettings(_levelData.shape.presetId);
		
		Hashtable sceneArgs = SceneController.GetSceneArguments();

		
		SetBonuses(_levelData.bonuses);
		
		
		List<BoosterType> boosters;
		
		// The booster list may include one that unlocks now. That booster is announced by the
		// unlock popup in StartGame.
		_boosterCtrl.GetBoosters(_levelSetName, _level, out boosters, out newUnlockedBooster, true);
		
		_gameBoard.SetBoosterButtons(boosters, newUnlockedBooster);
		
		SetStage(_levelData);
		
		
		GameObject shape = new GameObject("Shape");
		
		shape.layer = LayerMask.NameToLayer(Config.layerName3D);
		
		_boundaryShape = shape.AddComponent<BoundaryShape>();
		_boundaryShape.Init(this, _assetManager, _levelData);
		
		if (isDebugMode)
		{
			_boundaryShape.isDebugMode = isDebugMode;
		}
		
		
		// The slash line sits 0.01 in front of the shape face so it draws over it.
		shapeFrontZ = _boundaryShape.frontZ;
		
		slashLineZ = shapeFrontZ - 0.01f;
		
		slashFxDistanceFromCamera = _boundaryShape.distanceFromCamera;	
		
		
		_slashType = SlashType.Normal;

		float scoreStarTotalWidthInBar = 0f;
		
		// A slash budget applies only outside normal level mode.
		targetSlashCount = _levelMode == LevelMode.Normal ? 0 : levelSettings.targetSlashCount;
		
		_gameMode = levelSettings.gameMode;

		// Score baseline. In standard mode it is the target fraction; otherwise it is the share of
		// the shape a boss hp percentage stands for, so boss hp 60 gives 1 − 0.6 = 0.4.
		float shapePercentForScore = _gameMode == GameMode.Standard ? levelSettings.GetTargetPercent(_levelMode) : (1f - _levelData.boss.GetBossHp(_levelMode) / 100f);
        
        //分数统计
		_scoreKeeper = new NewScoreKeeper(
		    _levelMode == LevelMode.Ninja,
		    levelSettings.targetSlashCount,
            shapePercentForScore,
		    level,
		    levelSettings.threeStarScore,
		    levelSettings.scoreDifficultyModifier,
		    OnScoreUpdated);
		
		// The three star thresholds come from the score keeper, so it must be built first.
		int[] starScores = _scoreKeeper.starScores;
		_starBar.InitWithStarScores(starScores[0], starScores[1], starScores[2]);
		
		// Standard mode shows the bamboo bar with its target marker. HUD items are placed from
		// half the bar width, so the star bar and counter line up with the bar's edges.
		if (_gameMode == GameMode.Standard)
		{
			bambooBar = Instantiate(bambooBarPrefab).GetComponent<BambooBar>();
			
			bambooBar.transform.parent = hudContainer;
			
			bambooBar.transform.position = new Vector3(0, 5.2604f, 0);

			bambooBar.Init(_gameBoard.size.x);
			
			// Half the bar width. Positions below are offsets from the bar's left and right edges.
			scoreStarTotalWidthInBar = bambooBar.size.x * 0.5f;
			
			_targetPercent = levelSettings.GetTargetPercent(_levelMode);
			bambooBar.SetTargetPercentage(_targetPercent);
			
			_powerUpCtrl.SetIconStartPosition(scoreStarTotalWidthInBar, 4.467f);
			
			if (targetSlashCount > 0)
			{
				slashCounter = Instantiate(bambooSlashCounterPrefab).GetComponent<SlashCounter>();
				
				slashCounter.transform.parent = hudContainer;
				
				slashCounter.transform.position = new Vector3(-scoreStarTotalWidthInBar + 0.52f, 4.828f, 0.1f);
			}

			_starBar.transform.localPosition = new Vector3(scoreStarTotalWidthInBar - 0.77f, 4.88f, 0);
		}
		else if (_gameMode == GameMode.Boss)
		{
			// Boss mode builds the boss bar and stage. The boss itself is created only if its
			// prefab exists, so boss can stay null.
			LevelBossData bossData = _levelData.boss;
			bossBar = Instantiate(bossBarPrefab).GetComponent<SliceBar>();
			
			bossBar.transform.parent = hudContainer;
			
			bossBar.transform.position = new Vector3(0, 5.16f, 0);
			
			bossBar.Init(_gameBoard.size.x);
			
			scoreStarTotalWidthInBar = bossBar.size.x * 0.5f;
			
			
			bossStage = Instantiate(bossStagePrefab).transform;
			
			bossStage.parent = hudContainer;
			
			bossStage.position = new Vector3(-scoreStarTotalWidthInBar + 0.59f, 4.931f, 0);
			
			GameObject bossPrefab = _assetManager.GetBossPrefab(bossData.type);

            if (bossPrefab != null)
            {
                GameObject bossObj = Instantiate(bossPrefab);
            
                bossObj.transform.parent = bossStage;
			
                bossObj.transform.localPosition = new Vector3(0.014f, -0.325f, 0f - 0.1f);
			
                boss = bossObj.GetComponent<Boss>();
            
                boss.Init(bossData, this, bossBar);
            }
			
			
			// Boss mode has no bamboo target; completion comes from the boss's hit points instead.
			_targetPercent = 0;
			
			// The boss booster level comes from scene arguments, or 0 without them. It also sets
			// the slash type.
			SetBossBooster(sceneArgs != null ? (int)sceneArgs["boss_booster"] : 0);

			_powerUpCtrl.SetIconStartPosition(scoreStarTotalWidthInBar, 4.366f);
			
			if (targetSlashCount > 0)
			{
				slashCounter = Instantiate(bossSlashCounterPrefab).GetComponent<SlashCounter>();
				
				slashCounter.transform.parent = hudContainer;
				
				slashCounter.transform.position = new Vector3(-scoreStarTotalWidthInBar + 1.074f, 4.739f, 0.1f);
			}

			_starBar.transform.localPosition = new Vector3(scoreStarTotalWidthInBar - 0.77f, 4.76f, 0);
		}
		
		// Saved after SetBossBooster, so a boss booster slash type survives the end of power-slash
		// effects.
		defaultSlashType = _slashType;//初始化保存切片类型
		
		_shapePercent = 1;

		// Fills the slash counter for the first time, without animation.
		if (targetSlashCount > 0)
		{
			SetRemainingSlashCount(targetSlashCount, false);
		}
		
		Vector3 tmpPosition = combo.transform.position;
		
		// The combo readout goes to the bar's left edge, placed lower when a slash counter
		// occupies the row.
		tmpPosition.x = -scoreStarTotalWidthInBar + 0.05f;
		
		if (_gameMode == GameMode.Boss)
		{
			tmpPosition.y = 3.96f;
		}
		else
		{
			if (targetSlashCount > 0)
			{
				tmpPosition.y = 3.93f;
			}
			else
			{
				tmpPosition.y = 4.56f;
			}
		}
		
		combo.transform.position = tmpPosition;

		slashLineCtrl.Init(_slashType, slashLineZ, _boundaryShape.fxContainer, this);
		
		
		slashParticleColor1 = shapeSettings.slashParticleColor1;
		
		slashParticleColor2 = shapeSettings.slashParticleColor2;
		
		
		// Objects are added after the shape exists because each one attaches to a boundary-shape
		// container.
		SetStars(_levelData.GetStars(levelMode));
		
		SetObstacles(_levelData.obstacles);
		
		SetElectricPod(_levelData.electricPods);
		
		SetFlamethrowers(_levelData.flamethrowers);
		
		SetWindBlades(_levelData.windBlades);
		
		SetIronEdges(_levelData.shape);
		
		
		// Assets are cached after the objects are set, using the same booster list.
		CacheLevelObjects(_levelData, boosters);
		
		
		// Everything starts at speed 0 and waits for StartGameWithPreboosterCheck to set speed 1.
		ChangeAllObjectsSpeedFactor(0, 0);
	}
	
	/// <summary>
	/// Preloads effect objects the level may need, so their first use does not stall. A bomb from
	/// either a bonus or a booster leads to the explosion being cached once.
	/// </summary>
	private void CacheLevelObjects(LevelData levelData, List<BoosterType> boosters)
	{
		LevelSettings levelSettings = levelData.settings;

		bool isBombCached = false;
		
		foreach (LevelBonusData bonusData in levelData.bonuses)
		{
			if (bonusData.type == BonusType.Bamboo)
			{
				_assetManager.CacheStar(StarType.Bamboo);
				
				_assetManager.CacheGameObject("Bamboo Bonus Anim");
			}
			else if (bonusData.type == BonusType.Shield)
			{
				_assetManager.CacheGameObject("Shield Use Animation");
			}
			else if (bonusData.type == BonusType.Ice)
			{
				_assetManager.CacheGameObject("Ice Block");
			}
			else if (bonusData.type == BonusType.Bomb)
			{
				isBombCached = true;
			}
		}
		
		foreach (BoosterType booster in boosters)
		{
			if (booster == BoosterType.Thunderbolt)
			{
				_assetManager.CacheGameObject("Thunderbolt Anim");
			}
			else if (booster == BoosterType.Bomb)
			{
				isBombCached = true;
			}
		}
		
		
		bool isDoomStarExplosionCached = false;
		
		List<LevelStarData> stars = levelData.GetStars(levelMode);
		
		if (stars != null)
		{
			foreach (LevelStarData starData in stars)
			{
				// The doom star explosion is cached once, however many doom stars there are.
				if (!isDoomStarExplosionCached && starData.type == StarType.Doom)
				{
					_assetManager.CacheGameObject("Doom Star Explosion");
					
					isDoomStarExplosionCached = true;
				}
			}
		}
		
		if (levelSettings.gameMode == GameMode.Boss)
		{
			LevelBossData bossData = levelData.boss;

			if (bossData.type == BossType.Iron)
			{
				_assetManager.CacheGameObject("Obstalce Electricity");
			}
			else if (bossData.type == BossType.Time)
			{
				_assetManager.CacheGameObject("Shape Regeneration Fx");
			}
		}
		
		// Clouds and the dragon breath wind are cached for cloud levels, iron bosses and levels
		// with fire obstacles. Because && binds tighter than ||, the boss-mode and iron-type test
		// form one term.
		if (levelSettings.cloudEnabled || levelSettings.gameMode == GameMode.Boss && levelData.boss.type == BossType.Iron || LevelData.HasFireObstacle(levelData))
		{
			_assetManager.CacheGameObject("Clouds");

			_assetManager.CacheGameObject("Dragon Breath Wind");
		}
		
		if (isBombCached)
		{
			_assetManager.CacheGameObject("Star Explosion");
		}
	}
	
	/// <summary>
	/// Picks the background. An event level set uses its asset bundle texture on a shared event
	/// prefab; otherwise the set's own prefab is loaded by name from Resources. The content is
	/// parented under a new Bg object that GameBackground pans and shakes.
	/// </summary>
	private void SetStage(LevelData levelData)
	{
		SetSettingsData setSettings = dataManager.GetSetSettings(levelData.setId);
		
		LevelSettings levelSettings = levelData.settings;
		
		GameObject bgContent = null;
		
		GameObject bgWrapper = null;
		
		// Only event level sets look for a bundle background. A missing texture falls through to
		// the set's normal background.
		if (_levelSetName != Level.mainLevelSetName)
		{
			SpecialEventData special = dataManager.GetSpecialEvent( _levelSetName);
			if (special != null && special.assetBundle != null)
			{
				bgWrapper = Resources.Load("Bg/Game_Bg_Event") as GameObject;
				
				
				Texture2D specialBG = special.assetBundle.LoadAsset("level_bg") as Texture2D;
				
				if (specialBG != null)
				{
					bgContent = Instantiate(bgWrapper);
					
					bgContent.GetComponent<MeshRenderer>().material.mainTexture = specialBG;
				}
			}
		}
		
		
		if (bgContent == null)
		{
			bgWrapper = Resources.Load("Bg/" + setSettings.backgroundName) as GameObject;
			
			if (bgWrapper != null)
			{
				bgContent = Instantiate(bgWrapper);
			}
		}
		
		if (bgWrapper == null || bgContent == null)
		{
			Debug.LogError("Bg not found! Filename: " + setSettings.backgroundName);
		}
		
		
		// The background and its content share the 3D layer with the shape.
		int bgLayer = LayerMask.NameToLayer(Config.layerName3D);
		
		GameObject bg = new GameObject("Bg");
		
		bg.layer = bgLayer;
		
		bgContent.name = "Content";
		bgContent.layer = bgLayer;
		
		Transform contentTr = bgContent.transform;

		contentTr.parent = bg.transform;
		contentTr.localPosition = Vector3.zero;
		
		_bg = bg.AddComponent<GameBackground>();
		// The background sits at z 0.5.
		_bg.Init(new Vector3(0, 0, 0.5f));
		
		
		// Ambiance particles are optional per set and are parented to the effects container.
		if (!string.IsNullOrEmpty(setSettings.ambianceParticleName))
		{
			GameObject ambiance = Resources.Load("Particles/" + setSettings.ambianceParticleName) as GameObject;
			
			if (!ambiance)
			{
				Debug.LogError("Ambiance particle not found!: Filename: " + setSettings.ambianceParticleName);
			}
			
			GameObject ambianceParticle = Instantiate(ambiance);
			
			ambianceParticle.transform.parent = fxContainer;
		}
		
		
		// Clouds appear only on cloud-enabled standard levels with no active tutorial.
		if (levelSettings.cloudEnabled && levelSettings.gameMode != GameMode.Boss && !_tutorialManager.hasActiveTutorial)
		{
			CreateCloudController();
		}
	}
	
	/// <summary>
	/// Builds the cloud manager under the controller container. If one already exists, this logs an
	/// error and then creates another.
	/// </summary>
	private void CreateCloudController()
	{
		if (cloudCtrl != null)
		{
			Debug.LogError("Already there is a Cloud Controller!");
		}
		
		GameObject go = new GameObject("Cloud Manager");
		go.transform.parent = controllerContainer;
		go.transform.position = Vector3.zero;

		cloudCtrl = go.AddComponent<CloudController>();
		cloudCtrl.Init(this, _boundaryShape);
	}
	
	
	/// <summary>
	/// Sends the level-start event by mode, sets status to Starting, plays music, and waits 0.5 s
	/// before the booster unlock check.
	/// </summary>
	private void StartGame()
	{
        if (this.levelMode==LevelMode.Normal)
        {
            Yodo1SDK.EventStartLevel("Panda_Level_"+this.level);
        }
        else
        {
            Yodo1SDK.EventStartLevel("Master_Level_"+this.level);
        }  
		_status = GameStatus.Starting;
		
		PlayGameMusic();
		
		StartCoroutine(StartGame(0.5f));
	}
	
	
	/// <summary>
	/// An unlocked booster is shown in a popup first. Its close callback is named by string, so
	/// StartGameWithUnlockBoosterCheck must keep its name.
	/// </summary>
	IEnumerator StartGame(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (newUnlockedBooster != BoosterType.None)
		{
			Popup popup = PopupManager.CreateBoosterUnlockPopup(newUnlockedBooster);
			popup.SetCloseCallBack(gameObject, "StartGameWithUnlockBoosterCheck");
			popup.Show(true, true);
		}
		else
		{
			StartGameWithPreboosterCheck();
		}
	}
	
	/// <summary>
	/// Adds the unlocked booster's button. If no tutorial is active and the booster's tutorial
	/// suits this level, that tutorial runs instead of starting play, and OnTutorialComplete later
	/// calls StartGameWithPreboosterCheck.
	/// </summary>
	void StartGameWithUnlockBoosterCheck()
	{
		string unlockTutorialName = null;
		
		if (newUnlockedBooster != BoosterType.None)
		{
			_gameBoard.AddBoosterButton(newUnlockedBooster, true);
			
			if (!_tutorialManager.hasActiveTutorial)
			{
				string tName = Tutorial.GetBoosterTutorialName(newUnlockedBooster);
				
				if (_tutorialManager.TutorialSuitableForThisLevel(tName, _levelSetName, _levelMode, _level))
				{
					unlockTutorialName = tName;
				}
			}
			
			newUnlockedBooster = BoosterType.None;
		}
		
		if (!string.IsNullOrEmpty(unlockTutorialName))
		{
			// Objects move during the booster tutorial, but touches stay off after the popup
			// closes.
			ChangeAllObjectsSpeedFactor(1, 1);
			
			_tutorialManager.SetTutorial(unlockTutorialName);
			
			_keepInteractionDisabledAfterPopupInvisible = true;
		}
		else
		{
			StartGameWithPreboosterCheck();
		}
	}
	
	/// <summary>
	/// Called when the button's unlock animation ends. The booster tutorial starts 0.5 s later, and
	/// only if one is set.
	/// </summary>
	void OnBoosterUnlockAnimDidFinish(BoosterButton button)
	{
		if (!string.IsNullOrEmpty(_tutorialManager.currentTutorialName) && Tutorial.IsBoosterTutorial(_tutorialManager.currentTutorialName))
		{
			StartCoroutine(StartBoosterTutorial(0.5f));
		}
	}
	
	IEnumerator StartBoosterTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		_tutorialManager.StartTutorial();
	}
	

	/// <summary>
	/// Applies bought pre-boosters, sets objects moving, then either waits for the extra bamboo or
	/// extra slash animations (ended by OnPowerUpShowEnd) or makes the game playable after 0.5 s.
	/// On retries isFirst is false, so the extra bamboo and extra slash pre-boosters are not added
	/// a second time.
	/// </summary>
	void StartGameWithPreboosterCheck(bool isFirst = true)
	{
		IEnumerable<PreBooster> preBoosters = dataManager.GetAllPreBoosters();
		
		foreach (PreBooster booster in preBoosters)
		{
			// Only pre-boosters with a positive amount are applied.
			if (booster.amount > 0)
			{
				switch (booster.type)
				{
				case PreBoosterType.Shield:
					_boosterCtrl.UseShieldPreBooster();
					break;
				case PreBoosterType.Bomb:
					powerUpContoller.UseBombPowerUp(false);
					break;
				case PreBoosterType.PowerSlash:
					// The power slash pre-booster lasts 5 seconds.
					powerUpContoller.UsePowerSlashPowerUp(5.0f);
					break;
				case PreBoosterType.Thunderbolt:
					powerUpContoller.UsePreThunderboltBooster();
					break;
				case PreBoosterType.ExtraBamboo:
					if (isFirst)
					{
						_boosterCtrl.UseExtraBambooPreBooster(bambooBar.ribbonPosition);
					}
					break;
				case PreBoosterType.ExtraSlash:
					if (isFirst)
					{
						_boosterCtrl.UseExtraSlashPreBooster(GetSlashCounterCenter());
					}
					break;
				}
			}
		}
		
		// Everything moves at full speed from here on.
		ChangeAllObjectsSpeedFactor(1, 1);
		
		int extraBambooCount = 0;
		
		int extraSlashCount = 0;
		
		// Extra bamboo items apply only in standard mode and extra slash items only with a slash
		// budget, since each needs its own HUD element.
		if (gameMode == GameMode.Standard)
		{
			extraBambooCount = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraBamboo)).count;
		}
		
		if (targetSlashCount > 0)
		{
			extraSlashCount = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash)).count;
		}
		
		if (extraBambooCount > 0 || extraSlashCount > 0)
		{
			if (extraBambooCount > 0)
			{
				_boosterCtrl.UseExtraBambooPreBooster(bambooBar.ribbonPosition);
			}
			
			if (extraSlashCount > 0)
			{
				_boosterCtrl.UseExtraSlashPreBooster(GetSlashCounterCenter());
			}
			
			// The game becomes playable from OnPowerUpShowEnd once these animations end.
			isGameWaitPreBoostersForStart = true;
		}
		else
		{
			StartCoroutine(SetGameAsPlayable(0.5f));
		}
	}
	
	/// <summary>
	/// Restarts after a refresh: status Starting, full speed with objects moving, playable after
	/// 0.5 s, retry level recorded, and music restarted.
	/// </summary>
	void ReStartGame()
	{
		_status = GameStatus.Starting;
		
		gameSpeed = 1;
		
		ChangeAllObjectsSpeedFactor(1, 1);
		
		StartCoroutine(SetGameAsPlayable(0.5f));

        DataManager.Instance.userRetryLevel = level;

		PlayGameMusic();
	}
	
	/// <summary>
	/// Ends the start sequence: status Playing, input on, the GameStart event, analytics start,
	/// then any active tutorial. The dragon breath booster tutorial waits for boss smoke instead,
	/// through handlers that later remove themselves.
	/// </summary>
	IEnumerator SetGameAsPlayable(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		_status = GameStatus.Playing;
		
		SetInteractionEnabled(true);
		
		EventManager.GameStart();
		
		//统计 Start:

		AnalyticsManager.StartLevel(_levelSetName, _levelMode, _level);

		//统计 End


		if (_tutorialManager.hasActiveTutorial)
		{
			if (_tutorialManager.currentTutorialName != Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER)
			{
				_tutorialManager.StartTutorial();
			}
			else
			{
				EventManager.OnBossSmokeStart += OnBossSmokeStart;
				
				EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
			}
		}
	}

	/// <summary>
	/// Counts every call, but only the first one pauses. Game tweens stop, input goes off, and the
	/// speed is saved and then dropped to 0.
	/// </summary>
	public void Pause()
	{
		_pauseRetainCount++;
		
		if (_isPaused)
		{
			return;
		}
		
		_isPaused = true;
		
		HOTween.Pause(Config.tweenIdGame);
		
		SetInteractionEnabled(false);
		
		oldGameSpeed = _gameSpeed;
		
		// Set through the property, so Time.timeScale becomes 0.
		gameSpeed = 0;
		
		EventManager.GamePaused();
	}
	
	/// <summary>
	/// Resume calls at a count of 0 are ignored. The game resumes only when the last pauser
	/// resumes, restoring the saved speed. Passing false keeps input off, which is used when a
	/// popup is followed by a tutorial.
	/// </summary>
	public void Resume(bool enableInteractions = true)
	{
		if (_pauseRetainCount == 0)
		{
			return;
		}
		
		_pauseRetainCount--;

		if (_pauseRetainCount > 0)
		{
			return;
		}
		
		_isPaused = false;
		
		HOTween.Play(Config.tweenIdGame);
		
		if (enableInteractions)
		{
			SetInteractionEnabled(true);
		}
		
		gameSpeed = oldGameSpeed;
		
		EventManager.GameResumed();
	}
	
	/// <summary>
	/// Returns the level to its start state for a retry. It kills game tweens, clears stroke,
	/// pause, counts and score, and rebuilds stars and hazards from level data at speed 0.
	/// GameReset fires before the rebuild and GameLateReset after it; OnGameLateReset then restarts
	/// the pre-booster check.
	/// </summary>
	public void Reset()
	{
		_status = GameStatus.Initializing;
		
		// Killing tagged tweens also stops any running SetGameSpeed tween before speed is set back
		// to 1.
		HOTween.Kill(Config.tweenIdGame);
		
		EventManager.GameReset();
		
		lastIntersection = IntersectionPoint.zero;
		
		lastShapeTouchPosition = Vector2.zero;
		
		shapeTouchPosition = Vector2.zero;
		
		_shapePercent = 1;
		
		_isPaused = false;
		
		_isLevelHasPlayed = false;
		
		_isTutorialEnabled = false;
		
		isTouchInsideShape = false;
		
		_pauseRetainCount = 0;
		
		ClearCurrentSliceVariables();
		
		
		_explodableStarCount = 0;
		
		_ironObjectCount = 0;
		
		
		gameSpeed = 1;
		
		
		if (targetSlashCount > 0)
		{
			SetRemainingSlashCount(targetSlashCount, false);
		}
		
		
		willUpdateStarCount = false;
		
		willUpdateIronEdgeCount = false;
		
		willUpdateObstacleCount = false;
		
		
		_scoreKeeper.Reset();
		
		
		// Each Set method removes the old objects first. A null list in the level data leaves the
		// old objects in place.
		SetStars(_levelData.GetStars(_levelMode));
		
		SetIronEdges(_levelData.shape);

		SetObstacles(_levelData.obstacles);
		
		SetElectricPod(_levelData.electricPods);
		
		SetFlamethrowers(_levelData.flamethrowers);

		SetWindBlades(_levelData.windBlades);

		ChangeAllObjectsSpeedFactor(0, 0);
		
		EventManager.GameLateReset();
	}
	
	/// <summary>
	/// Also restarts the clouds and clears power-ups before the normal reset.
	/// </summary>
	public void HardReset()
	{
		if (cloudCtrl != null)
		{
			cloudCtrl.Restart();
		}
		
		_powerUpCtrl.Clear();
		
		Reset();
	}
	
	/// <summary>
	/// Eases all objects to speed 0 over slowDownTime and turns input off. Game time itself keeps
	/// running.
	/// </summary>
	private void Stop(float slowDownTime = 1.5f)
	{
		
		ChangeAllObjectsSpeedFactor(0, slowDownTime);
		
		SetInteractionEnabled(false);
		
	}
	
	private void ResumeStoppedGame(float speedUpTime = 0.5f)
	{
		StartCoroutine(_ResumeStoppedGame(speedUpTime));
	}
	
	/// <summary>
	/// Objects speed up over speedUpTime. Input returns after that time, counted in real time so a
	/// slowed time scale does not lengthen the wait.
	/// </summary>
	IEnumerator _ResumeStoppedGame(float speedUpTime)
	{
		ChangeAllObjectsSpeedFactor(1, speedUpTime);
		
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(speedUpTime));
		
		SetInteractionEnabled(true);
	}
	
	
	/// <summary>
	/// Finishes the level: slows time to 0.3 over 0.1 s, plays the complete animation, adds ninja
	/// extra-move score, works out coin rewards from new stars, records stats and grants energy by
	/// star count.
	/// </summary>
	private void LevelCompleted()
	{
        OnEvent_LevelComplete();

        dataManager.userData.continuousDieTimes = 0;
        Dictionary<string,string> eventData = new  Dictionary<string, string> ();
        eventData.Add("level","L_"+level+"_S_"+totalStars);
        if (this.levelMode==LevelMode.Normal)
        {
            Yodo1SDK.EventFinishLevel("Panda_Level_"+this.level);
            Yodo1SDK.CustomEvent("Panda_Level_Completed",eventData);
		}
		else
		{
			Yodo1SDK.EventFinishLevel("Master_Level_"+this.level);
			Yodo1SDK.CustomEvent("Master_Level_Completed",eventData);
		}  
		dataManager.userData.continuousDieTimes = 0;
		Debug.Log (">>>>>>>>>>>>>>LevelCompleted ");
		// Stops a second completion from replaying the animation and rewards.
		if (_status == GameStatus.LevelCompleted)
		{
			return;
		}

		_status = GameStatus.LevelCompleted;
		
		Stop(1.5f);
		
		// Tweened slow motion. OnLevelCompleteAnimationDidFinish tweens the speed back to 1.
		SetGameSpeed(0.3f, 0.1f);
		
		GameObject anim = Instantiate(_assetManager.GetGameObject("Level Complete Anim"), Vector3.zero, Quaternion.identity);
		
		anim.GetComponent<LevelCompleteAnimation>().Play(1, this);
		
		
		_musicManager.Stop(1);
		
		if (_levelMode == LevelMode.Ninja)
		{
			_scoreKeeper.AddNinjaScoreFromExtraMoves(targetSlashCount, _remainingSlashCount);
		}
		
		NewScoreKeeper.NewScore ss = _scoreKeeper.score;
		int	levelScore = ss.totalScore;
		int levelStars = _scoreKeeper.numStars;
		
		oldLevelStatus = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);
		// Coins are paid only for stars above the best saved result. Earning 3 stars after a saved
		// 1 gives 2 × levelCompleteReward; a replay at or below the saved stars gives 0.
		int additionalStars = levelStars - oldLevelStatus.stars;
		
		int levelCoinRewards = additionalStars > 0 ? dataManager.basicSettings.levelCompleteReward * additionalStars : 0;
		
		
		_levelStats.remaingSlashCount = _remainingSlashCount;

		_levelStats.activeBonusWhenLevelComplete = _powerUpCtrl.activeBonus;

		_levelStats.activeBoosterWhenLevelComplete = _powerUpCtrl.activeBooster;
		
		_levelStats.totalLevelCoinRewards = levelCoinRewards;
		
		
		AnalyticsManager.LogEvent("Gameplay:LevelCompleted:" + level, _levelStats.levelCompleteTime);
		
		
		dataManager.SetStatisticsData(false);
		
		
		EventManager.LevelComplete();

		// The energy reward from totalStars, through energyRewards, is added to the current count.
		dataManager.ChangeInGameItemCount(energyItem, energyItem.count+ energyRewards, true);
	}
	
	
	/// <summary>
	/// Ends the attempt through GameOver, then chooses what follows. That is the boss booster
	/// helper popup, a level refresh while retries remain, the mission-failed popup once they run
	/// out, or the energy purchase popup.
	/// </summary>
	private void LevelFailed(bool changeEnergy, float actionDelay = 1.5f)
	{
		bool hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;
		
		GameOver(changeEnergy && !hasInfiniteEnergy);
		
		AchievementManager.LevelFailed(level, this);
		
		int energy = energyItem.count;
		
        if (energy >= 0 || dataManager.collectedEnergyCount > 0)
        {
            if (energy == 0)
            {
                UseCollectedEnergy();
            }
			
			
            BossBoosterSettings bbSettings = dataManager.bossBoosterSettings;
			
            // The helper popup shows only in boss fights without a booster, while prompts stay
            // within maxPromptCount (0 means no limit). The fail counter is incremented only when
            // the earlier terms hold, so with bossFightFailCountToShow 2 every second such failure
            // shows it.
            if (gameMode == GameMode.Boss && _bossBoosterLevel == 0 && (bbSettings.maxPromptCount == 0 || bossBoosterHelperPromptCount <= bbSettings.maxPromptCount) && ++bossFightFailCountForHelper >= bbSettings.bossFightFailCountToShow)
            {
                bossFightFailCountForHelper = 0;
				
                ++bossBoosterHelperPromptCount;
				
                StartCoroutine(ShowBossBoosterHelperPopup(actionDelay));
            }
            else
            {
                // Each failure uses one retry and updates the life bar. With 3 retries, the first
                // and second failures refresh the level and the third opens the mission-failed
                // popup.
                retryTime++;

                if (lifeBar != null)
                {
                    lifeBar.Point = retryTimeMax - retryTime;
                }
                if (retryTime < retryTimeMax)
                {
                    RefreshLevel(actionDelay);
                }
                else
                {
                    DelayShowMissionFail(actionDelay);
                }
            }
        }
        else
        {
            StartCoroutine(ShowExtraEnergyBuyPopup(actionDelay));
        }
		
        DPlusEventManager.Instance.DPEventSliceSettingClear();
	}
	
	/// <summary>
	/// Does its main work once per attempt. It sets status GameOver, slows objects over 1.5 s,
	/// stops timed power-ups, then counts and reports the failure.
	/// </summary>
	private void GameOver(bool dropEnergy)
	{
        dropEnergy = false;
		if (_status == GameStatus.GameOver)
		{
			return;
		}
		
		
		_status = GameStatus.GameOver;
		
		
		Stop(1.5f);


		if (dropEnergy)
		{
			dataManager.ChangeInGameItemCount(energyItem, energyItem.count - 1, true);
		}
		
		_powerUpCtrl.StopImpermanentTimers();
		
		_levelStats.gameOverCount++;
		
        dataManager.LevelFail(_levelSetName, _levelMode, _level);
		
		EventManager.GameOver();
		
		//统计 Start:
		
		AnalyticsManager.LevelFailed(_levelSetName, _levelMode, _level);	
		
		//统计 End
	}
	
	/// <summary>
	/// Clears the one-failure guard for the next attempt. A fail interstitial is shown when the ad
	/// manager allows it, after an earlier impression or enough failures this session. The refresh
	/// animation plays after the ad closes, or right away.
	/// </summary>
	private void RefreshLevel()
	{
		hasFailuredCollided = false;
		
		AdManager adManager = AdManager.Instance;
		
		if ((adManager.interstitialImpressions > 0 || dataManager.levelFailCountInThisSession >= dataManager.basicSettings.minLevelFailCountBeforeShowInterstitialAd) && adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelFail))
		{
			isAdOpen = true;
			adManager.ShowAdInLocation(AdManager.AdLocation.LevelFail, OnFailAdClosed);
		}
		else
		{
			PlayRefreshLevelAnimation();
		}
	}
	
	private void RefreshLevel(float delay)
	{
        StartCoroutine(_RefreshLevel(delay));
	}
	
	/// <summary>
	/// Waits in unscaled time, so the delay holds whatever the time scale is.
	/// </summary>
	IEnumerator _RefreshLevel(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		RefreshLevel();
	}
	
	private void OnFailAdClosed()
	{
		isAdOpen = false;
		
		PlayRefreshLevelAnimation();
	}
	
	/// <summary>
	/// Starts a stroke. Both screen points and both shape points are set to the touch start, so the
	/// first move forms a segment from here. The trail begins at the shape's camera distance.
	/// </summary>
	private void OnTouchStart(Gesture gesture)
	{
		if (!_touchesEnabled)
		{
			return;
		}
		
		
		touchPosition = lastTouchPosition = gesture.startPosition;
		
		shapeTouchPosition = lastShapeTouchPosition = GetShapeTouchPosition(lastTouchPosition);
		
		
		Vector3 v = cameraPerspective.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, slashFxDistanceFromCamera));
		
		slashTrail.Draw(v);
		
		
		slashSoundHelper.OnTouchStart(touchPosition);
	}
	
	private void OnTouchDown(Gesture gesture)
	{
		if (!_touchesEnabled)
		{
			return;
		}
		
		HandleTouch(gesture.position);
	}
	
	/// <summary>
	/// Handles the final point first, then clears all stroke state and stops the trail and sound,
	/// so the next touch starts fresh.
	/// </summary>
	private void OnTouchUp(Gesture gesture)
	{
		if (!_touchesEnabled)
		{
			return;
		}
		
		HandleTouch(gesture.position);
		
		lastIntersection = IntersectionPoint.zero;
		
		shapeTouchPosition = Vector2.zero;
		
		lastShapeTouchPosition = Vector2.zero;
		
		ClearCurrentSliceVariables();
		
		slashTrail.Stop();
		
		slashSoundHelper.OnTouchEnd(touchPosition);
	}
	
	/// <summary>
	/// Advances the stroke by one segment. It shifts the current points to last, projects the new
	/// point into shape space, and tests slices if the point moved. The trail is extended once the
	/// stroke has crossed the outline or is outside the shape.
	/// </summary>
	void HandleTouch(Vector3 position)
	{
		// No stroke has started, so there is nothing to join this point to.
		if (lastTouchPosition == Vector2.zero)
		{
			return;
		}
		
		lastTouchPosition = touchPosition;
		
		touchPosition = position;
		
		
		lastShapeTouchPosition = shapeTouchPosition;
		
		shapeTouchPosition = GetShapeTouchPosition(touchPosition);
		
		isTouchInsideShape = _boundaryShape.PointIsInside(shapeTouchPosition);
		
		
		// A zero last shape point would form a segment from the origin, so the move is dropped
		// after logging.
		if (lastShapeTouchPosition == Vector2.zero)
		{
			Debug.LogError("lastShapeTouchPosition,会引发错误的滑动判定");
			return;
		}
		
		// An unmoved point cannot cross the outline, so slicing is skipped.
		if ((shapeTouchPosition.x - lastShapeTouchPosition.x) != 0 || (shapeTouchPosition.y - lastShapeTouchPosition.y) != 0)
		{
			CheckSlices(lastShapeTouchPosition, shapeTouchPosition);
		}
		
		
		// The trail is drawn only after a crossing or outside the shape, so it does not follow the
		// finger over the shape's inside before a cut begins.
		if (lastIntersection.x != 0 || lastIntersection.y != 0 || !_boundaryShape.PointIsInside(shapeTouchPosition))
		{
			Vector3 v = cameraPerspective.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, slashFxDistanceFromCamera));
			
			slashTrail.Draw(v);
		}

		slashSoundHelper.OnTouchMove(touchPosition);
	}
	
	/// <summary>
	/// Converts a screen point to world space at the shape's camera distance. Callers keep only x
	/// and y.
	/// </summary>
	private Vector3 GetShapeTouchPosition(Vector2 touchPosition)
	{
		return cameraPerspective.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, _boundaryShape.distanceFromCamera));
	}
	
	/// <summary>
	/// Touch input follows enabled, except during a tutorial whose current action is missing or is
	/// a Bonus action, which manages touches itself. Bonuses and the board always follow, and
	/// disabling also stops the trail.
	/// </summary>
	private void SetInteractionEnabled(bool enabled)
	{
		if (!_isTutorialEnabled || (_isTutorialEnabled && _tutorialManager.currentAction != null && _tutorialManager.currentAction.type != TutorialAction.TutorialActionType.Bonus))
		{
			SetTouchesEnabled(enabled);
		}
		
		bonusCtrl.SetInteractionEnabled(enabled);

		_gameBoard.SetInteractionEnabled(enabled);
		
		
		if (!enabled)
		{
			slashTrail.Stop();
		}
	}

	/// <summary>
	/// Enabling clears the crossing state, so a stroke begun while disabled cannot produce a cut.
	/// </summary>
	private void SetTouchesEnabled(bool enabled)
	{
		_touchesEnabled = enabled;
		
		if (enabled)
		{
			lastIntersection = IntersectionPoint.zero;
			
			lastShapeTouchPosition = Vector2.zero;
			
			shapeTouchPosition = Vector2.zero;
			
			isTouchInsideShape = false;
			
			
			ClearCurrentSliceVariables();
		}
	}
	
	
	/// <summary>
	/// Replaces all stars with the level's list. Null data leaves the current stars as they are.
	/// </summary>
	private void SetStars(List<LevelStarData> data)
	{
		// this pieze of code sets stars
		if (data == null)
		{
			return;
		}
		
		if (_stars.Count > 0)
		{
			RemoveAllStars();
		}
		
		foreach (LevelStarData star in data)
		{
			AddStar(star);
		}
	}
	
	/// <summary>
	/// Chooses the angle. Random picks 0–360; Range picks from angleStart to angleStart + angle, so
	/// 30 and 60 give 30–90; any other type uses angle as it is.
	/// </summary>
	public Star AddStar(LevelStarData data)
	{
		
		float angle = 0;
		
		if (data.angleType == StarAngleType.Random)
		{
			angle = UnityEngine.Random.Range(0f, 360f);
		}
		else if (data.angleType == StarAngleType.Range)
		{
			angle = UnityEngine.Random.Range(data.angleStart, data.angleStart + data.angle);
		}
		else
		{
			angle = data.angle;
		}
		
		return AddStar(data.type, data.position, angle, data.pathData);
	}
	
	public Star AddStar(StarType type, Vector2 position)
	{
		return AddStar(type, position, UnityEngine.Random.Range(0f, 360f));
	}
	
	/// <summary>
	/// Returns null when the type has no prefab. Stars are named by list count and type, and the
	/// explodable count is refreshed in LateUpdate.
	/// </summary>
	public Star AddStar(StarType type, Vector2 position, float angle, PathData pathData = null, bool changing = false, float scale = 1f)
	{
		GameObject prefab = assetManager.GetStarPrefab(type);
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = Instantiate(prefab);
		
		Star star = go.GetComponent<Star>();
		
		star.Init(this, _boundaryShape, _boundaryShape.starContainer, position, angle, pathData, changing, scale);
		
		if (isDebugMode)
		{
			star.isDebugMode = true;
		}
		
		_stars.Add(star);
		
		go.name = "Star " + _stars.Count + " - " + type.ToString();

		willUpdateStarCount = true;
		
		return star;
	}
	
	/// <summary>
	/// Destroys the star's object if it still exists and drops the star from the list.
	/// </summary>
	public void RemoveStar(Star star)
	{
		if (star.gameObject)
		{
			Destroy(star.gameObject);
		}
		
		_stars.Remove(star);
		
		willUpdateStarCount = true;
	}
	
	private void RemoveAllStars()
	{
		if (_stars.Count == 0)
		{
			return;
		}
		
		foreach (Star star in _stars)
		{
			Destroy(star.gameObject);
		}
		
		_stars.Clear();
	}
	
	/// <summary>
	/// Stops tracking the star without destroying its object.
	/// </summary>
	public void DetachObject(Star star)
	{
		_stars.Remove(star);
		
		willUpdateStarCount = true;
	}
	
	/// <summary>
	/// Finds the first non-sliceable star whose circle the segment touches, converting the hit
	/// point through the star to world space. Sliceable stars are skipped because cuts slice them
	/// instead.
	/// </summary>
	private bool CheckStarsCollidesSegment(Vector2 point1, Vector2 point2, out Star collidedStar, out Vector3 collidePoint)
	{
		Vector2 localCollidePoint;
		
		foreach (Star star in _stars)
		{
			if (star.sliceable)
			{
				continue;
			}
			
			if (Math.CircleCollidesSegment(star.position, star.radius, point1, point2, out localCollidePoint))
			{
				collidedStar = star;
				
				collidePoint = star.ConvertLocalPointToWorldPoint(localCollidePoint);
				
				return true;
			}
		}
		
		collidedStar = null;
		
		collidePoint = Vector3.zero;
		
		return false;
	}
	
	
	private void SetObstacles(List<LevelObstacleData> data)
	{
		if (data == null)
		{
			return;
		}
		
		if (_obstacles.Count > 0)
		{
			RemoveAllObstacles();
		}
		
		foreach (LevelObstacleData obstacle in data)
		{
			AddObstacle(obstacle);
		}
	}
	
	/// <summary>
	/// Speed and rotation speed come from level settings for iron, flat iron and wood obstacles. A
	/// value of -1 means unset, and any negative value falls back to the basic-settings default for
	/// the type. Fire mode is applied after creation.
	/// </summary>
	public Obstacle AddObstacle(LevelObstacleData data)
	{
		LevelSettings settings = _levelData.settings;
		
		float speed = -1;
		
		float rs = -1;
		
		
		ObstacleType type = data.type;
		
		
		if (type == ObstacleType.Iron)
		{
			speed = settings.ironObstacleSpeed;
			rs = settings.ironObstacleRotationSpeed;
		}
		else if (type == ObstacleType.FlatIron)
		{
			speed = settings.flatIronObstacleSpeed;
			rs = settings.flatIronObstacleRotationSpeed;
		}

		if (type == ObstacleType.Wood)
		{
			speed = settings.woodObstacleSpeed;
			rs = settings.woodObstacleRotationSpeed;
		}
		
		// A level setting below 0 is treated as unset as well.
		if (speed < 0)
		{
			speed = dataManager.basicSettings.DefaultObstacleSpeed(type);
		}
		if (rs < 0)
		{
			rs = dataManager.basicSettings.DefaultObstacleRotationSpeed(type);
		}
		
		Obstacle obstacle = AddObstacle(type, data.position, data.points.ToArray(), data.angle, data.rotateType, data.pathData, speed, rs);
		if (obstacle == null)
		{
			return null;
		}

		LevelObstacleSettings obstacleSettings = data.settings;
		
		if (obstacleSettings.fireModeEnabled)
		{
			obstacle.SetFireModeEnabled(obstacleSettings.fireModeInterval, obstacleSettings.fireModeDelay, obstacleSettings.fireModeOn);
		}
		
		return obstacle;
	}

	public Obstacle AddObstacle(ObstacleType type, Vector2 position, Vector3[] points, float angle, MoveableRotateType rotateType, PathData pathData = null, float speed = -1, float rotationSpeed = -1)
	{
		GameObject prefab = _assetManager.GetObstaclePrefab(type);
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = Instantiate(prefab);
		Obstacle obstacle = go.GetComponent<Obstacle>();
		obstacle.Init(this, _boundaryShape, _boundaryShape.obstacleContainer, points, position, angle, rotateType, pathData, speed, rotationSpeed);
		
		_obstacles.Add(obstacle);
		
		go.name = "Obstacle " + _obstacles.Count + " - " + type.ToString();
		
		willUpdateObstacleCount = true;
		
		return obstacle;
	}
	
	public void RemoveObstacle(Obstacle obstacle)
	{
		if (obstacle.gameObject)
		{
			Destroy(obstacle.gameObject);
		}
		
		_obstacles.Remove(obstacle);
		
		willUpdateObstacleCount = true;
	}
	
	private void RemoveAllObstacles()
	{
		if (_obstacles.Count == 0)
		{
			return;
		}
		
		foreach (Obstacle obstacle in _obstacles)
		{
			Destroy(obstacle.gameObject);
		}
		
		_obstacles.Clear();
	}
	
	/// <summary>
	/// Tests one segment against blade obstacles first, and against electric pods, flamethrower
	/// bodies and wind blade pods only if no obstacle is hit. A burning obstacle counts as a player
	/// hit. A cold one gives an iron clank unless the slash is a power slash, which passes through;
	/// the pod checks have no such exception. Returns true when something stopped the cut.
	/// </summary>
	private bool CheckObstacleCollide(Vector2 point1, Vector2 point2)
	{
		Obstacle obstacle;
		
		IntersectionPoint intersection;
		
		bool collidedWithAnObject = false;
		
		if (CheckObstaclesCollidesSegment(point1, point2, out obstacle, out intersection))
		{
			if (obstacle.isBurning)
			{
				PlayerCollided(new Vector3(intersection.x, intersection.y, obstacle.transform.localPosition.z - obstacle.size.z));
				
				_levelStats.CollidedWithObject("FireObstacle");
				
				collidedWithAnObject = true;
			}
			else if (_slashType != SlashType.PowerSlash)
			{
				// Repeated hits on the same object raise the repeat counter passed to
				// GetSameIronCollect. A different object resets it to 0.
				if (oldObtacle == obstacle)
				{
					EventManager.GetSameIronCollect (sameCollideTimes);
					sameCollideTimes++;
				}
				else
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				if( oldObtacle == null)
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				// Clank angle: the direction from the segment start to the hit point in degrees,
				// minus 90.
				SliceCollidedWithIron(new Vector2(intersection.x, intersection.y), Mathf.Atan2(intersection.y - point1.y, intersection.x - point1.x) * 180f / Mathf.PI - 90);
				
				_levelStats.CollidedWithObject("IronObstacle");				
				
				collidedWithAnObject = true;
			}
		}
		else
		{
			
			Vector2 collidePoint;
			
			if (_electricPods != null && CheckElectricPodCollidesSegment(point1, point2, out collidePoint))
			{
				if (oldObtacle == obstacle)
				{
					EventManager.GetSameIronCollect (sameCollideTimes);
					sameCollideTimes++;
				}
				else
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				if(oldObtacle == null)
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				SliceCollidedWithIron(collidePoint, Mathf.Atan2(collidePoint.y - point1.y, collidePoint.x - point1.x) * 180f / Mathf.PI - 90);
				
				_levelStats.CollidedWithObject("ElectricPod");				
				
				collidedWithAnObject = true;
			}
			else if (_flamethrowers != null && CheckFlamethrowerCollidesSegment(point1, point2, out collidePoint))
			{
				if (oldObtacle == obstacle)
				{
					EventManager.GetSameIronCollect (sameCollideTimes);
					sameCollideTimes++;
				}
				else
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				if(oldObtacle == null)
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				SliceCollidedWithIron(collidePoint, Mathf.Atan2(collidePoint.y - point1.y, collidePoint.x - point1.x) * 180f / Mathf.PI - 90);
				
				_levelStats.CollidedWithObject("Flamethrower");				
				
				collidedWithAnObject = true;
			}
			else if (_windBlades != null && CheckWindBladePodCollidesSegment(point1, point2, out collidePoint))
			{
				if (oldObtacle == obstacle)
				{
					EventManager.GetSameIronCollect (sameCollideTimes);
					sameCollideTimes++;
				}
				else
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}
				
				if(oldObtacle == null)
				{
					oldObtacle = obstacle;
					sameCollideTimes = 0;
				}				
				
				SliceCollidedWithIron(collidePoint, Mathf.Atan2(collidePoint.y - point1.y, collidePoint.x - point1.x) * 180f / Mathf.PI - 90);
				
				_levelStats.CollidedWithObject("WindBlade_Pod");
				
				collidedWithAnObject = true;
			}
		}
		
		return collidedWithAnObject;
	}
	
	
	/// <summary>
	/// Returns the first obstacle flagged as blocking the blade whose shape the segment crosses,
	/// together with the crossing point.
	/// </summary>
	private bool CheckObstaclesCollidesSegment(Vector2 point1, Vector2 point2, out Obstacle obstacle, out IntersectionPoint intersection)
	{
		foreach (Obstacle o in _obstacles)
		{
			if (o.obstacleForBlade)
			{
				if (o.shape.GetSegmentIntersectionPoint(point1, point2, out intersection))
				{
					obstacle = o;					
					
					return true;
				}
			}
		}
		
		obstacle = null;
		intersection = IntersectionPoint.zero;
		
		return false;
	}
	
	public void DetachObject(Obstacle obstacle)
	{
		_obstacles.Remove(obstacle);
		
		willUpdateObstacleCount = true;
	}
	
	
	private void SetElectricPod(List<LevelElectricPodData> data)
	{
		if (data == null)
		{
			return;
		}
		
		
		if (_electricPods.Count > 0)
		{
			RemoveAllElectricPods();
		}
		
		foreach (LevelElectricPodData ePod in data)
		{
			AddElectricPod(ePod);
		}
	}
	
	/// <summary>
	/// A connectId above -1 links this pod's electricity to another pod, using the given on/off
	/// timing.
	/// </summary>
	public ElectricPod AddElectricPod(LevelElectricPodData data)
	{
		ElectricPod electricPod = AddElectricPod(data.id, data.color, data.position, data.pathData, data.unbinded);
		
		if (data.connectId > -1)
		{
			electricPod.SetElectricity(data.connectId, data.electricityOn, data.electricityDelay, data.electricityDurationOn, data.electricityDurationOff);
		}
		
		return electricPod;
	}
	
	/// <summary>
	/// Pods are named by count and parented to the shape's others container. Unbound pods are
	/// skipped by the pod-body test and by the cut's object pass.
	/// </summary>
	public ElectricPod AddElectricPod(int id, int color, Vector2 position, PathData pathData = null, bool unbinded = false)
	{
		GameObject prefab = _assetManager.GetGameObject("Electric Pod");
		
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = Instantiate(prefab);
		ElectricPod electricPod = go.GetComponent<ElectricPod>();
		electricPod.Init(id, color, this, _boundaryShape, _boundaryShape.othersContainer, position, pathData, unbinded);
		
		_electricPods.Add(electricPod);
		
		go.name = "Pod " + _electricPods.Count;
		
		return electricPod;
	}
	
	public void RemoveElectricPod(ElectricPod pod)
	{
		if (pod.gameObject)
		{
			Destroy(pod.gameObject);
		}
		
		_electricPods.Remove(pod);
	}
	
	private void RemoveAllElectricPods()
	{
		if (_electricPods.Count == 0)
		{
			return;
		}
		
		foreach (ElectricPod ePod in _electricPods)
		{
			Destroy(ePod.gameObject);
		}
		
		_electricPods.Clear();
	}
	
	/// <summary>
	/// Circle test against each bound pod body, using the shared pod radius.
	/// </summary>
	private bool CheckElectricPodCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint)
	{
		foreach (ElectricPod ePod in _electricPods)
		{
			if (ePod.unbinded)
			{
				continue;
			}
			
			if (Math.CircleCollidesSegment(ePod.position, ElectricPod.radius, point1, point2, out intersectionPoint))
			{
				return true;
			}
		}
		
		intersectionPoint = Vector2.zero;
		
		return false;
	}
	
	/// <summary>
	/// Tests the segment against each active electric line between its two end points, skipping
	/// pods without points. With onlyUnbinded set, only unbound pods count;
	/// CheckCollideWithOutOfTheShape uses this for hazards away from the shape.
	/// </summary>
	private bool CheckElectricityCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint, bool onlyUnbinded = false)
	{
		foreach (ElectricPod ePod in _electricPods)
		{
			if (onlyUnbinded && !ePod.unbinded)
			{
				continue;
			}
			
			if (!ePod.isElectricityOn)
			{
				continue;
			}
			
			Vector3[] points = ePod.electriciyPoints;
			
			if (points == null)
			{
				continue;
			}
			
			Vector2 localCollidePoint;
			
			if (Math.SegmentsIntersection(point1, point2, points[0], points[1], out localCollidePoint))
			{
				collidePoint = ePod.electricity.ConvertLocalPointToWorldPoint(localCollidePoint);
				
				return true;
			}
		}
		
		collidePoint = Vector2.zero;
		
		return false;
	}
	
	private void PlayerCollidedWithElectricity(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		
		_levelStats.CollidedWithObject("Electricity");
	}
	
	public void DetachObject(ElectricPod pod)
	{
		_electricPods.Remove(pod);
	}
	
	
	private void SetFlamethrowers(List<LevelFlamethrowerData> data)
	{
		if (data == null)
		{
			return;
		}
		
		
		if (_flamethrowers.Count > 0)
		{
			RemoveAllFlamethrowers();
		}
		
		foreach (LevelFlamethrowerData fThrower in data)
		{
			AddFlamethrower(fThrower);
		}
	}
	
	/// <summary>
	/// Flame on/off timing is set after creation.
	/// </summary>
	public Flamethrower AddFlamethrower(LevelFlamethrowerData data)
	{
		Flamethrower flamethrower = AddFlamethrower(data.position, data.size, data.angle, data.rotateType, data.pathData, data.unbinded);
		
		flamethrower.SetFlame(data.flameOn, data.flameDelay, data.flameDurationOn, data.flameDurationOff);
		
		return flamethrower;
	}
	
	public Flamethrower AddFlamethrower(Vector2 position, float flameSize, float flameAngle, MoveableRotateType rotateType, PathData pathData = null, bool unbinded = false)
	{
		GameObject prefab = _assetManager.GetGameObject("Flamethrower");
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = Instantiate(prefab);
		Flamethrower flamethrower = go.GetComponent<Flamethrower>();
		flamethrower.Init(this, _boundaryShape, _boundaryShape.othersContainer, position, flameSize, flameAngle, rotateType, pathData, unbinded);
		
		if (isDebugMode)
		{
			flamethrower.isDebugMode = true;
		}
		
		_flamethrowers.Add(flamethrower);
		
		go.name = "Flamethrower " + _flamethrowers.Count;
		
		return flamethrower;
	}
	
	public void RemoveFlamethrower(Flamethrower flamethrower)
	{
		if (flamethrower.gameObject)
		{
			Destroy(flamethrower.gameObject);	
		}
		
		_flamethrowers.Remove(flamethrower);
	}
	
	private void RemoveAllFlamethrowers()
	{
		if (_flamethrowers.Count == 0)
		{
			return;
		}
		
		foreach (Flamethrower fThrower in _flamethrowers)
		{
			Destroy(fThrower.gameObject);	
		}
		
		_flamethrowers.Clear();
	}
	
	/// <summary>
	/// Body test for bound flamethrowers only.
	/// </summary>
	private bool CheckFlamethrowerCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint)
	{
		foreach (Flamethrower flamethrower in _flamethrowers)
		{
			if (flamethrower.unbinded)
			{
				continue;
			}
			
			if (Math.CircleCollidesSegment(flamethrower.position, Flamethrower.radius, point1, point2, out intersectionPoint))
			{
				return true;
			}
		}
		
		intersectionPoint = Vector2.zero;
		
		return false;
	}
	
	/// <summary>
	/// Flame test, optionally limited to unbound flamethrowers.
	/// </summary>
	private bool CheckFlamethrowerFlameCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint, bool onlyUnbinded = false)
	{
		foreach (Flamethrower flamethrower in _flamethrowers)
		{
			if (onlyUnbinded && !flamethrower.unbinded)
			{
				continue;
			}
			
			if (flamethrower.FlameCollideWithSegment(point1, point2, out collidePoint))
			{
				return true;
			}
		}
		
		collidePoint = Vector2.zero;
		
		return false;
	}
	
	private void PlayerCollidedWithFlamethrowerFlame(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		
		_levelStats.CollidedWithObject("FlamehrowersFlame");
	}
	
	public void DetachObject(Flamethrower flamethrower)
	{
		_flamethrowers.Remove(flamethrower);
	}
	
	
	private void SetWindBlades(List<LevelWindBladeData> data)
	{
		if (data == null)
		{
			return;
		}
		
		if (_windBlades.Count > 0)
		{
			RemoveAllWindBlades();
		}
		
		foreach (LevelWindBladeData wData in data)
		{
			AddWindBlade(wData);
		}
	}
	
	public WindBlade AddWindBlade(LevelWindBladeData data)
	{
		return AddWindBlade(data.position, data.size, data.angle, data.bladeCount, data.rotateType, data.pathData);
	}
	
	public WindBlade AddWindBlade(Vector2 position, float size, float angle, int bladeCount, MoveableRotateType rotateType, PathData pathData = null)
	{
		GameObject prefab = _assetManager.GetGameObject("Wind Blade");
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = Instantiate(prefab);
		WindBlade windBlade = go.GetComponent<WindBlade>();
		windBlade.Init(this, _boundaryShape, _boundaryShape.othersContainer, position, size, angle, bladeCount, rotateType, pathData);
		
		if (isDebugMode)
		{
			windBlade.isDebugMode = true;
		}
		
		_windBlades.Add(windBlade);
		
		go.name = "WindBlade " + _windBlades.Count;
		
		return windBlade;
	}
	
	public void RemoveWindBlade(WindBlade windBlade)
	{
		if (windBlade.gameObject)
		{
			Destroy(windBlade.gameObject);
		}
		
		_windBlades.Remove(windBlade);
	}
	
	private void RemoveAllWindBlades()
	{
		if (_windBlades.Count == 0)
		{
			return;
		}
		
		foreach (WindBlade wBlade in _windBlades)
		{
			Destroy(wBlade.gameObject);
		}
		
		_windBlades.Clear();
	}
	
	/// <summary>
	/// Pod test for every wind blade; wind blades have no unbound flag here.
	/// </summary>
	private bool CheckWindBladePodCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint)
	{
		foreach (WindBlade wBlade in _windBlades)
		{
			if (Math.CircleCollidesSegment(wBlade.position, WindBlade.podRadius, point1, point2, out intersectionPoint))
			{
				return true;
			}
		}
		
		intersectionPoint = Vector2.zero;
		
		return false;
	}
	
	/// <summary>
	/// Blade test against each wind blade; the first hit wins.
	/// </summary>
	private bool CheckWindBladeCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		foreach (WindBlade wBlade in _windBlades)
		{
			if (wBlade.BladeCollideWithSegment(point1, point2, out collidePoint))
			{
				return true;
			}
		}
		
		collidePoint = Vector2.zero;
		
		return false;
	}
	
	private void PlayerCollidedWithWindBlade(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		
		_levelStats.CollidedWithObject("WindBlade");
	}
	
	public void DetachObject(WindBlade windBlade)
	{
		_windBlades.Remove(windBlade);
	}
	
	
	/// <summary>
	/// Creates one iron edge per iron shape point. Settings are matched by order among iron points,
	/// so ironEdgeSettings needs one entry per iron point, with the third iron point taking the
	/// third entry.
	/// </summary>
	private void SetIronEdges(LevelShapeData shapeData)
	{
		if (shapeData == null)
		{
			return;
		}
		
		
		if (_ironEdges.Count > 0)
		{
			RemoveAllIronEdges();
		}
		
		
		ShapePoint[] shapePoints = boundaryShape.shapePoints;
		
		List<LevelObstacleSettings> settingsList = shapeData.ironEdgeSettings;
		
		int shapePointsCount = shapePoints.Length;
		
		
		int ironEdgeIndex = 0;
		
		for (int i = 0; i < shapePointsCount; i++)
		{
			if (shapePoints[i].type == ShapePointType.Iron)
			{
				IronEdge ironEdge = AddIronEdge(i);
				
				
				LevelObstacleSettings settings = settingsList[ironEdgeIndex];
				
				
				if (settings.fireModeEnabled)
				{
					ironEdge.SetFireModeEnabled(settings.fireModeInterval, settings.fireModeDelay, settings.fireModeOn);
				}
				
				++ironEdgeIndex;
			}
		}
	}
	
	/// <summary>
	/// Each edge is indexed by its shape point. The iron count refreshes in LateUpdate.
	/// </summary>
	public IronEdge AddIronEdge(int shapePointIndex)
	{
		GameObject prefab = _assetManager.GetGameObject("Iron Edge");
		
		GameObject go = Instantiate(prefab);
		
		IronEdge ironEdge = go.GetComponent<IronEdge>();
		ironEdge.Init(this, _boundaryShape, _boundaryShape.ironEdgeContainer, shapePointIndex);
		
		if (isDebugMode)
		{
			ironEdge.isDebugMode = true;
		}
		
		_ironEdges.Add(ironEdge);
		
		go.name = "Iron Edge " + _ironEdges.Count;
		
		willUpdateIronEdgeCount = true;
		
		return ironEdge;
	}
	
	private void RemoveAllIronEdges()
	{
		if (_ironEdges.Count == 0)
		{
			return;
		}
		
		foreach (IronEdge ironEdge in _ironEdges)
		{
			Destroy(ironEdge.gameObject);
		}
		
		_ironEdges.Clear();
	}
	
	public void DetachObject(IronEdge iron)
	{
		_ironEdges.Remove(iron);
		
		willUpdateIronEdgeCount = true;
	}
	
	/// <summary>
	/// Works like the obstacle check. Burning edges hurt the player; others clank unless the slash
	/// is a power slash. Returns true when the segment is stopped.
	/// </summary>
	private bool CheckIronEdgesCollide(Vector2 point1, Vector2 point2)
	{
		IronEdge ironEdge;
		
		IntersectionPoint intersection;
		
		bool collidedWithAnObject = false;
		
		if (CheckIronEdgesCollidesSegment(point1, point2, out ironEdge, out intersection))
		{
			if (ironEdge.isBurning)
			{
				PlayerCollided(new Vector3(intersection.x, intersection.y, ironEdge.transform.localPosition.z - ironEdge.size.z));
				
				_levelStats.CollidedWithObject("FireEdge");
				
				collidedWithAnObject = true;
			}
			else if (_slashType != SlashType.PowerSlash)
			{
				// Shares the same-object repeat counter with obstacles. Switching to a different
				// edge resets it.
				if (oldIronEdge == ironEdge)
				{
					EventManager.GetSameIronCollect (sameCollideTimes);
					sameCollideTimes++;
				}
				else
				{
					oldIronEdge = ironEdge;
					sameCollideTimes = 0;
				}
				
				if(oldIronEdge == null)
				{
					oldIronEdge = ironEdge;
					sameCollideTimes = 0;
				}
				
				SliceCollidedWithIron(new Vector2(intersection.x, intersection.y), Mathf.Atan2(intersection.y - point1.y, intersection.x - point1.x) * 180f / Mathf.PI - 90);
				
				_levelStats.CollidedWithObject("IronEdge");				
				
				collidedWithAnObject = true;
			}
		}
		
		return collidedWithAnObject;
	}
	
	private bool CheckIronEdgesCollidesSegment(Vector2 point1, Vector2 point2, out IronEdge ironEdge, out IntersectionPoint intersection)
	{
		foreach (IronEdge iron in _ironEdges)
		{
			if (iron.shape.GetSegmentIntersectionPoint(point1, point2, out intersection))
			{
				ironEdge = iron;
				
				return true;
			}
		}
		
		ironEdge = null;
		intersection = IntersectionPoint.zero;
		
		return false;
	}
	
	
	/// <summary>
	/// Dispatches on the exact runtime type. IronEdge goes to its overload, and every other type is
	/// cast to Obstacle.
	/// </summary>
	public void DetachObject(BaseObstacle obstacle)
	{
		if (obstacle.GetType() == typeof(IronEdge))
		{
			DetachObject((IronEdge) obstacle);
		}
		else
		{
			DetachObject((Obstacle) obstacle);
		}
		
		
	}
	
	/// <summary>
	/// Sets the speed factor of stars, obstacles, pods, flamethrowers and wind blades, eased over
	/// time seconds. Iron edges are not included.
	/// </summary>
	private void ChangeAllObjectsSpeedFactor(float speed, float time)
	{
		foreach (Star star in _stars)
		{
			star.SetSpeedFactor(speed, time);
		}
		
		foreach (Obstacle obstacle in _obstacles)
		{
			obstacle.SetSpeedFactor(speed, time);
		}
		
		foreach (ElectricPod ePod in _electricPods)
		{
			ePod.SetSpeedFactor(speed, time);
		}
		
		foreach (Flamethrower fThrower in _flamethrowers)
		{
			fThrower.SetSpeedFactor(speed, time);
		}
		
		foreach (WindBlade wBlade in _windBlades)
		{
			wBlade.SetSpeedFactor(speed, time);
		}
	}

	
	/// <summary>
	/// Level 0, 1 or 2 selects the normal, mid or high boss slash, and the power comes from the
	/// boss booster table. For example, level 1 gives BossMid and bossBoosters[1].power.
	/// </summary>
	public void SetBossBooster(int boosterLevel)
	{
		if (boosterLevel < 0 || boosterLevel > 2)
		{
			Debug.Log("Boss booster level must be between 0 to 2");
		}
		
		if (boosterLevel == 0)
		{
			_slashType = SlashType.Normal;
		}
		else if (boosterLevel == 1)
		{
			_slashType = SlashType.BossMid;
		}
		else if (boosterLevel == 2)
		{
			_slashType = SlashType.BossHi;
		}
		
		_bossBoosterLevel = boosterLevel;
		
		_bossBoosterPower = dataManager.bossBoosters[boosterLevel].power;
	}
	
	private void SetBonuses(List<LevelBonusData> data)
	{
		bonusCtrl.SetBonuses(_level, data);
	}
	
	/// <summary>
	/// Each bonus caught adds its score.
	/// </summary>
	private void OnBonusUsed(Bonus bonus)
	{
		_scoreKeeper.AddBonusCaughtScore();
	}
	
	/// <summary>
	/// Achievements count power-up kills only outside tutorials and only for bonuses.
	/// </summary>
	public void ExplodeStarByPowerUp(Star star, bool isBonus)
	{
		star.Explode();
		
		if (!_isTutorialEnabled && isBonus)
		{
			AchievementManager.StartDestroyedByBonus(star.type, _levelStats);
		}
	}

	/// <summary>
	/// Slows the game by the buddha factor relative to the current speed and lowers music pitch to
	/// 0.7 over 0.2 s. Finishing tweens both back to 1; an interruption snaps them back at once.
	/// </summary>
	public void OnBuddhaPowerUpStart()
	{
		gameSpeed = gameSpeed * PowerUpController.buddhaTimeFactor;
		_musicManager.SetPitch(0.7f, 0.2f);
	}

	public void OnBuddhaPowerUpDidFinish()
	{
		SetGameSpeed(1, 0.2f);
		_musicManager.SetPitch(1, 0.2f);
	}

	public void OnBuddhaPowerUpInterrupted()
	{
		gameSpeed = 1;
		_musicManager.SetPitch(1, 0);
	}

	public void FreezeStarByPowerUp(Star star)
	{
		star.Freeze();
	}

	public void ChageStarToBambooByPowerUp(Star star)
	{
		star.ChangeTo(StarType.Bamboo);
	}
	 
	public void OnPowerSlashPowerUpStart()
	{
		_boosterCtrl.OnPowerSlashPowerUpStart();
		
		SetSlashType(SlashType.PowerSlash);
	}

	public void OnPowerSlashPowerUpDidFinished()
	{
		FinishPowerSlashPowerUp();
	}

	public void OnPowerSlashPowerUpInterrupted()
	{
		FinishPowerSlashPowerUp();
	}
	
	/// <summary>
	/// Power slash stays while a power combo runs. OnPowerComboEnd does the same check the other
	/// way round, so the type returns to default only when neither is active.
	/// </summary>
	private void FinishPowerSlashPowerUp()
	{
		_boosterCtrl.OnPowerSlashPowerUpDidFinished();
		
		if (!combo.isPowerComboMode)
		{
			SetSlashType(defaultSlashType);
		}
	}
	
	public void RemoveObstacleByThunderbolt(BaseObstacle obstacle)
	{
		if (obstacle != null)
		{
			obstacle.RemoveByThunderbolt();
		}
	}
	
	/// <summary>
	/// With clouds present, the wind blows toward their dissipate direction at once. Without
	/// clouds, a random side is chosen with a 3 s delay. The shape and background shake.
	/// </summary>
	public void OnDragonBreathPowerUpUsed()
	{
		Direction windDirection;
		
		float delay;
		
		if (cloudCtrl != null && cloudCtrl.clouds != null)
		{
			windDirection = cloudCtrl.clouds.GetDissipateDirection();
			
			delay = 0f;
		}
		else
		{
			// Range(0, 2) on integers gives 0 or 1, so each side has even odds.
			windDirection = UnityEngine.Random.Range(0, 2) == 1 ? Direction.Left : Direction.Right;
			
			delay = 3f;
		}
		
		DragonBreathWind wind = Instantiate(assetManager.GetGameObject("Dragon Breath Wind")).GetComponent<DragonBreathWind>();
		wind.Init(windDirection, delay);
		
		this.Shake(0.03f, 5, true, 0.4f);
		
		EventManager.DragonBreathPowerUpUsed(windDirection);
	}
	
	/// <summary>
	/// As a pre-booster it raises the whole budget before play. During play it adds to what remains
	/// (0 left becomes the extra count) and resumes the stopped game.
	/// </summary>
	public void OnExtraSlashPowerUpUsed(bool isPreBooster)
	{
		if (isPreBooster)
		{
			targetSlashCount += BoosterController.extraSlashCount;
			
			_remainingSlashCount = targetSlashCount;
			
			slashCounter.ChangeSlashWithBooster(_remainingSlashCount);
		}
		else
		{
			SetRemainingSlashCount(_remainingSlashCount + BoosterController.extraSlashCount, false);
			
			ResumeStoppedGame(0.5f);
			
			gameAPI.ExtraSlashUsed();
		}
	}
	
	/// <summary>
	/// Raises the target fraction, so less of the shape must be cut.
	/// </summary>
	public void OnExtraBambooPowerUpUsed()
	{
		_targetPercent += BoosterController.extraBambooPercent;
		
		bambooBar.ChangeTargetPercentageWithBooster(_targetPercent);
	}
	
	/// <summary>
	/// Close callback reached by name from the save-me popup. It spends one save-me item (never
	/// below 0), resumes over 0.5 s and grants a shield.
	/// </summary>
	private void UseSaveMe()
	{
			Debug.Log("UseSaveMe");
		
		InGameItem saveMeItem = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey());
		int curCount = saveMeItem.count;
		dataManager.ChangeInGameItemCount(saveMeItem, Mathf.Max(curCount - 1, 0), true);
		
		ResumeStoppedGame(0.5f);
		
		_powerUpCtrl.AddShieldPowerUp(false, true);
		
		gameAPI.SaveMeUsed();
	}
	
	// =========== 关键 ===========
	private void CheckSlices(Vector2 lastPoint, Vector2 curPoint)
	{
		// Collects this move's outline crossings. Two or more mean the stroke went through the
		// shape. The cut happens only if no unbound hazard was crossed and, during a tutorial, the
		// crossing pair is the expected one.
		UpdateIntersections(lastPoint, curPoint);

		bool newIntOccured = (intersections.Count > 1);

		bool doesTouchOutOfShape = !this._isTutorialEnabled && CheckCollideWithOutOfTheShape(lastPoint, curPoint);
		
		//判断切断
		if (!doesTouchOutOfShape && newIntOccured)
		{
			if (!_isTutorialEnabled || (_isTutorialEnabled && _tutorialManager.IsCorrectSlice(intersections[0], intersections[1])))
			{
				SliceShape(intersections);
			}
		}
		
		// Any completed crossing pair restarts the one-second slice window, whether or not a cut
		// was made.
		if (newIntOccured)
		{
			ClearCurrentSliceVariables();
		}
		
		// Leaving the shape ends the pending crossing, so the next entry starts a new slice.
		if (!isTouchInsideShape)
		{
			lastIntersection = IntersectionPoint.zero;

			firstIntOccured = false;
			
			firstIntersectionTime = 0;
			
			slashSoundHelper.OnShapeIntersectionEnd();
		}
	}
	
	/// <summary>
	/// Builds the ordered crossing list for the segment. A pending crossing from an earlier move
	/// comes first, then crossings on the path from it to the current point that lie on a different
	/// edge than it and than this move's last crossing, then this move's own crossings. The last
	/// crossing becomes the new pending one unless an iron edge blocked the segment, and the first
	/// crossing starts the slice timer.
	/// </summary>
	private void UpdateIntersections(Vector2 lastPoint, Vector2 curPoint)
	{
		intersections.Clear();
		
		_boundaryShape.GetSegmentIntersectionPoints(lastPoint, curPoint, ref intersections1);
		
		IntersectionPoint intPoint;
		
		int count = intersections1.Count;
		
		if (lastIntersection.x != 0 || lastIntersection.y != 0)
		{
			intersections.Add(lastIntersection);

			_boundaryShape.GetSegmentIntersectionPoints(new Vector2(lastIntersection.x, lastIntersection.y), shapeTouchPosition, ref intersections2);
			
			int count2 = intersections2.Count;
			
			if (count2 > 0)
			{
				IntersectionPoint prev = count > 0 ? intersections1[count - 1] : IntersectionPoint.zero;
				
				for (int i = 0; i < count2; i++)
				{
					intPoint = intersections2[i];
					
					if (intPoint.index != lastIntersection.index && prev.index != intPoint.index)
					{
						// Crossings with a zero x or y are left out, since zero is the no-crossing
						// marker.
						if (intPoint.x != 0 && intPoint.y != 0)
						{
							intersections.Add(intPoint);
						}
					}
				}
				
				intersections2.Clear();
			}
		}
		
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				intersections.Add(intersections1[i]);
			}
			
			intersections1.Clear();
		}
		
		int extendedCount = intersections.Count;
		
		if (extendedCount > 0)
		{
			if (!firstIntOccured)
			{
				firstIntOccured = true;
				
				firstIntersectionTime = Time.time;
				
				slashSoundHelper.OnShapeIntersectionStart();
			}
			
			// CheckIronEdgesCollide also plays the clank and records stats, so it runs once per
			// move that has crossings.
			if (!CheckIronEdgesCollide(curPoint, lastPoint))
			{
				lastIntersection = intersections[extendedCount - 1];
			}
		}
	}
	
	/// <summary>
	/// Cuts the shape along each crossing pair within the time limit (no limit during a tutorial).
	/// The total removed share is then applied to the bar or boss, the score, the slash count and
	/// the stats.
	/// </summary>
	private void SliceShape(List<IntersectionPoint> intersectionPoints)
	{
		sliceTime = Time.time - firstIntersectionTime;
		
		if (_isTutorialEnabled || sliceTime < sliceTimeOutDuration)
		{
			int shapeSlices = 0;
			
			IntersectionPoint inPoint;
			
			IntersectionPoint outPoint;
			
			
			float shapeArea = _boundaryShape.currentArea;
			
			// Speed uses the latest move's length over the whole slice time. 0.3 units at
			// sliceTime 0.01 is 30 units/s, giving power 0.2 + 0.3 × 0.8 = 0.44. A speed of 100 or
			// more gives 1, and a sliceTime of 0 uses speed 1.
			float slashSpeed = sliceTime == 0 ? 1 : Vector2.Distance(shapeTouchPosition, lastShapeTouchPosition) / sliceTime;
			
			slicePower = minSlicePower + (Mathf.Clamp(slashSpeed / slicePowerUnitSpeed, 0, 1) * (1 - minSlicePower));
			
			
			// Consecutive crossings form candidate chords. Pairs on the same edge, at the same
			// point, or whose midpoint lies outside the shape (a gap in a concave outline) are
			// skipped.
			for (int i = 0; i < intersectionPoints.Count - 1; i++)
			{
				inPoint = intersectionPoints[i];
				
				outPoint = intersectionPoints[i + 1];
				
				if (IntersectionPoint.EqualToPoint(inPoint, outPoint) || (inPoint.index == outPoint.index) || !_boundaryShape.PointIsInside(new Vector2((inPoint.x + outPoint.x) / 2f, (inPoint.y + outPoint.y) / 2f)))
				{
					continue;
				}
				
				
				Vector2 point1 = new Vector2(inPoint.x, inPoint.y);
				
				Vector2 point2 = new Vector2(outPoint.x, outPoint.y);
				
				
				Star collectedStar;
				
				Vector3 collidePoint;
				
				bool noHazardHit = true;
				
				
				if (!_isTutorialEnabled)
				{
					if (CheckStarsCollidesSegment(point1, point2, out collectedStar, out collidePoint))
					{
						PlayerCollidedWithStar(collectedStar, collidePoint);
						
						noHazardHit = false;
					}
					else if (_electricPods != null && CheckElectricityCollidesSegment(point1, point2, out collidePoint))
					{
						PlayerCollidedWithElectricity(collidePoint);
						
						noHazardHit = false;
					}
					else if (_flamethrowers != null && CheckFlamethrowerFlameCollidesSegment(point1, point2, out collidePoint))
					{
						PlayerCollidedWithFlamethrowerFlame(collidePoint);
						
						noHazardHit = false;
					}
					else if (_windBlades != null && CheckWindBladeCollidesSegment(point1, point2, out collidePoint))
					{
						PlayerCollidedWithWindBlade(collidePoint);
						
						noHazardHit = false;
					}
				}
				
				// A chord is cut only if no hazard, iron edge or obstacle lies on it. The obstacle
				// check runs only when the iron edge check passed.
				if (noHazardHit && !CheckIronEdgesCollide(point1, point2) && !CheckObstacleCollide(point1, point2))
				{
					bool isSlicedSucceed = CreateSlices(inPoint, outPoint);
					
					if (isSlicedSucceed)
					{
						shapeSlices++;
					}
					DPlusEventManager.Instance.DPEventSliceSetting(isSlicedSucceed);
				}
			}
			
			if (shapeSlices > 0)
			{
				// The removed share is relative to the original area. With original area 100, 60
				// before the cut and 45 after, the share is 0.15.
				float sizeDifference = shapeArea - _boundaryShape.currentArea;
				
				float slicedShapePercentage = sizeDifference / _boundaryShape.originalArea;
				
				if (_gameMode == GameMode.Standard)
				{
					// The bar is set from the new shape fraction, not from the removed share.
					bambooBar.SetPercentage(_shapePercent, slicePower);
				}
				else if (_gameMode == GameMode.Boss)
				{
					// Boss damage is the removed share multiplied by the booster power.
					float bBooster = slicedShapePercentage * _bossBoosterPower;
					
					boss.Hit(bBooster, slicePower);
				}
				
				_scoreKeeper.AddSliceScore(_shapePercent, slicedShapePercentage, combo.sliceCountInChain);
				
				OnShapeSliced(shapeSlices, slicedShapePercentage);
				
				_levelStats.ShapeSliced(shapeSlices, slicedShapePercentage, _shapePercent);
			}
		}
		else
		{
			SliceCanceled();
		}
	}
	
	/// <summary>
	/// Cuts the shape along one chord. It sorts stars by side, refuses the cut when stars lie on
	/// both sides, and keeps the piece with stars, or the larger piece when there are none. It then
	/// builds the removed piece with a kick, moves the objects on it and plays the cut effects.
	/// Returns whether the shape changed.
	/// </summary>
	private bool CreateSlices(IntersectionPoint point1, IntersectionPoint point2)
	{
		bool isSlicedSucceed = false;
		
		bool handleStarsIfPercentLower = false;
		
		bool handleStarsIfPercentGreater = false;
		
		
		Vector2 sliceVerticalPoint1 = new Vector2(point1.x, point1.y);
		
		Vector2 sliceVerticalPoint2 = new Vector2(point2.x, point2.y);
		
		
		ShapePoint [] sliceOneShapePoints;
		
		ShapePoint [] sliceTwoShapePoints;
		
		bool willCheckOnPointIsLeft;
		
		// GetSlices splits the outline into two point lists. False means the chord does not
		// separate the shape.
		bool willCutWholeShape = _boundaryShape.GetSlices(point1, point2, out sliceOneShapePoints, out sliceTwoShapePoints, out willCheckOnPointIsLeft);
		
		if (!willCutWholeShape)
		{
			return false;
		}
		
		
		tmpStarsToSlice.Clear();
		
		_freezedStars.Clear();
		
		Vector3 starPosition;
		
		foreach (Star star in _stars)
		{
			starPosition = star.position;
			
			// Sliceable stars on the chord are cut with it. Other unfrozen stars mark the side
			// they are on, and frozen freezable stars are collected to be thrown if their piece is
			// removed.
			if (star.sliceable && Math.CircleCollidesSegment(starPosition, star.radiusForSlice, sliceVerticalPoint1, sliceVerticalPoint2))
			{
				tmpStarsToSlice.Add((BambooStar) star);
			}
			else if (star.coreStatus != StarStatus.Freezed)
			{
				if (Math.PointInPolygon(starPosition, sliceOneShapePoints))
				{
					handleStarsIfPercentGreater = true;
				}
				else
				{
					handleStarsIfPercentLower = true;
				}
			}
			else if (star.freezable)
			{
				_freezedStars.Add(star);
			}
		}
		
		
		// With no unfrozen stars to decide, the bigger piece is kept.
		if (!handleStarsIfPercentGreater && !handleStarsIfPercentLower)
		{
			if (Math.ShapeArea(sliceOneShapePoints) > Math.ShapeArea(sliceTwoShapePoints))
			{
				handleStarsIfPercentGreater = true;
			}
			else
			{
				handleStarsIfPercentLower = true;
			}
		}
		
		// Stars lie on both sides, so either piece would take a star away. A warning line and
		// sound play, and nothing is cut.
		if (handleStarsIfPercentGreater && handleStarsIfPercentLower)
		{
			slashLineCtrl.ShowWarningLine(sliceVerticalPoint1, sliceVerticalPoint2);
			
			_soundManager.PlaySlashWrong();
			
			slashSoundHelper.OnSlashInteruppted();
			
			return false;
		}
		
		if (_boundaryShape.MeshDoesAllowCut(sliceVerticalPoint1, sliceVerticalPoint2, handleStarsIfPercentGreater, willCheckOnPointIsLeft))
		{
			// After this swap, sliceOne is always the kept piece and sliceTwo the removed one.
			if (!handleStarsIfPercentGreater)
			{
				Utils.Swap(ref sliceOneShapePoints, ref sliceTwoShapePoints);
			}
			
			Rect rectOfRemovedShape = Math.GetBound(sliceTwoShapePoints);
			
			// A removed piece with zero width or height is skipped.
			if (rectOfRemovedShape.width > 0 && rectOfRemovedShape.height > 0)
			{
				float oldArea = _boundaryShape.currentArea;


				Vector3 force;
				
				Vector3 torque;
				
				Vector3 removedShapeOffset;
				
				RemovedShapeForce(point1, point2, slicePower, sliceTwoShapePoints, out force, out torque, out removedShapeOffset);
													
				// Cut plane through the chord, reaching to the camera's depth. It is also used to
				// cut bamboo stars.
				tmpSlicePlanes[0] = Math.MakeSlicePlane(sliceVerticalPoint1, sliceVerticalPoint2,
				                                        Mathf.Abs(cameraPerspective.transform.position.z));
				
				RemovedShape removedShape = _boundaryShape.CreateSlice(sliceVerticalPoint1, sliceVerticalPoint2, ref sliceOneShapePoints, ref sliceTwoShapePoints, handleStarsIfPercentGreater, force, torque, removedShapeOffset, tmpSlicePlanes, handleStarsIfPercentGreater, willCheckOnPointIsLeft);
				
				if (removedShape != null)
				{
					if (disableColliderWhenSlice)
					{
						removedShape.EnableCollider(false, disableColliderForDuration);
					}
					
					SliceObjectsOnShape(sliceVerticalPoint1, sliceVerticalPoint2, sliceTwoShapePoints, removedShape, force, torque, removedShapeOffset, tmpSlicePlanes);
				}
				
				float currentArea = _boundaryShape.currentArea;
				
				float slicedAreaSizeDifference = oldArea - currentArea;
				
				_shapePercent = _boundaryShape.areaPercentage;
				
				// Bonus strength is the removed area over the remaining area. Removing 15 from 60
				// leaves 45, giving 15 / 45 = 1/3.
				bonusCtrl.ThrowBonus(slicedAreaSizeDifference / currentArea, point1, point2, force);
				
				slashLineCtrl.ShowSlashRay(slashType, sliceVerticalPoint1, sliceVerticalPoint2);
				
				ShowSlashParticles(sliceVerticalPoint1, sliceVerticalPoint2, force, removedShapeOffset);
				
				slashSoundHelper.OnShapeSliced(Vector2.Distance(sliceVerticalPoint1, sliceVerticalPoint2));
				
				isSlicedSucceed = true;
			}
		}
		
		return isSlicedSucceed;
	}
	
	/// <summary>
	/// Moves and kicks whatever sat on the removed piece. Objects split by the cut leave a removed
	/// part that is kicked. Whole objects inside the piece are kicked when the force is strong
	/// (magnitude over 5), or reparented to the piece and detached when it is weak.
	/// </summary>
	private void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2, ShapePoint[] removedShapePoints, RemovedShape removedShape, Vector3 baseForce, Vector3 baseTorque, Vector3 removedShapeOffset, Plane[] slicePlanes)
	{
		Vector3 tmpForce = Vector3.zero;
		
		float baseStrength = baseForce.magnitude;
		
		// Lengthens the chord by 0.1 at each end so objects touching its ends are still cut. A
		// chord from (0,0) to (2,0) becomes (-0.1,0) to (2.1,0).
		Vector2 offset = (slicePoint2 - slicePoint1).normalized * 0.1f;
		
		Vector2 envelopePoint1 = slicePoint1 - offset;
		
		Vector2 envelopePoint2 = slicePoint2 + offset;

		if (_ironEdges.Count > 0)
		{
			for (int _ironEdgeIndex = 0; _ironEdgeIndex < _ironEdges.Count; _ironEdgeIndex++)
			{
				IronEdge _ironEdge = _ironEdges[_ironEdgeIndex];
				
				bool ironEdgeDetached = false;
				
				RemovedObstacle removedIronEdge;
				
				// Slice returns true when the edge straddles the chord, and hands back the cut-off
				// part.
				bool ironEdgeOnBoundary = _ironEdge.Slice(envelopePoint1, envelopePoint2, removedShapePoints, true, out removedIronEdge);
				
				if (ironEdgeOnBoundary)
				{
					// An edge left with under 10% of its area is kicked off entirely.
					if (_ironEdge.shapeAreaPercentage < 0.1f)
					{
						ironEdgeDetached = true;
					}
					
					removedIronEdge.transform.Translate(removedShapeOffset);
					
					removedIronEdge.Kick(baseForce * UnityEngine.Random.Range(1f, 1.5f), baseTorque * UnityEngine.Random.Range(0.75f, 1.25f));
					
					_levelStats.ObjectSliced("IronEdge");
				}
				else if (Math.PointInPolygon(_ironEdge.position + _ironEdge.center, removedShapePoints))
				{
					// An edge lying wholly inside the removed piece moves with it by the piece's
					// offset.
					_ironEdge.transform.Translate(removedShapeOffset);
					
					if (baseStrength > 5)
					{
						ironEdgeDetached = true;
					}
					else
					{
						_ironEdge.transform.parent = removedShape.transform;
						
						_ironEdge.Detach();
						
						// The index steps back so this slot is visited again, since an edge
						// leaving _ironEdges through DetachObject shifts the next edge into it.
						_ironEdgeIndex--;
					}
				}
				
				if (ironEdgeDetached)
				{
					_ironEdge.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.15f, 0.2f));
					
					_ironEdgeIndex--;
				}
			}
		}
		
		if (_obstacles.Count > 0)
		{
			for (int _obstacleIndex = 0; _obstacleIndex < _obstacles.Count; _obstacleIndex++)
			{
				Obstacle _obstacle = _obstacles[_obstacleIndex];
				
				bool obstacleDetached = false;
				
				RemovedObstacle removedObstacle;
				
				bool obstacleOnBoundary = _obstacle.Slice(envelopePoint1, envelopePoint2, removedShapePoints, true, out removedObstacle);
				
				if (obstacleOnBoundary)
				{
					bool obstacleIsMoving = _obstacle.isMoving;
					
					// A moving obstacle drops off when it is now outside the shape or its collide
					// circle touches the new outline. A still obstacle drops off when less than
					// 10% of its area remains.
					if (obstacleIsMoving)
					{
						Vector3 obstaclePosition = _obstacle.position;
						
						if (_boundaryShape.PointIsInside(obstaclePosition))
						{
							obstacleDetached = Math.CircleCollidesSegments(_boundaryShape.shapePoints, obstaclePosition, _obstacle.collideRadius);
						}
						else
						{
							obstacleDetached = true;
						}
					}
					else if (_obstacle.shapeAreaPercentage < 0.1f)
					{
						obstacleDetached = true;
					}
					
					if (obstacleDetached)
					{
						_obstacle.transform.Translate(removedShapeOffset);
					}
					
					if (removedObstacle != null)
					{
						removedObstacle.transform.Translate(removedShapeOffset);
					
						// The cut-off part flies away when the obstacle moves or the force is
						// strong; otherwise it rides on the removed piece.
						if (obstacleIsMoving || baseStrength > 5)
						{
							removedObstacle.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.15f, 0.2f));
						}
						else
						{
							removedObstacle.transform.parent = removedShape.transform;
						}
					}
					
					_levelStats.ObjectSliced(_obstacle.type + "Obstacle");
				}
				else if (Math.PointInPolygon(_obstacle.isRotating ? _obstacle.position : _obstacle.position + _obstacle.center, removedShapePoints))
				{
					// Rotating obstacles were tested by position and others by position plus
					// center offset. Either way the whole obstacle moves with the piece.
					_obstacle.transform.Translate(removedShapeOffset);
					
					if (baseStrength > 5)
					{
						obstacleDetached = true;
					}
					else
					{
						_obstacle.transform.parent = removedShape.transform;
						
						_obstacle.Detach();
						
						_obstacleIndex--;
					}
				}
				
				if (obstacleDetached)
				{
					_obstacle.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					
					_obstacleIndex--;
				}
			}
		}
		
		if (_electricPods.Count > 0)
		{
			for (int _podIndex = 0; _podIndex < _electricPods.Count; _podIndex++)
			{
				ElectricPod _pod = _electricPods[_podIndex];
				
				// Unbound pods are not part of the shape and stay where they are.
				if (_pod.unbinded)
				{
					continue;
				}
				
				if (Math.PointInPolygon(_pod.position, removedShapePoints))
				{
					_pod.transform.Translate(removedShapeOffset);
					
					if (baseStrength > 5)
					{
						_pod.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					}
					else
					{
						_pod.transform.parent = removedShape.transform;
						
						_pod.Detach();
					}
					
					_podIndex--;
				}
			}
		}
		
		if (_flamethrowers.Count > 0)
		{
			for (int _fThrowerIndex = 0; _fThrowerIndex < _flamethrowers.Count; _fThrowerIndex++)
			{
				Flamethrower _fThrower = _flamethrowers[_fThrowerIndex];
				
				if (_fThrower.unbinded)
				{
					continue;
				}
				
				if (Math.PointInPolygon(_fThrower.position, removedShapePoints))
				{
					_fThrower.transform.Translate(removedShapeOffset);
					
					if (baseStrength > 5)
					{
						_fThrower.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					}
					else
					{
						_fThrower.transform.parent = removedShape.transform;
						
						_fThrower.Detach();
					}
					
					_fThrowerIndex--;
				}
			}
		}
		
		// Wind blades on the removed piece are always kicked, whatever the force.
		if (_windBlades.Count > 0)
		{
			for (int _wBladeIndex = 0; _wBladeIndex < _windBlades.Count; _wBladeIndex++)
			{
				WindBlade _wBlade = _windBlades[_wBladeIndex];
				
				if (Math.PointInPolygon(_wBlade.position, removedShapePoints))
				{
					_wBlade.transform.Translate(removedShapeOffset);
					
					_wBlade.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					
					_wBladeIndex--;
				}
			}
		}
		
		// Bamboo stars crossed by the chord move with the piece and are split by the cut plane.
		if (tmpStarsToSlice.Count > 0)
		{
			foreach (BambooStar star in tmpStarsToSlice)
			{
				star.transform.Translate(removedShapeOffset);
				
				star.Slice(slicePlanes, baseForce, baseTorque);
			}
			
			_levelStats.ObjectSliced("BambooStar", tmpStarsToSlice.Count);
		}
		
		if (_freezedStars.Count > 0)
		{
			for (int _freezedStarIndex = 0; _freezedStarIndex < _freezedStars.Count; _freezedStarIndex++)
			{
				Star _freezedStar = _freezedStars[_freezedStarIndex];
				
				if (Math.PointInPolygon(_freezedStar.position, removedShapePoints))
				{
					_freezedStar.transform.Translate(removedShapeOffset);
					
					// Frozen stars get a stronger kick: 1.25–1.5× in x and y and 1.5–2× in z.
					tmpForce.x = baseForce.x * UnityEngine.Random.Range(1.25f, 1.5f);
					
					tmpForce.y = baseForce.y * UnityEngine.Random.Range(1.25f, 1.5f);
					
					tmpForce.z = baseForce.z * UnityEngine.Random.Range(1.5f, 2f);
					
					_freezedStar.Kick(tmpForce, baseTorque * UnityEngine.Random.Range(0.15f, 0.3f));
				}
			}
		}
	}
	
	
	/// <summary>
	/// Checks only unbound electricity and flames, the hazards away from the shape. Both checks
	/// run, so both can register on one segment.
	/// </summary>
	private bool CheckCollideWithOutOfTheShape(Vector2 point1, Vector2 point2)
	{
		bool collidedWithAnObject = false;
		
		Vector3 collidePoint;
		
		if (_electricPods != null && CheckElectricityCollidesSegment(point1, point2, out collidePoint, true))
		{
			PlayerCollidedWithElectricity(collidePoint);
			
			collidedWithAnObject = true;
		}
		
		if (_flamethrowers != null && CheckFlamethrowerFlameCollidesSegment(point1, point2, out collidePoint, true))
		{
			PlayerCollidedWithFlamethrowerFlame(collidePoint);
			
			collidedWithAnObject = true;
		}

		return collidedWithAnObject;
	}
	
	/// <summary>
	/// Derives the kick, spin and z offset for the removed piece from the chord's angle, the side
	/// of the chord the piece lies on, and the slice power.
	/// </summary>
	private void RemovedShapeForce(IntersectionPoint point1, IntersectionPoint point2, float power, ShapePoint[] shapePoints, out Vector3 force, out Vector3 torque, out Vector3 positionOffset)
	{
		positionOffset = Vector3.zero;//offset 偏移向量归零
		Vector3 normVector = new Vector3(point2.x - point1.x, point2.y - point1.y, 0);
		normVector.Normalize();
		float distance = IntersectionPoint.Distance(point1, point2);
		float x = Mathf.Abs(point1.x - point2.x);
		// theta is the chord's angle from vertical: 90° minus the angle whose cosine is |dx| /
		// length. A horizontal chord gives 90° (π/2), a vertical one 0, and a 45° chord 45°.
		float theta = 90 * Mathf.Deg2Rad - Mathf.Acos(x / distance);
		// side folds theta into 0–180°, so chords whose dx and dy share a sign map to 180° −
		// theta. Mathf.Sign(0) is 1, so a left-to-right horizontal chord gives 90°, a rising 45°
		// chord 135°, and a downward vertical chord 0°.
		float side = Mathf.Sign(point2.x - point1.x) == Mathf.Sign(point2.y - point1.y) ? Mathf.PI - theta : theta;//像 左上到右下为true，反之则为false。
		
		float sign = 1;
		// sign is 1 when the removed piece's center lies on or above the chord's line and -1 when
		// below. A vertical chord keeps 1.
		if (point1.x != point2.x)
		{
			float slope = (point2.y - point1.y) / (point2.x - point1.x);
			float yIntercept = point2.y - slope * point2.x;
			Vector2 shapeCenter = Math.GetShapeCenter(shapePoints);
			float yShapeCenter = slope * shapeCenter.x + yIntercept;
			sign = shapeCenter.y < yShapeCenter ? -1 : 1;
		}
		
		// the X-axis difference multipliers; 
		// in order to make generated levels easier, sometimes we amplify the difference between push directions
		
		Vector3 amplfier = Vector3.one;
		
		//==================================================
		float shapeSliceAngle = side * Mathf.Rad2Deg;
		force = new Vector3();
		// When the piece lies above, it is pushed mostly upward. For a horizontal chord at power
		// 1: x = clamp(0 + cos 90° × 250) × 1 = 0, y = 100 + 1 × 250 × 1 = 350, and z is random
		// between -25 and -100.
		if (sign > 0)
		{//按边界角度进行力度控制，	
			force = new Vector3(Mathf.Clamp(sign * (sliceForceMin.x + Mathf.Cos(side) * (sliceForceMax.x - sliceForceMin.x)), sliceForceRangeXmin, sliceForceRangeXmax) * power, sliceForceMin.y + Mathf.Sin(side) * (sliceForceMax.y - sliceForceMin.y) * power, UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z));
			amplfier.y = 0;
		}
		else
		{
			// When the piece lies below, near-vertical chords (side under 30° or over 150°) push
			// sideways with x flipped by sign, three quarters of the z push, and a -0.5 z offset.
			if (shapeSliceAngle < 30 || shapeSliceAngle > 150)
			{
				force = new Vector3(Mathf.Clamp(sign * (sliceForceMin.x + Mathf.Cos(side) * (sliceForceMax.x - sliceForceMin.x)), sliceForceRangeXmin, sliceForceRangeXmax) * power,
				                    sliceForceMin.y + Mathf.Sin(side) * (sliceForceMax.y - sliceForceMin.y) * power, UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z)*3/4);
				amplfier.y = 0;
                positionOffset.z = -0.5f;//碎片设立在z=-0.5的平面上。
			}
			else if (shapeSliceAngle < 80 || shapeSliceAngle > 100)
			{
				// Diagonal chords turn the push 90° away from the chord, with x scaled by 1.5 and
				// neither y nor z spin.
				float newAngle = shapeSliceAngle < 90 ? (shapeSliceAngle + 90) * Mathf.Deg2Rad : (shapeSliceAngle - 90) * Mathf.Deg2Rad;
				force = new Vector3(Mathf.Clamp(sliceForceMin.x + Mathf.Cos(newAngle) * (sliceForceMax.x - sliceForceMin.x), sliceForceRangeXmin, sliceForceRangeXmax) * power * 1.5f,
				                    sliceForceMin.y + Mathf.Sin(newAngle) * sliceForceMax.y * power, UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z)*3/4);
				amplfier.y = 0;
				amplfier.z = 0;
                positionOffset.z = -0.5f;//碎片设立在z=-0.5的平面上。
			}
			else
			{
				// Near-horizontal chords drop the piece. x stays 0 and y = (100 + sin side × 350 ×
				// power) / 2, which is 225 at 90° and power 1. Spin in x gets a random ±0.5 and
				// spin in y is doubled.
				force.y = (sliceForceMin.y + Mathf.Sin(side) * sliceForceMax.y * power) * 0.5f;
				force.z = UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z)*3/4;
				if (point1.x > point2.x) force.x = -force.x;
				amplfier.x = UnityEngine.Random.Range(0f, 2f) < 1f ? -0.5f : 0.5f;
				amplfier.y = 2.0f;
				amplfier.z = 0;
                positionOffset.z = -0.5f;//碎片设立在z=-0.5的平面上。
			}
		}
		//力矩控制
		torque = new Vector3();
		// Torque x is -(0 + 50 × power) × amplifier x with the default values. The y and z parts
		// follow the cosine and sine of side, and are zero wherever their amplifier is 0.
		torque.x = -(sliceTorqueMin.x + sliceTorqueMax.x * power) * amplfier.x;
		torque.y = (sliceTorqueMin.y + Mathf.Cos(side) * (sliceTorqueMax.y - sliceTorqueMin.y) * power) * amplfier.y;
		torque.z = (sliceTorqueMin.z + Mathf.Sin(side) * (sliceTorqueMax.z - sliceTorqueMin.z) * power) * amplfier.z;
		// point1 below point2 flips the x spin, and a rightward chord flips the y spin.
		if (point1.y < point2.y) torque.x = -torque.x;
		if (normVector.x > 0) torque.y = -torque.y;
		//=================================================
	}
	
	/// <summary>
	/// Marks the level as played, raises ShapeSliced and spends one slash. Completion is checked
	/// before the budget, so a last slash that also completes the level wins.
	/// </summary>
	private void OnShapeSliced(int slices, float slicePercentage)
	{
		if (slices == 0)
		{
			return;
		}
		
		_isLevelHasPlayed = true;
		
		EventManager.ShapeSliced(slicePercentage);
		
		if (targetSlashCount > 0)
		{
			SetRemainingSlashCount(_remainingSlashCount - 1, false);
		}
		
		
		if ((_gameMode == GameMode.Standard && _shapePercent <= _targetPercent) || (_gameMode == GameMode.Boss && boss.hitPoint <= 0))
		{
			LevelCompleted();
			
			bonusCtrl.StopNewGeneratedBonuses();
		}
		else if (targetSlashCount > 0 && _remainingSlashCount == 0)
		{
			// The budget is spent without completing, so the game stops and extra slashes are
			// offered.
			ShowExtraSlashPopup();
			
			bonusCtrl.StopNewGeneratedBonuses();
		}
	}
	
	private void SliceCanceled()
	{
		lastIntersection = IntersectionPoint.zero;
		
		ClearCurrentSliceVariables();
		
		slashTrail.Stop();
	}
	
	/// <summary>
	/// Same reset as SliceCanceled, plus the interrupted sound.
	/// </summary>
	private void SliceInterrupted()
	{
		lastIntersection = IntersectionPoint.zero;
		
		ClearCurrentSliceVariables();
		
		slashTrail.Stop();
		
		slashSoundHelper.OnSlashInteruppted();
	}
	
	private void PlayerCollidedWithStar(Star star, Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		
		_levelStats.CollidedWithObject(star.type + "Star");
	}
	
	/// <summary>
	/// Plays the clank effect at the hit point on the shape face. Angles between 90° and 270° are
	/// pulled 60% toward the nearer vertical: 150° becomes 90 + 60 × 0.4 = 114°, and 200° becomes
	/// 270 − 70 × 0.4 = 242°. An angle of -30° wraps to 330° and is kept.
	/// </summary>
	private void SliceCollidedWithIron(Vector2 position, float angle)
	{
		Transform anim = Instantiate(_assetManager.GetGameObject("Iron Hit Anim")).transform;
		
		anim.parent = _boundaryShape.fxContainer;
		
		if (angle < 0)
		{
			angle += 360;
		}
		
		if (angle > 90 && angle < 180)
		{
			angle = (90 + ((angle - 90) * 0.4f));
		}
		else if (angle > 180 && angle < 270)
		{
			angle = (270 - ((270 - angle) * 0.4f));
		}
		
		anim.localPosition = new Vector3(position.x, position.y, shapeFrontZ);
		
		anim.localRotation = Quaternion.Euler(0f, 0f, angle);
		
		this.Shake(0.075f, 0.2f, true);
		
		_soundManager.PlayIronCollide();
		
		EventManager.SliceCollidedWithIron();
	}
	
	/// <summary>
	/// Lets only one failure per attempt reach LevelFailed. RefreshLevel clears it.
	/// </summary>
	private bool hasFailuredCollided = false;
	
	/// <summary>
	/// Shared hazard hit. A flash and hit effect play, then a shield absorbs the hit if one is
	/// held; otherwise a save-me popup opens when allowed, or else the level fails once. The stroke
	/// is interrupted in every case.
	/// </summary>
	private void PlayerCollided(Vector3 damagePosition)
	{
		bool showLevelFailedPopup = true;
		
		PlayDamageAnimation(damagePosition);

		if (_powerUpCtrl.shieldCount > 0) 
		{
			_powerUpCtrl.UseShieldPowerUp();
			
			showLevelFailedPopup = false;
		}
		else
		{
			SaveMe.SaveMeOfferReason savemeOfferReason;

			// A save-me offer needs no tutorial, at least one cut this attempt, and
			// SaveMe.ShouldOffer's approval based on what is left and the stats.
			if (!_isTutorialEnabled && _isLevelHasPlayed && SaveMe.ShouldOffer(leftPercent, _levelStats, out savemeOfferReason))
			{
			    dataManager.userData.continuousDieTimes++;
				
				ShowSaveMePopup(savemeOfferReason);
			}
			else if (!hasFailuredCollided)
			{
				hasFailuredCollided = true;

                dataManager.userData.continuousDieTimes++;
			
				LevelFailed(true, 1.5f);
			}
		}
		
		SliceInterrupted();
		
		if (showLevelFailedPopup)
		{
			_levelStats.levelFailByCollideCount++;
		}
		
		if (_powerUpCtrl.shieldCount<=0)
		{
			Yodo1SDK.CustomEvent ("On_Player_Failed", null);
		}
		//事件
		EventManager.PlayerCollided();
	}
	
	/// <summary>
	/// Sprays particles along the chord. Their speed is scaled by the kick strength and chord
	/// direction, and aimed 25° off the chord.
	/// </summary>
	private void ShowSlashParticles(Vector2 slicePoint1, Vector2 slicePoint2, Vector3 shapeForce, Vector3 removedShapeOffset)
	{
		float angle = Math.Angle2D(1, 0, slicePoint2.x - slicePoint1.x, slicePoint2.y - slicePoint1.y);
		
		float strenght = shapeForce.magnitude;
		
		float power = 0;
		
		// The branches read the angle as degrees in -180..180. Downward chords get 0.5–1×
		// strength: at -45°, x = 0.5, so min(1, 1) × strength. Upward chords get 1–1.5×, for
		// example 1.25× at 45°. Exactly 0, ±90 and ±180 use the plain strength.
		if (angle < 0 && angle > -90)
		{
			float x = 1 - ((-angle) / 90);
			
			power = strenght * Mathf.Min(x + 0.5f, 1);
		}
		else if (angle > -180 && angle < -90)
		{
			float x = 1 - ((angle + 180) / 90);
			
			power = strenght * Mathf.Min(x + 0.5f, 1);
		}
		else if (angle < 180 && angle > 90)
		{
			float x = 1 - ((angle - 90) / 90);
			
			power = strenght * (1f + (x * 0.5f));
		}
		else if (angle < 90 && angle > 0)
		{
			float x = angle / 90;
			
			power = strenght * (1f + (x * 0.5f));
		}
		else
		{
			power = strenght;
		}
		
		// At least 5, so short or weak cuts still spray.
		power = Mathf.Max(power, 5);
		
		
		if (slicePoint1.x < slicePoint2.x)
		{
			angle += 25;
		}
		else
		{
			angle -= 25;
		}
		
		float radAngle = angle * Mathf.Deg2Rad;
		
		Vector2 slashSpeed = new Vector2(Mathf.Cos(radAngle) * power, Mathf.Sin(radAngle) * power);
		
		float distance = Vector2.Distance(slicePoint1, slicePoint2);
		
		// The count grows with chord length. A length of 2 gives 10–20 by chance, but never fewer
		// than 15.
		int particleCount = Mathf.Max((int) (distance * UnityEngine.Random.Range(5f, 10f)), 15);
		
		// Upper bound of each particle's size draw: length / 10, kept within 0.2–0.45. Lifetimes
		// are drawn separately, from 1.5 to 2.25 s.
		float upTime = Mathf.Max(Mathf.Min(distance / 10, 0.45f), 0.2f);
		
		for (int i = 0; i < particleCount; i ++)
		{
			// Circular ease-out places particles closer together toward the chord's end.
			float time = Tweens.CircEaseOut((float)(i + 1) / particleCount);
			
			Vector3 pos = Vector3.Lerp(slicePoint1, slicePoint2, time);
			
			// Depth is spread between the shape face and the piece's z offset.
			pos.z = UnityEngine.Random.Range(shapeFrontZ, shapeFrontZ + removedShapeOffset.z);
			
			slashParticles.Emit(pos, new Vector3(slashSpeed.x * UnityEngine.Random.Range(0.75f, 1.5f), slashSpeed.y * UnityEngine.Random.Range(0.75f, 1.5f), UnityEngine.Random.Range(-0.5f, -1.25f)), UnityEngine.Random.Range(0.1f, upTime), UnityEngine.Random.Range(1.5f, 2.25f), Color32.Lerp(slashParticleColor1, slashParticleColor2, UnityEngine.Random.Range(0f, 1f)));
		}
	}
	
	private void OnScoreUpdated(NewScoreKeeper.NewScore score)
	{
		_starBar.SetBarScore(score.totalScore, true);
	}
	
	/// <summary>
	/// A brief screen flash from 0.6 over 0.1 s, then the hit animation slightly in front of the
	/// point with a random spin, and the hit sound.
	/// </summary>
	private void PlayDamageAnimation(Vector3 position)
	{
		cameraFade.FadeFrom(0.6f, 0.1f);
		
		position.z -= 0.01f;
		
		Transform anim = Instantiate(_assetManager.GetGameObject("Star Hit Anim")).transform;
		
		anim.parent = _boundaryShape.fxContainer;
		
		anim.localPosition = position;
		
		anim.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		
		_soundManager.Play("Star Collide");
	}
	
	/// <summary>
	/// Slides a banner from beyond the top-right corner to the center, then out past the
	/// bottom-left, 0.35 s each way. Reset runs when the banner reaches the center, hidden behind
	/// it. The end of the sequence destroys the banner and calls ReStartGame.
	/// </summary>
	private void PlayRefreshLevelAnimation(float delay = 0f)
	{
		GameObject anim = Instantiate(assetManager.GetGameObject("Level Refresh Anim"));
		
		// An offset of 20% of the banner's size keeps it fully off screen at both ends.
		Vector3 offset = (anim.GetComponent<Renderer>().bounds.size) * 0.2f;
		Vector3 startPosition =new Vector3(Device.orthoScreenWidth * 0.5f + offset.x, Device.orthoScreenHeight * 0.5f + offset.y, -5f);
		
		Vector3 midPosition = new Vector3(0, 0, -5);
		
		Vector3 endPosition = new Vector3(-Device.orthoScreenWidth * 0.5f - offset.x, -Device.orthoScreenHeight * 0.5f - offset.y, -5f);
		
		
		anim.transform.position = startPosition;

		Tweener sringInTween = HOTween.To(anim.transform, 0.35f, new TweenParms().OnStart(OnLevelRefreshAnimationDidStart).Prop("position", midPosition).Ease(Ease.Linear).OnComplete(Reset));
		
		Tweener springOutTween = HOTween.To(anim.transform, 0.35f, new TweenParms().Prop("position", endPosition).Ease(Ease.Linear));
		
		Sequence seq = new Sequence(new SequenceParms().OnComplete(OnLevelRefreshAnimationDidFinish, anim));
		
		seq.AppendInterval(delay);
		
		seq.Append(sringInTween);
		
		seq.Append(springOutTween);
		
		seq.Play();
	}
	
	private void OnLevelRefreshAnimationDidStart()
	{
		_soundManager.Play("Level Refresh");
	}
	
	private void OnLevelRefreshAnimationDidFinish(TweenEvent data)
	{
		// The banner was passed as the sequence's OnComplete parameter.
		GameObject anim = (GameObject) ((object[]) data.parms)[0];
		
		Destroy(anim);
		
		ReStartGame();
	}
	
	/// <summary>
	/// The popup opens 1.5 s later in real time, while speed tweens back to 1.
	/// </summary>
	private void OnLevelCompleteAnimationDidFinish()
	{
		StartCoroutine(ShowLevelCompletePopup(_scoreKeeper, 1.5f));
		
		SetGameSpeed(1, 0.25f);
	}
	
	/// <summary>
	/// The background shakes at half the shape's magnitude.
	/// </summary>
	public void Shake(float magnitude, float time, bool shakeBackground = false, float maxMagnitudeTime = 0, bool useUnsacledTime = false)
	{
		_boundaryShape.Shake(magnitude, time, maxMagnitudeTime, useUnsacledTime);
		
		if (shakeBackground)
		{
			_bg.Shake(magnitude * 0.5f, time, maxMagnitudeTime, useUnsacledTime);
		}
	}
	
	/// <summary>
	/// Plays the energy pickup animation from 1.25 units above the energy button down to it.
	/// </summary>
	private void UseCollectedEnergy()
	{
		CollectedEnergyUse anim = Instantiate(assetManager.GetGameObject("Collected Energy Use")).GetComponent<CollectedEnergyUse>();
		
		Vector3 energyPosition = _gameBoard.energyButton.transform.position;
		
		Vector3 startPosition = energyPosition;
		
		startPosition.y += 1.25f;
		
		anim.Init(startPosition, energyPosition, 1.2f, 0, null, null, null);
	}
	
	/// <summary>
	/// Applies the speed to Unity's time: timeScale = speed and fixedDeltaTime = 0.016 × speed, so
	/// 0.3 gives 0.3 and 0.0048. An equal value returns early.
	/// </summary>
	public void SetGameSpeed(float newSpeed)
	{
		if (newSpeed == _gameSpeed)
		{
			return;
		}
		
		_gameSpeed = newSpeed;
		
		Time.fixedDeltaTime = ORIGINAL_FIXED_DELTA * _gameSpeed;
		
		Time.timeScale = ORIGINAL_TIME_SCALE * _gameSpeed;
	}
	
	/// <summary>
	/// Tweens the gameSpeed property, so each step is applied through SetGameSpeed. The tween is
	/// tagged with the game tween id, so Pause halts it and Reset kills it.
	/// </summary>
	public void SetGameSpeed(float newSpeed, float time)
	{
		HOTween.To(this, time, new TweenParms().
		           IntId(Config.tweenIdGame)
		           .Prop("gameSpeed", newSpeed));
	}
	
	/// <summary>
	/// Updates the counter only on a change. It needs slashCounter, which exists only when
	/// targetSlashCount was above 0 at build time.
	/// </summary>
	private void SetRemainingSlashCount(int slashCount, bool withAnimation = true)
	{
		if (_remainingSlashCount == slashCount)
		{
			return;
		}
		
		_remainingSlashCount = slashCount;
		
		slashCounter.SetSlash(slashCount, withAnimation);
	}
	
	/// <summary>
	/// The trail style follows the slash type.
	/// </summary>
	private void SetSlashType(SlashType type)
	{
		if (_slashType == type)
		{
			return;
		}
		
		_slashType = type;
		
		slashTrail.SetSlashType(type);
	}
	
	void OnPowerComboStart()
	{
		SetSlashType(SlashType.PowerSlash);
	}
	
	void OnPowerComboEnd()
	{
		if (_powerUpCtrl.activeBooster == BoosterType.PowerSlash)
		{
			return;
		}
		
		SetSlashType(defaultSlashType);
	}
	
	/// <summary>
	/// Counts explodable stars; the event fires only when the count changes.
	/// </summary>
	private void UpdateStarCount()
	{
		int newCount = 0;
		
		foreach (Star star in _stars)
		{
			if (star.explodable)
			{
				++newCount;
			}
		}
		
		if (_explodableStarCount != newCount)
		{
			_explodableStarCount = newCount;
			
			EventManager.ExplodableStarCountChanged();
		}
	}
	
	private void UpdateIronEdgeCount()
	{
		UpdateIronObjectCount();
	}
	
	private void UpdateObstacleCount()
	{
		UpdateIronObjectCount();
	}
	
	/// <summary>
	/// Iron objects are all iron edges plus the iron and flat-iron obstacles, so 2 edges and 1 iron
	/// obstacle give 3.
	/// </summary>
	private void UpdateIronObjectCount()
	{
		int newCount = ironEdges.Count;
		
		foreach (Obstacle obstacle in obstacles)
		{
			ObstacleType type = obstacle.type;
			
			if (type == ObstacleType.Iron || type == ObstacleType.FlatIron)
			{
				++newCount;
			}
		}
		
		
		if (_ironObjectCount != newCount)
		{
			_ironObjectCount = newCount;
			
			EventManager.IronObjectCountChanged();
		}
	}
	
	
	/// <summary>
	/// May show a full-screen ad first unless screen recording is on, then opens the pause popup.
	/// </summary>
	private void OnPauseButtonPressed()
	{
		if (dataManager.IsFullscreenAdEnabled && !UReplayKit.IsRecording)
		{
			Yodo1SDK.ShowFullScreenAds();
		}
		ShowPausePopup();
	}
	
	/// <summary>
	/// Stop's slow-down is scaled by game speed (1.5 s at speed 1, 0.75 s at 0.5), while the popup
	/// wait is 1.5 s in real time.
	/// </summary>
	private void ShowExtraSlashPopup()
	{
		if (isHelperPopupOpen)
		{
			return;
		}
		
		isHelperPopupOpen = true;
		
		float delay = 1.5f;
		
		Stop(delay * _gameSpeed);
		
		StartCoroutine(ShowExtraSlashBuyPopup(delay));
	}

	private void ShowSaveMePopup(SaveMe.SaveMeOfferReason offerReason)
	{
		if (isHelperPopupOpen)
		{
			return;
		}
		
		isHelperPopupOpen = true;
		
		float delay = 1.5f;
		
		Stop(delay * _gameSpeed);
		
		StartCoroutine(ShowSaveMePopup(offerReason, delay));
	}
	
	private void ShowExtraEnergyPopup()
	{
		if (isHelperPopupOpen)
		{
			return;
		}
		
		isHelperPopupOpen = true;
		
		StartCoroutine(ShowExtraEnergyBuyPopup(1.5f));
	}
	
	IEnumerator ShowExtraSlashBuyPopup(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		Popup popup = PopupManager.CreateExtraSlashBuyPopup(this);
		
		popup.Show(true, true);
	}
	
	IEnumerator ShowExtraEnergyBuyPopup(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		Popup popup = PopupManager.CreateOutOfEnergyPopup(this,"InGame");
		
		popup.Show(true, true);
	}
	
	IEnumerator ShowLevelCompletePopup(NewScoreKeeper scoreKeeper, float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		Popup popup = PopupManager.CreateLevelCompletePopup(this, scoreKeeper);
		
		popup.Show(true, true);
	}
	
	/// <summary>
	/// Owned save-me items open the revive popup; with none, the shop pack offer opens instead.
	/// </summary>
	IEnumerator ShowSaveMePopup(SaveMe.SaveMeOfferReason offerReason, float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

		var itemVO= CNShopDataManager.Instance.GetPackageItemWithName(PackName.SaveMePack);

		Popup popup = null;
		if(dataManager.userData.inGameItems["SaveMe"].count>0){
			popup = PopupManager.CreateSaveMePopupAndroid(this, offerReason);
		}else{
			popup = PopupManager.CreateShopPackagePopup(itemVO, this);
		}
		
		popup.Show(true, true);
	}

	
	private void ShowPausePopup(bool withAnimation = true)
	{
		Popup popup = PopupManager.CreatePausePopup(_level, this);
		
		popup.Show(withAnimation, withAnimation);
	}
	
	IEnumerator ShowBossBoosterHelperPopup(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		Popup popup = PopupManager.CreateBossBoosterHelperPopup(this);
		
		popup.Show(true, true);
	}
	
	
	/// <summary>
	/// Any popup pauses the game, one retain per show, and points touch input at the main camera
	/// only.
	/// </summary>
	private void OnPopupLayerVisible()
	{
		Pause();
		
		easyTouch.touchCameras.Clear();
		
		EasyTouch.AddCamera(Camera.main);
	}
	
	/// <summary>
	/// Resumes unless the game is over, keeping input off when a tutorial is pending, then restores
	/// the saved touch cameras.
	/// </summary>
	private void OnPopupLayerInvisible()
	{
		if (status != GameStatus.GameOver)
		{
			Resume(!_keepInteractionDisabledAfterPopupInvisible);
		}
		
		_keepInteractionDisabledAfterPopupInvisible = false;
		
		isHelperPopupOpen = false;
		
		
		List<ECamera> touchCameras = easyTouch.touchCameras;
		
		touchCameras.Clear();
		
		foreach (ECamera cam in defaultTouchCameras)
		{
			touchCameras.Add(cam);
		}
	}
	
	/// <summary>
	/// Counts revives in user data. The first three are reported as free and later ones as paid.
	/// UseSaveMe runs when the popup closes.
	/// </summary>
	public void OnSaveMeUsedOnHelperPopup(Popup popup)
	{
		int saveMeTimes = dataManager.userData.GetInt("SaveMeTimes");

		dataManager.userData.SetInt("SaveMeTimes", ++saveMeTimes, false);
		if (saveMeTimes <= 3)
		{
			Yodo1SDK.CustomEvent("Revive_Free", null);
		}
		else
		{
			Yodo1SDK.CustomEvent("Revive_Paid_Times", null);
		}

		Debug.Log("OnSaveMeUsedOnHelperPopup");
		popup.SetCloseCallBack(gameObject, "UseSaveMe");
	}
	
	/// <summary>
	/// Declining the revive fails the level on close when energy is available. Otherwise the game
	/// ends and the out-of-energy popup is chained.
	/// </summary>
	public void OnSaveMeDismissedOnHelperPopup(Popup popup)
	{ 
		if (energyItem.count >= 0 || dataManager.userData.hasInfiniteEnergy)
		{
			popup.SetCloseCallBack(gameObject, "LevelFailedBySaveMeHelperPopup");
		}
		else
		{
			GameOver(true);
			
			popup.SetNextPopup(PopupManager.CreateOutOfEnergyPopup(this,"InGame"), true);
		}
	}
	
	/// <summary>
	/// The purchase applies on close, through the booster controller's method called by name.
	/// </summary>
	public void OnExtraSlashPurchasedOnHelperPopup(Popup popup)
	{
		popup.SetCloseCallBack(_boosterCtrl.gameObject, "UseExtraSlashBooster");
	}
	
	public void OnExtraSlashDismissedOnHelperPopup(Popup popup)
	{
		popup.SetCloseCallBack(gameObject, "LevelFailedByExtraSlashHelperPopup");
	}
	
	/// <summary>
	/// Fails with no extra delay, since the popup already took time.
	/// </summary>
	private void LevelFailedBySaveMeHelperPopup()
	{
		LevelFailed(true, 0);
	}
	
	private void LevelFailedByExtraSlashHelperPopup()
	{
		LevelFailed(false, 0);
	}
	
	public void GoBackToMap(bool openNewLevel = false)
	{
		GoBackToMap(level, openNewLevel, false);
	}
	
	/// <summary>
	/// Stops screen recording before loading the map, with the reason chosen from levelCompleted.
	/// </summary>
	public void GoBackToMap(int levelToShow, bool openNewLevel, bool levelCompleted)
	{
		if (UReplayKit.IsRecording)
		{
			UReplayKit.StopRecording();
		}
		
		SceneController.LoadMap(levelToShow, openNewLevel, levelCompleted ? MapMenu.ShowReason.OnLevelCompleted : MapMenu.ShowReason.OnLevelFailed);
	}
	
	
	/// <summary>
	/// Cloud and smoke bomb tutorials pause play. OnTutorialComplete resumes those, and starts play
	/// after booster tutorials.
	/// </summary>
	private void OnTutorialStart(string tutorialName)
	{
		_isTutorialEnabled = true;

		if (tutorialName == Tutorial.TUTORIAL_CLOUD || tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB)
		{
			Pause();
		}
	}
	
	private void OnTutorialComplete(string tutorialName)
	{
		_isTutorialEnabled = false;

		if (Tutorial.IsBoosterTutorial(tutorialName))
		{
			StartGameWithPreboosterCheck();
		}
		
		else if (tutorialName == Tutorial.TUTORIAL_CLOUD || tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB)
		{
			Resume();
		}
	}
	
	/// <summary>
	/// Non-slash steps block slashing until OnTutorialActionEnd. Pointer steps get their target
	/// from the HUD: the bar's ribbon, the life bar, or the slash counter.
	/// </summary>
	private void OnTutorialActionReady(TutorialAction action)
	{
		string actionName = action.name;
		
		TutorialAction.TutorialActionType type = action.type;
		
		if (type != TutorialAction.TutorialActionType.Slash)
		{
			SetTouchesEnabled(false);
		}
		
		if (actionName == "SlashPointRibbon")
		{
			((TutorialPointAction) action).SetProperties(bambooBar.ribbonPosition, 1.5f);
		}
		
		else if (actionName == "RetryTimeRibbon")
		{
			((TutorialPointAction)action).SetProperties(gameBoard.lifeBar.transform.position, 1.5f);
		}

        else if (actionName == "NinjaPointSlashCounter")
		{
			((TutorialPointAction) action).SetProperties(GetSlashCounterCenter(), 1.5f);
		}
	}
	
	private void OnTutorialActionEnd(TutorialAction action)
	{
		if (action.type != TutorialAction.TutorialActionType.Slash)
		{
			SetTouchesEnabled(true);
		}
	}
	

	/// <summary>
	/// Resets slice timing and power, so the next crossing opens a new one-second window.
	/// </summary>
	private void ClearCurrentSliceVariables()
	{
		firstIntOccured = false;
		
		firstIntersectionTime = 0;
		
		sliceTime = 0;
		
		slicePower = 0;
	}
	

	void PlayGameMusic()
	{
		_musicManager.Play(_levelData.settings.gameMode == GameMode.Standard ? "Gameplay" : "Gameplay Boss");
	}
	
	/// <summary>
	/// A point near the slash counter, used as the target for extra-slash effects and tutorial
	/// pointers.
	/// </summary>
	private Vector3 GetSlashCounterCenter()
	{
		Vector3 offset = Vector3.zero;
		
		if (gameMode == GameMode.Standard)
		{
			offset.y = 0.026f;
			
			offset.y = -0.321f;
		}
		else
		{
			offset.x = 0.55f;
		}
		
		return slashCounter.transform.position + offset;
	}

	public void OnPowerUpShowStart()
	{
	}
	
	/// <summary>
	/// Second half of the wait started in StartGameWithPreboosterCheck; makes the game playable at
	/// once.
	/// </summary>
	public void OnPowerUpShowEnd()
	{
		if (isGameWaitPreBoostersForStart)
		{
			isGameWaitPreBoostersForStart = false;
			
			StartCoroutine(SetGameAsPlayable(0f));
		}
	}
	
	
	/// <summary>
	/// Sends level stats and saves statistics. Runs on app pause and on destroy.
	/// </summary>
	private void DoStatisticsJobs()
	{
		_levelStats.SendStatistics();
		
		dataManager.SetStatisticsData(true);
	}
	
	/// <summary>
	/// Going to the background opens the pause popup without animation, unless the game is already
	/// paused, an ad is open, or a popup is showing.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (!_isPaused && !isAdOpen && popupCtrl.visiblePopupCount == 0)
			{
				ShowPausePopup(false);
			}
			
			if (!isAdOpen)
			{
				DoStatisticsJobs();
			}
		}
	}
	
	void OnRewardedVideoStart()
	{
		_musicManager.Mute();
	}
	
	void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus)
	{
		_musicManager.UnMute();
	}
	
	private void OnPhysicalBackButtonPressed()
	{
		if (!_isPaused && _gameBoard.isPauseButtonActive)
		{
			ShowPausePopup();
		}
	}
	
	void OnUserChanged(string playerId, UserData userData)
	{
	}
	
	/// <summary>
	/// Subscribes to game, ad and touch events. UnregisterEvents removes them on disable and on
	/// destroy.
	/// </summary>
	void OnEnable()
	{
		EventManager.OnUserChanged += OnUserChanged;
		
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		
		EventManager.OnPowerComboStart += OnPowerComboStart;
		EventManager.OnPowerComboEnd += OnPowerComboEnd;
		
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
		EventManager.OnTutorialActionReady += OnTutorialActionReady;
		EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
		EventManager.OnBoosterUsed += OnBoosterUsed;
		EventManager.OnBonusUsed += OnBonusUsed;
		EventManager.OnGameLateReset += OnGameLateReset;
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnLevelEnd += OnLevelEnd;
        EventManager.OnGameStart -= OnGameStart;
		
		
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		
		AdManager.OnRewardedVideoStart += OnRewardedVideoStart;
		AdManager.OnRewardedVideoDidFinish += OnRewardedVideoDidFinish;
		
		
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
	}
	
	void OnDisable()
	{
		UnregisterEvents();
	}
	
	/// <summary>
	/// Restores normal time scale and music pitch, since both are global and outlive this scene.
	/// </summary>
	void OnDestroy()
	{
		gameSpeed = 1;
		
		_musicManager.SetPitch(1, 0);
		
		DoStatisticsJobs();
		
		UnregisterEvents();
	
		Dispose();
	}
	
	/// <summary>
	/// Removing a handler that is not subscribed does nothing for C# events, so this can safely run
	/// from both OnDisable and OnDestroy.
	/// </summary>
	private void UnregisterEvents()
	{
		EventManager.OnUserChanged -= OnUserChanged;
		
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		
		EventManager.OnPowerComboStart -= OnPowerComboStart;
		EventManager.OnPowerComboEnd -= OnPowerComboEnd;
		
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
		EventManager.OnTutorialActionReady -= OnTutorialActionReady;
		EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
		EventManager.OnGamePause -= OnGamePause;
        EventManager.OnLevelEnd -= OnLevelEnd;
		EventManager.OnGameLateReset -= OnGameLateReset;
		EventManager.OnBoosterUsed -= OnBoosterUsed;
		EventManager.OnBonusUsed -= OnBonusUsed;
		EventManager.OnGameStart -= OnGameStart;
		
		
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		
		AdManager.OnRewardedVideoStart -= OnRewardedVideoStart;
		AdManager.OnRewardedVideoDidFinish -= OnRewardedVideoDidFinish;
		
		
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
	}
	
	/// <summary>
	/// Retries allowed per visit to the level. InitRetryCell replaces this default with the data
	/// manager's value.
	/// </summary>
	protected int retryTimeMax = 3;
	protected int retryTime = 0;
	
	private CNLifeBar lifeBar;
	
	/// <summary>
	/// The last object clanked against and how many repeat hits in a row it has taken; these feed
	/// GetSameIronCollect.
	/// </summary>
	private Obstacle oldObtacle;
	
	private IronEdge oldIronEdge;
	
	private int sameCollideTimes;
	
	private bool isBoosterUsed;
	
	
	/// <summary>
	/// Reads the retry limit, zeroes the count, and takes the board's life bar when a board exists.
	/// </summary>
	private void InitRetryCell()
	{
		 retryTimeMax = dataManager.levelRetryCount;
		
		retryTime = 0;
		
		if (_gameBoard != null)
		{
			lifeBar = _gameBoard.lifeBar;
		}
	}
	
	private void ShowRetryEffect()
	{
	}
	
	/// <summary>
	/// Invoke finds ShowMissionFail by name, so that method must keep its name.
	/// </summary>
	private void DelayShowMissionFail(float actionDelay = 1.5f)
	{
		Invoke("ShowMissionFail",actionDelay);
	}
	// 成为炮灰之后打开提示界面
    private void ShowMissionFail()
    {
        // Reports the failed level with its level and star count, then shows the failed popup and
        // an interstitial.
        Dictionary<string,string> eventData = new  Dictionary<string, string> ();
        eventData.Add("LevelData","L_"+level+"_S_"+totalStars);
        if (this.levelMode==LevelMode.Normal)
        {
            Yodo1SDK.EventFailLevel("Panda_Level_"+this.level, "User Fail");
            Yodo1SDK.CustomEvent("Panda_Level_Completed",eventData);
        }
        else
        {
            Yodo1SDK.EventFailLevel("Master_Level_"+this.level, "User Fail");
            Yodo1SDK.CustomEvent("Master_Level_Completed",eventData);
        }
        
        Popup popup = PopupManager.CreatLevelFailedPopup(this);
		
		popup.Show(true, true);

		KTManager.Instance.ShowInterstitial(KTManager.ShowInterstitialPlace.Faild);
    }
	
	/// <summary>
	/// Clears the static cameras so nothing keeps this scene's cameras after it ends.
	/// </summary>
	private void Dispose()
	{
		cameraOrthographic = null;
		cameraPerspective = null;
		
		bambooBar = null;
		slashCounter = null;
		boss = null;
		bossBar = null;
		
		bossStagePrefab = null;
		bambooBarPrefab = null;
		bambooSlashCounterPrefab = null;
		bossBarPrefab = null;
		bossStagePrefab = null;
		bossSlashCounterPrefab = null;
	}
	/// <summary>
	/// Saved progress read at completion, before this result is stored.
	/// </summary>
	private LevelProgressData oldLevelStatus;
	
	/// <summary>
	/// Recomputed on every read from the current stats, summing the star, time, perfect-slash and
	/// combo parts.
	/// </summary>
	public int totalScore
	{
		get
		{
			int star, time, perfectSlash, bestCombo;
			
			
			Math.CalculateScore(_levelStats.slashCount, _levelStats.levelTime, _levelStats.shapePercentage, _levelStats.maxCombo, _levelSetName, dataManager.currentLevelMode, level, out star, out perfectSlash, out time, out bestCombo);
			
			int score = star + time + perfectSlash + bestCombo;
			
			return score;
		}
	}
	
	public int totalStars
	{
		get
		{
			return Math.CalculateLevelStar(totalScore);
		}
	}
	
	/// <summary>
	/// Dragon breath tutorial: 1.5 s after the boss smokes, time stops and the tutorial starts.
	/// Using the booster unsubscribes both handlers and restores the saved speed.
	/// </summary>
	void OnBossSmokeStart()
	{
		oldGameSpeed = _gameSpeed;
		
		Invoke("DelayStartTutorial", 1.5f);
	}
	
	void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		EventManager.OnBossSmokeStart -= OnBossSmokeStart;
		
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
		
		SetGameSpeed(oldGameSpeed);

	}
	
	void DelayStartTutorial()
	{
		SetGameSpeed(0f, 0f);
		
		_tutorialManager.StartTutorial();
	}
	
	/// <summary>
	/// Energy per star count comes from ad settings, so 2 stars with [1, 2, 3] gives 2. More stars
	/// than entries gives 0.
	/// </summary>
	public int energyRewards
	{
		get
		{
			int numEnergy = 0;
			
			int[] numEnergys = dataManager.adSettings.rewardEnergySet;
			
			if (totalStars <= numEnergys.Length)
			{
				numEnergy = numEnergys[totalStars - 1];
			}
			
			return numEnergy;
		}
	}
	
	
	/// <summary>
	/// Wins the level immediately.
	/// </summary>
	/// <param name="aScore">A score.</param>
	public void SetLevelWin(int aScore=50000)
	{
		dataManager.userData.continuousDieTimes = 0;
		
		if (_status == GameStatus.LevelCompleted)
		{
			return;
		}
		
		
		_status = GameStatus.LevelCompleted;
		
		Stop(1.5f);
		
		SetGameSpeed(0.3f, 0.1f);
		
		GameObject anim = Instantiate(_assetManager.GetGameObject("Level Complete Anim"), Vector3.zero, Quaternion.identity);
		
		anim.GetComponent<LevelCompleteAnimation>().Play(1, this);
		
		
		_musicManager.Stop(1);
		
		if (_levelMode == LevelMode.Ninja)
		{
			_scoreKeeper.AddNinjaScoreFromExtraMoves(targetSlashCount, _remainingSlashCount);
		}

		// Each of the five score parts gets 20% of aScore, rounded up, so 50000 gives 10000 each.
		int _score = Mathf.CeilToInt(aScore * 0.2f);
		NewScoreKeeper.NewScore _newScore;
		_newScore = new NewScoreKeeper.NewScore();
		_newScore.sliceScore = _score;
		_newScore.comboBaseScore = _score;
		_newScore.comboExtraSliceScore = _score;
		_newScore.bonusCatchScore = _score;
		_newScore.lastSliceScore = _score;
		_scoreKeeper.ReplaceInnerScore(_newScore);

		int levelCoinRewards = dataManager.basicSettings.levelCompleteReward * 3;
		
		_levelStats.remaingSlashCount = _remainingSlashCount;

		_levelStats.activeBonusWhenLevelComplete = _powerUpCtrl.activeBonus;

		_levelStats.activeBoosterWhenLevelComplete = _powerUpCtrl.activeBooster;
		
		_levelStats.totalLevelCoinRewards = levelCoinRewards;
		
		dataManager.SetStatisticsData(false);
		

		EventManager.LevelComplete();
		
		dataManager.ChangeInGameItemCount(energyItem, energyItem.count +energyRewards, true);
	}
	
	private void OnEvent_LevelComplete()
	{
		
        Debug.Log (">>>>>>>>>>>>>>LevelCompleted ");
        Dictionary<string,string> eventData = new  Dictionary<string, string> ();
        eventData.Add("level","L_"+level+"_S_"+totalStars);
        if (this.levelMode==LevelMode.Normal)
        {
            Yodo1SDK.EventFinishLevel("Panda_Level_"+this.level);
            Yodo1SDK.CustomEvent("Panda_Level_Completed",eventData);
        }
        else
        {
            Yodo1SDK.EventFinishLevel("Master_Level_"+this.level);
            Yodo1SDK.CustomEvent("Master_Level_Completed",eventData);
		}  
	}


	/// <summary>
	/// With exactly one retry left, a last-chance event fires. Play restarts 0.1 s later without
	/// re-adding the extra bamboo or extra slash pre-boosters.
	/// </summary>
	void OnGameLateReset()
	{
        if (retryTimeMax - retryTime==1)
        {
            EventManager.GameLastChance();
        }
		Invoke("DelayedStartGameWithPreboosterCheck", 0.1f);
	}
	void DelayedStartGameWithPreboosterCheck()
	{
		StartGameWithPreboosterCheck(false);
	}
	void OnGamePause()
	{
	}
	/// <summary>
	/// Pre-boosters bought for this level are cleared when it ends.
	/// </summary>
	void OnLevelEnd()
	{
		dataManager.ClearAllPreBoosterAmount();
	}
	void OnBoosterUsed(BoosterType boosterType)
	{
		isBoosterUsed = true;
	}
	void OnGameStart()
	{
	}
	
}
