/*
 * Drives a vertically scrolling level map: it stacks map pieces, shows level points, roadblocks,
 * chests and timed gifts from the data manager's state, and scrolls the container by drag inertia
 * or by tweens. InitMap must run first to build pieces, scale and scroll bounds; SetMap then
 * computes a set of pending "will" flags and hands off to DoLevelAction. DoLevelAction works as a
 * chain: each branch handles one pending step, and most steps finish in a callback that clears
 * their flag and calls DoLevelAction again, until the last branch enables input, starts the popup
 * queue and marks the map ready. Scroll position, input state and the lists of visible elements
 * are shared by the touch handlers, the per-frame scroll physics and the external events
 * subscribed in OnEnable. User-data changes that arrive before the map is ready, or while the
 * darkness tween runs, are held by a dirty flag and replayed later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using I2.Loc;

/// <summary>
/// Handlers are attached in OnEnable and detached in both OnDisable and OnDestroy, so disabling and
/// re-enabling the component does not subscribe them twice.
/// </summary>
public class Map : MonoBehaviour
{
    /// <summary>
    /// Signature for the two static events below, which fire when an animated locate tween starts
    /// and when it finishes.
    /// </summary>
    public delegate void MapAction();
    public delegate void OnLocateDidFinish();
    /// <summary>
    /// The events are static, so every subscriber hears every Map instance.
    /// </summary>
    public static event MapAction OnMapActionStart;
    public static event MapAction OnMapActionDidFinish;

	public Transform mainContainer;
	public Transform pieceContainer;
	public Transform pointContainer;
	public Transform chestContainer;
	public Transform roadblockContainer;
	public Transform friendsContainer;
    /// <summary>
    /// Indexed by level minus one throughout, so points[0] is level 1; only the first
    /// availablePointCount entries are used and the rest are deactivated.
    /// </summary>
    public List<MapPoint> points;
    public List<MapRoadblock> roadblocks;
    public List<MapChest> chests;
    /// <summary>
    /// Drives the darkness effect; when it is null SetDarkness does nothing.
    /// </summary>
    public CC_GradientRamp gradientRamp;
    public GameObject playerAvatarPrefab;
    public GameObject piecePrefab;
	/// <summary>
	/// InitMap reads one entry per piece it creates, so this list needs at least as many entries as
	/// the piece count used there.
	/// </summary>
	public List<MapPieceItem> mapPieceItems;

    protected DataManager dataManager;
    protected AssetManager _assetManager;
    protected RewardManager rewardManager;
    protected List<MapPiece> pieces = new List<MapPiece>();
	protected MapMenu _mapMenu;
    /// <summary>
    /// Starts at -1 so the first SetScroll always differs from it and loads the pieces around the
    /// start position.
    /// </summary>
    private int currentPieceIndex = -1;
	private int lastFinishedLevel;
	/// <summary>
	/// Treated as 1-based, so its point is points[currentLevel - 1].
	/// </summary>
	private int currentLevel; // the first unfinished level
	protected string _levelSetName;
	protected LevelMode _levelMode;
    /// <summary>
    /// The smaller of the level set's total level count and points.Count, so levels without a point
    /// and points without a level are both excluded.
    /// </summary>
    private int availablePointCount;
    /// <summary>
    /// Filled and emptied by the OnPointVisible and OnPointInvisible callbacks; tinting and input
    /// toggling touch only the elements in these visible lists.
    /// </summary>
    private List<MapPoint> visiblePoints = new List<MapPoint>(20);
    private List<MapRoadblock> visibleRoadblocks = new List<MapRoadblock>();
    private List<MapChest> visibleChests = new List<MapChest>();
    private List<MapGift> gifts = new List<MapGift>();

    /// <summary>
    /// Created on demand when the view reaches the last two pieces and destroyed when it scrolls
    /// back.
    /// </summary>
    private Transform endCloud;
    private float endCloudSpeedFactor = 2f;
    private Vector3 endCloudPosition = new Vector3(0f, 0f, -0.5f);

    /// <summary>
    /// Full camera height in world units; the drag handlers use it to turn pixel movement into
    /// scroll distance.
    /// </summary>
    private float orthoHeight;
	private bool inputEnabled = true;
    private bool scrollEnabled = true;
    private bool isScrollAnimPlaying = false;
    private bool isScrollBack = false;
    private bool isEnterOffsetZone;
    private float scrollBackY;
    /// <summary>
    /// scrollPos is the main container's local y. It runs from scrollMax, left at its default 0
    /// with the first piece in view, down to the negative scrollMin computed in SetScale, plus an
    /// off-screen padding on each side.
    /// </summary>
    private float scrollPos;
    private float scrollMin;
    private float scrollMax;
    private float scrollSpeed;
    private float scrollScale;
    /// <summary>
    /// Ring of recent drag speed samples in pixels per second; the release speed is their average.
    /// </summary>
    private float[] dragDeltaPos;
    private float dragTime;
    private int dragDeltaPosCount = 5;
    private int dragDeltaPosIndex;

    private Vector3 mainContainerPos;
    /// <summary>
    /// These three hold the unscaled tuning values multiplied by the current scale; the padding
    /// ones are 0 when scrolling is off.
    /// </summary>
    private float realPieceHeight;
    private float realScrollOffScreenPadding;
    private float realContentTopPadding;
    private bool isPopupLayerVisible = false;
    private bool isScreenLocked = false;
    /// <summary>
    /// Set when a roadblock unlocks while a popup covers the map, so the point unlock animation
    /// plays once the popup layer hides.
    /// </summary>
    private bool willShowNewLevelUnlockAnim = false;

    /// <summary>
    /// Receiver and method name for a SendMessage call made each time the map becomes ready.
    /// </summary>
    private GameObject readyCallbackReceiver;
    private string readyCallbackMethodName;

    /// <summary>
    /// Each holds the element pressed down; a release only counts if it hits the same element, and
    /// drags clear all of them.
    /// </summary>
    private MapPoint mapPointUnderTouch;
	private MapChest chestUnderTouch;
    private MapGift giftUnderTouch;
    private MapRoadblock roadblockUnderTouch;

    private bool isDarknessAnimPlaying = false;
	private bool isMapReady = false;
    /// <summary>
    /// Marks a user-data change that arrived while the map was not ready or the darkness tween was
    /// running.
    /// </summary>
    private bool isUserLevelStatusDirty = false;

    public float pieceWidth = 7.68f;
	public float pieceHeight = 10.24f;
    public float contentTopPadding = 4f; // padding in fake pixel
    public float scrollFriction = 0.1f;
    public float scrollMaxSpeed = 50f;
    public float scrollOffScreenPadding = 0.25f; // padding in fake pixel
    public float scrollOffScreenFriction = 0.8f;
    public float scrollOffScreenMaxSpeed = 2f;
    public float scrollBackSpeed = 10f;
    public bool showComingSoon = true;

    private List<MapPlayerAvatar> friendsAvatars = new List<MapPlayerAvatar>();

    /// <summary>
    /// Darkness level used in Ninja mode; tint colours are lerped by amount divided by this value,
    /// so at this amount elements take the full ninjaModeDarknessColor.
    /// </summary>
    private float ninjaModeDarknessAmount = 0.93f;
    private Color ninjaModeDarknessColor = new Color(0.57f, 0.76f, 0.83f);

    private int _levelToShow;
    /// <summary>
    /// Pending flag for opening a level or roadblock popup at the end of the DoLevelAction chain;
    /// while it is set, point presses are ignored.
    /// </summary>
    public bool _willOpenLevelPopup = false;
	private bool _willChestUnlocked = false;
	private bool _willLevelUnlocked = false;
    private bool _willLocateRoadblock;
    private string _willUnlockedRoadblockId;
    private string _willLocateRoadblockId;
    /// <summary>
    /// These flags and ids describe the steps still waiting in the DoLevelAction chain; each is
    /// cleared when its step runs.
    /// </summary>
    private bool _willLocateMapPoint = false;
    private string _willAddedTimedRewardId;
    private string _willUnlockedTimedRewardId;
	private bool willChestRewardChangesApply = false;
    private string willGiftRewardCollected = null;
    protected bool _allowPopupAtStart = false;

    /// <summary>
    /// HOTween animates these two fields by name through Prop strings, so renaming them requires
    /// changing those strings.
    /// </summary>
    [NonSerialized] public float _scrollYForAnim = 0f;
    [NonSerialized] public float _darknessAmount = 0f;

    /// <summary>
    /// Holds a single pending locate callback; a new Locate call replaces it.
    /// </summary>
    private OnLocateDidFinish onLocateDidFinish = null;
    private Tweener mapTweener = null;
	/// <summary>
	/// Tells OnMapPointUnlockAnimDidFinish(MapPoint) to open the level start popup after the point
	/// is reached.
	/// </summary>
	private bool openLevelPopupAfterUnlockAnimation = false;

    /// <summary>
    /// Names of coroutines started with StartCoroutine(string); each must call ShowNextPopup when
    /// done, or the queue stops there.
    /// </summary>
    private string[] popQueue = new string[] { "ShowCloudDataPopup", "ShowStartPackPush" };
    /// <summary>
    /// -1 means the queue is idle; any other value is the index of the next coroutine to start.
    /// </summary>
    private int popQueueIndex = -1;

    private string curShowFucntion = string.Empty;

	public AssetManager assetManager { get { return _assetManager; } }
	public string levelSetName { get { return _levelSetName; } }
	public LevelMode levelMode { get { return _levelMode; } }

	/// <summary>
	/// Caches the data manager and reward manager before InitMap or any event handler uses them.
	/// </summary>
	private void Awake()
	{
		dataManager = DataManager.Instance;
		rewardManager = dataManager.rewardManager;
	}

    /// <summary>
    /// Builds the map once; call it before SetMap, since scale, scroll bounds and pieces all come
    /// from here.
    /// </summary>
    public void InitMap(string levelSetName, LevelMode levelMode, AssetManager assetManager, MapMenu mapMenu)
	{
		_levelSetName = levelSetName;
		_levelMode = levelMode;
		_assetManager = assetManager;
        _mapMenu = mapMenu;

        // orthographicSize is half the view height, so doubling gives the full height.
        orthoHeight = Camera.main.orthographicSize * 2;
        mainContainerPos = mainContainer.localPosition;

        // Held as a float so it can take part in the scroll-enabled size comparison below.
        float pieceCount = mapPieceItems.Count;
		/**
		 * hardcode, Orz...
		 */
        Debug.Log(pieceCount);
        // For the two listed application versions, the main level set is capped to fewer pieces
        // and roadblocks from a fixed index onward are hidden.
        switch (Application.version)
        {
            case "1.1.0":
                if (_levelSetName == Level.mainLevelSetName)
                {
                    pieceCount = 13;
                }
                for (int i = 6; i < roadblocks.Count; i++)
                {
                    roadblocks[i].gameObject.SetActive(false);
                }
                break;
            case "1.1.1":
                if (_levelSetName == Level.mainLevelSetName)
                {
                    pieceCount = 15;
                }
                for (int i = 7; i < roadblocks.Count; i++)
                {
                    roadblocks[i].gameObject.SetActive(false);
                }
                break;
        }

        // Pieces are stacked upward one pieceHeight apart, so piece i sits at y = pieceHeight * i
        // inside pieceContainer.
        for (int i = 0; i < pieceCount; i++)
        {
            GameObject pieceGo = Instantiate(piecePrefab);
            pieceGo.name = "Piece " + (i + 1);
            Transform pieceXform = pieceGo.transform;
            pieceXform.parent = pieceContainer;
            pieceXform.localPosition = new Vector3(0f, pieceHeight * i, 0f);

            MapPiece pieceScript = pieceGo.GetComponent<MapPiece>();
			MapPieceItem item = mapPieceItems[i];
			pieceScript.Init(item.spriteNames, item.prefab);
            pieces.Add(pieceScript);
        }

        InitChests();

        // With several pieces the width fills the screen; a single piece is scaled to cover both
        // width and height. For example, a screen 9 units wide over pieceWidth 7.68 gives a scale
        // of about 1.17.
        float scale = pieces.Count > 1 ? Device.orthoScreenWidth / pieceWidth : Mathf.Max(Device.orthoScreenWidth / pieceWidth, Device.orthoScreenHeight / pieceHeight);
        // prevent map pieces from scaling down
        if (scale < 1)
        {
            scale = 1f;
        }
        // check scroll enabled
        scrollEnabled = pieceHeight * pieceCount * scale > Device.orthoScreenHeight + scrollOffScreenPadding + contentTopPadding;

        // scrollEnabled must be known before this call, because SetScale zeroes the real paddings
        // when scrolling is off.
        SetScale(scale);

        if (scrollEnabled)
        {
            // The drag buffer exists only when scrolling is on; every drag handler returns early
            // when it is off, so it is never touched otherwise.
            CreateDeltaPos();
        }
    }

    /// <summary>
    /// Refreshes the last finished and first unfinished level for the current set and mode; run it
    /// before anything that reads them.
    /// </summary>
    private void UpdateLevelVariables()
    {
		lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
		currentLevel = dataManager.GetCurrentLevel(_levelSetName, _levelMode);
    }

    /// <summary>
    /// Public entry that selects the mode and shows the map; a levelToShow larger than the point
    /// count is clamped, and 0 or less shows the current level.
    /// </summary>
    public void SetMap(LevelMode levelMode, int levelToShow, bool allowPopupAtStart)
	{
        this._levelMode = levelMode;
        // For example, 150 levels with 120 points gives 120 usable points.
        availablePointCount = Mathf.Min(dataManager.GetTotalLevelCount(_levelSetName), points.Count);

        UpdateLevelVariables();

        SetMap(Mathf.Min(levelToShow, availablePointCount), allowPopupAtStart, false, 0f);
    }

    /// <summary>
    /// Recomputes every pending step from saved data, refreshes all map elements, then starts the
    /// DoLevelAction chain with input disabled.
    /// </summary>
    private void SetMap(int levelToShow, bool allowPopupAtStart, bool withAnimation, float animationDelay = 0f)
    {
        this._allowPopupAtStart = allowPopupAtStart;
        isMapReady = false;

        // Runs once per session: it records the time of the first map visit, bucketed into
        // 10-second ranges, as a custom event. For example, Time.time 37.4 gives aTime 3 and the
        // label "Time_30-40".
        if (!dataManager.isFirstTimeInMap)
        {
            dataManager.isFirstTimeInMap = true;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Debug.LogWarning("Time.time= " + Time.time);
            int aTime = (int)(Time.time / 10);
            dic.Add("Time", "Time_" + (aTime * 10) + "-" + ((aTime + 1) * 10));
            Debug.LogWarning("Time_" + (aTime * 10) + "-" + ((aTime + 1) * 10));
            Yodo1SDK.CustomEvent("First_Time_In_Map", dic);
        }

        Debug.LogWarning("currentLevel: " + currentLevel + "   levelToShow: " + levelToShow);
        // A non-positive levelToShow means "show the current level".
        _levelToShow = levelToShow <= 0 ? currentLevel : levelToShow;
        Debug.LogWarning("currentLevel: " + currentLevel + "   levelToShow: " + levelToShow);
        // A roadblock locate is queued only when the current level is blocked, the unlock-all
        // setting is off, and the view targets the current level; otherwise the chain locates the
        // point instead.
        bool isCurrentLevelBlocked = IsLevelBlockedByRoadblock(currentLevel);
        bool isLevelUnlocked = IsNewLevelUnlocked() && !isCurrentLevelBlocked;
        _willLocateRoadblock = isCurrentLevelBlocked && !iSlash.Config.ALL_LEVELS_IS_UNLOCKED && currentLevel == _levelToShow;
        _willLocateMapPoint = !_willLocateRoadblock;
        _willChestUnlocked = IsNewChestUnlockedForLevel(lastFinishedLevel);
        _willLevelUnlocked = !_willLocateRoadblock && isLevelUnlocked;

        Debug.Log((isLevelUnlocked || isCurrentLevelBlocked || dataManager.userRetryLevel > 0 || dataManager.userNextLevel > 0) + " " + (!_willChestUnlocked && allowPopupAtStart));
        // A popup opens at the end of the chain only when the caller allows it, no chest unlock is
        // pending, and there is something to show: a new level, a blocking roadblock, or a retry
        // or next level.
        _willOpenLevelPopup = (isLevelUnlocked || isCurrentLevelBlocked || dataManager.userRetryLevel > 0 || dataManager.userNextLevel > 0) && !_willChestUnlocked && allowPopupAtStart;

        // Timed rewards are updated first so the status list read below already reflects the
        // current level progress.
        rewardManager.UpdateTimedLevelRewards(_levelSetName, _levelMode, lastFinishedLevel, currentLevel, availablePointCount);

        Debug.LogWarning(_willLocateRoadblock + " " + _willLocateMapPoint + " " + _willChestUnlocked + " " + _willLevelUnlocked + " " + _willOpenLevelPopup + " " + isLevelUnlocked);

        List<TimedRewardStatusData> timedRewardStatus = dataManager.userData.timedRewardsStatus;
        // If several rewards share a status, the last one in the list wins for that status.
        foreach (TimedRewardStatusData tr in timedRewardStatus)
        {
            TimedRewardStatusData.TimedRewardStatus status = tr.status;
            if (status == TimedRewardStatusData.TimedRewardStatus.New)
            {
                _willAddedTimedRewardId = tr.id;
            }
            else if (status == TimedRewardStatusData.TimedRewardStatus.Unlocked)
            {
                _willUnlockedTimedRewardId = tr.id;
            }
        }

        // All elements are refreshed before the chain runs, so the locate and unlock steps act on
        // up-to-date objects.
        UpdateFriendAvatars();
        UpdateRoadblocks();
        UpdateMapChests(_willChestUnlocked);
        UpdateMapGifts();
        // When a new level is pending, or the current level is blocked, the last unlocked point is
        // drawn as locked so its unlock animation can play later.
        UpdateMapPoints(_willLevelUnlocked || isCurrentLevelBlocked);

		// Forces rendering of points within 12 levels of the raw levelToShow argument; for
		// example, levelToShow 5 gives indices 0 to 17, and -1 gives 0 to 11.
		int minIndex = Mathf.Max(0, levelToShow - 12);
		int maxIndex = Mathf.Min(levelToShow + 12, availablePointCount - 1);
        for (int i = minIndex; i <= maxIndex; i++)
		{
			points[i].ForceRender();
		}

        SetDarkness(_levelMode == LevelMode.Ninja ? ninjaModeDarknessAmount : 0f, withAnimation);
        // Input stays off while the chain runs; the final branch of DoLevelAction or a popup close
        // turns it back on.
        SetInputEnabled(false);
        ShowAppleReview();
        DoLevelAction(withAnimation, animationDelay);
    }

    /// <summary>
    /// Runs the highest-priority pending step: chest unlock, new gift, point locate, gift unlock,
    /// roadblock locate, level unlock, start popup, and finally the idle state. Each step's
    /// callback clears its flag and usually calls back here, so repeated calls work through the
    /// list in that order.
    /// </summary>
    private void DoLevelAction(bool withAnimation = true, float animationDelay = 0f)
    {
        if (_willChestUnlocked)
		{
			MapChest chest = FindMapChest(lastFinishedLevel);
            // Scrolls to the chest for the level just finished; OnMapChestLocated then plays its
            // opening.
            Locate(chest.transform.localPosition.y, OnMapChestLocated, withAnimation, animationDelay, 10f);
		}
        else if (_willAddedTimedRewardId != null)
        {
            LocateAndAddGift();
        }
		else if (_willLocateMapPoint)
		{
			// _levelToShow is 1-based, so it must be at least 1 here.
			MapPoint point = points[_levelToShow - 1];
			if (point != null)
			{
                Locate(point.transform.localPosition.y, OnMapPointLocated, withAnimation, animationDelay, 10f);
            }
		}
        else if (_willUnlockedTimedRewardId != null)
        {
            UnlockWaitingGift();
        }
        else if (_willLocateRoadblock)
		{
            // Finds the roadblock in front of the level being shown and scrolls to it; when it is
            // missing, only a warning is logged and the chain stops here.
            string roadblockId = BlockingRoadblockId(_levelToShow);
            Debug.LogWarning(roadblockId);
            MapRoadblock roadblock = FindRoadblock(roadblockId);
            if (roadblock != null)
            {
                Locate(roadblock.transform.localPosition.y, OnRoadblockLocated, withAnimation, animationDelay, 10f);
            }
            else 
            {
                Debug.LogWarning("roadblock==null");
            }
        }
        else if (_willLevelUnlocked)
        {
            // Plays the unlock animation on the current level's point after a quarter second.
            MapPoint newPoint = points[currentLevel - 1];
            if (newPoint != null)
            {
                StartCoroutine(ShowPointUnlockAnim(newPoint, 0.25f));
            }
        }
        else if (_willOpenLevelPopup && _levelToShow > 0)
		{
            // Opens the level start popup, or the roadblock popup when a roadblock still blocks
            // that level.
            if (!IsLevelBlockedByRoadblock(_levelToShow)) 
            {
                StartCoroutine(ShowLevelStartPopup(_levelToShow, false, 0.25f));
            }
            else 
            {
                MapRoadblock roadblock = FindRoadblock(BlockingRoadblockId(_levelToShow));
                if (roadblock != null)
                {
                    StartCoroutine(ShowRoadblockPopup(roadblock.roadblockId, 0.25f));
                }
            }
		}
		else
		{
            // When scene arguments are present they must contain an "open_new_level" boolean, or
            // the cast throws.
            bool open_new_level = SceneController.sceneArguments != null ? (bool)SceneController.sceneArguments["open_new_level"] : false;
            if (!isScreenLocked && !isPopupLayerVisible && !open_new_level)
            {
                // Input and the popup queue are resumed only when neither the screen lock nor a
                // popup is active and the scene did not ask to open a new level.
                SetInputEnabled(true);
                StartPopupQueue();
            }
			// The map is marked ready here even when input stays off.
			OnMapReady();
		}
	}

    /// <summary>
    /// Refreshes elements in place after a data change without moving the view or starting the
    /// chain.
    /// </summary>
    private void UpdateMap()
    {
        UpdateRoadblocks();
        UpdateMapChests(_willChestUnlocked);
        UpdateMapGifts();
        UpdateMapPoints(IsLevelBlockedByRoadblock(currentLevel));
        SetDarkness(_levelMode == LevelMode.Ninja ? ninjaModeDarknessAmount : 0f, false);
    }

	public void SetMapReadyCallback(GameObject receiverObject, string methodName)
	{
		readyCallbackReceiver = receiverObject;
		readyCallbackMethodName = methodName;
	}

    /// <summary>
    /// Initialises every usable point. With currentLevel 10, points 0 to 9 are unlocked and point 9
    /// is marked current; with showLastUnlockedPointAsLocked, only 0 to 8 are unlocked and no point
    /// is marked current. The unlock-all setting unlocks every point.
    /// </summary>
    protected virtual void UpdateMapPoints(bool showLastUnlockedPointAsLocked = false)
    {
		LevelData[] levels = dataManager.GetLevels(_levelSetName);
		List<LevelProgressData> progress = dataManager.GetUserLevelsProgress(_levelSetName, _levelMode);
		int progressCount = progress == null ? 0 : progress.Count;
		bool allUnlocked = iSlash.Config.ALL_LEVELS_IS_UNLOCKED;
        for (int i = 0; i < availablePointCount; i++)
        {
            bool isUnlocked = showLastUnlockedPointAsLocked ? i < currentLevel - 1 : i < currentLevel;
            LevelData level = levels[i];
            // Levels without a boss pass a boss type of 0.
            BossType bossType = level.boss == null ? 0 : level.boss.type;
            if (isUnlocked || allUnlocked)
            {
                // Stars come from saved progress when it covers this index, otherwise 0.
                points[i].Init(this, true, (!showLastUnlockedPointAsLocked && i == currentLevel - 1), bossType, i < progressCount ? progress[i].stars : 0);
            }
            else
            {
				points[i].Init(this, false, false, bossType, 0);
            }
        }

        // disable the rest
        if (availablePointCount < points.Count)
        {
            for (int i = availablePointCount; i < points.Count; i++)
            {
                points[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Applies only a changed scale; scrollScale starts at 0, so the first call always runs.
    /// </summary>
    private void SetScale(float scale)
    {
        if (scrollScale != scale)
        {
            scrollScale = scale;

            for (int i = 0; i < pieces.Count; i++)
            {
                // Resets piece positions to the unscaled grid; the container scale below handles
                // the size.
                pieces[i].transform.localPosition = new Vector3(0f, pieceHeight * i, 0f);
            }

            mainContainer.localScale = new Vector3(scale, scale, 1f);
            realPieceHeight = pieceHeight * scale;
            realScrollOffScreenPadding = scrollEnabled ? scrollOffScreenPadding * scale : 0f;
            realContentTopPadding = scrollEnabled ? contentTopPadding * scale : 0f;

            // calculate displayable area
            float halfOrthoHeight = Camera.main.orthographicSize / scale;
            float halfPieceHeight = pieceHeight * 0.5f;
            // All four content containers get the same y so pieces, points, roadblocks and chests
            // stay aligned. For example, orthographic size 5, scale 1, pieceHeight 10.24 and
            // padding 0.25 give 5.12 - 5 - 0.25 = -0.13.
            float containerY = halfPieceHeight - halfOrthoHeight - realScrollOffScreenPadding;
            Vector3 pointContainerPosition = pointContainer.localPosition;
            Vector3 pieceContainerPosition = pieceContainer.localPosition;
            Vector3 roadblockContainerPosition = roadblockContainer.localPosition;
            Vector3 chestContainerPosition = chestContainer.localPosition;
            pointContainerPosition.y = pieceContainerPosition.y = roadblockContainerPosition.y = chestContainerPosition.y = containerY;
            pointContainer.localPosition = pointContainerPosition;
            pieceContainer.localPosition = pieceContainerPosition;
            roadblockContainer.localPosition = roadblockContainerPosition;
            chestContainer.localPosition = chestContainerPosition;

            // calculate scrollable boundaries
            scrollMin = -realPieceHeight * (pieces.Count - 1) - (halfPieceHeight - halfOrthoHeight) * 2 + realScrollOffScreenPadding * 2;
            scrollMin += realContentTopPadding;
        }
    }

	/// <summary>
	/// Does nothing if the mode is unchanged; otherwise it stops all scrolling, including
	/// snap-back, and reloads the map with animation around the current level.
	/// </summary>
	public void ChangeLevelMode(LevelMode mode)
	{
		if (_levelMode == mode)
			return;
		_levelMode = mode;

        UpdateLevelVariables();

        SetInputEnabled(false);
        StopScroll(true);
		SetMap(currentLevel, false, true, 0.5f);
    }

    /// <summary>
    /// Skips when there is no ramp or the amount is already set, so repeated calls do not restart
    /// the tween.
    /// </summary>
    private void SetDarkness(float amount, bool withAnimation = true)
    {
        if (gradientRamp == null || amount == gradientRamp.amount)
            return;

        bool visible = amount > 0f;

        if (withAnimation)
        {
            gradientRamp.enabled = true;
            // Tweens _darknessAmount over 2 seconds; every update pushes the value to the ramp and
            // the tints of visible elements.
            HOTween.To(this, 2f, new TweenParms()
                       .Prop("_darknessAmount", amount)
                       .OnUpdate(OnDarknessAnimUpdate)
                       .OnComplete(OnDarknessAnimDidFinish));

            // When darkening, the pieces switch mode one second into the tween; when brightening,
            // they switch at once.
            float delay = visible ? 1f : 0f;
            SetMapPieceDarknessMode(visible, true, 0.5f, delay);
            // While this is set, newly visible elements skip their own tint, since each tween
            // update recolours them.
            isDarknessAnimPlaying = true;
        }
        else
        {
            // The immediate path sets the value, turns the ramp on only for a positive amount, and
            // updates tints and pieces in one step.
            _darknessAmount = amount;
            gradientRamp.enabled = visible;
            SetDarknessAmount(amount);
            SetMapPieceDarknessMode(visible, false, 0f, 0f);
        }
    }

    private void OnDarknessAnimUpdate()
    {
        SetDarknessAmount(_darknessAmount);
    }

    /// <summary>
    /// The ramp is turned off only when fully faded out; any user update held during the tween is
    /// applied now if the map is ready.
    /// </summary>
    private void OnDarknessAnimDidFinish()
    {
        if (_darknessAmount == 0f)
            gradientRamp.enabled = false;

        isDarknessAnimPlaying = false;

        if (isMapReady)
            CheckUserDataUpdates();
    }

    /// <summary>
    /// Sets the ramp amount and tints visible points, roadblocks and chests between white and the
    /// Ninja colour; for example, 0.465 over 0.93 gives the colour halfway between them.
    /// </summary>
    private void SetDarknessAmount(float amount)
    {
        gradientRamp.amount = amount;
        Color pointColor = Color.Lerp(Color.white, ninjaModeDarknessColor, amount / ninjaModeDarknessAmount);
        foreach (MapPoint p in visiblePoints)
        {
            p.color = pointColor;
        }
        foreach (MapRoadblock roadblock in visibleRoadblocks)
        {
            roadblock.color = pointColor;
        }
        foreach (MapChest c in visibleChests)
        {
            c.color = pointColor;
        }
    }

    private void SetMapPieceDarknessMode(bool enabled, bool withAnimation, float time, float delay = 0f)
    {
        foreach (MapPiece piece in pieces)
        {
            piece.SetDarknessMode(enabled, withAnimation, time, delay);
        }
    }

	/// <summary>
	/// Two phases run here: inertia after a drag release, then an eased snap-back when inertia ends
	/// outside the bounds.
	/// </summary>
	private void Update()
    {
        if (!scrollEnabled)
            return;

        if (isScrollAnimPlaying)
        {
            float absSpeed = Mathf.Abs(scrollSpeed);

            if (absSpeed > 0.01f)
            {
                // Moves by speed times frame time; SetScroll below trims the result to the bounds
                // plus padding.
                float newScrollY = scrollPos + scrollSpeed * Time.deltaTime;

                if (!isEnterOffsetZone)
                {
                    // On the first crossing of a bound, scrollPos is pinned to that bound and the
                    // off-screen zone is marked as entered, so the stronger friction below applies
                    // from then on.
                    if (newScrollY > scrollMax || newScrollY < scrollMin)
                    {
                        scrollPos = newScrollY > scrollMax ? scrollMax : scrollMin;
                        scrollSpeed = Mathf.Min(scrollOffScreenMaxSpeed, scrollSpeed);
                        isEnterOffsetZone = true;
                    }
                    else
                    {
                        // Friction is per frame: with 0.1, a speed of 20 becomes 18 and then 16.2.
                        scrollSpeed *= 1f - scrollFriction;
                    }
                }
                else
                {
                    if (newScrollY == scrollMax + scrollOffScreenPadding || newScrollY == scrollMin - scrollOffScreenPadding)
                    {
                        scrollSpeed = 0f;
                    }
                    else if (newScrollY > scrollMax || newScrollY < scrollMin)
                    {
                        // Beyond a bound, each frame keeps only 20% of the speed with the default
                        // friction of 0.8, so the overshoot stops quickly.
                        scrollSpeed *= 1f - scrollOffScreenFriction;
                    }
                }

                SetScroll(newScrollY, true);
            }
            else
            {
                // check back boundary collision
                if (scrollPos > scrollMax || scrollPos < scrollMin)
                {
                    if (scrollPos > scrollMax)
                        scrollBackY = scrollMax;
                    else
                        scrollBackY = scrollMin;
                    isScrollBack = true;
                    scrollSpeed = 0f;
                }
				isScrollAnimPlaying = false;
            }
        }
        else if (isScrollBack)
        {
            // Each frame covers 1/scrollBackSpeed of the remaining distance, 10% by default; for
            // example, a 0.2 gap goes to 0.18, then 0.162, until it is under 0.01 and snaps
            // exactly.
            scrollPos += (scrollBackY - scrollPos) / scrollBackSpeed;
            if (Mathf.Abs(scrollPos - scrollBackY) < 0.01f)
            {
                scrollPos = scrollBackY;
                isScrollBack = false;
            }

            SetScroll(scrollPos, true);
        }
    }

    /// <summary>
    /// Scrolls so that a content y lands at the view's base position; the sign flips because the
    /// container moves opposite to the content. The animated path trims the target and takes
    /// |distance| / speed seconds, clamped to 0.5 to 2: a distance of 30 at speed 10 gives 2, and 2
    /// gives 0.5.
    /// </summary>
    private void Locate(float posY, OnLocateDidFinish onLocateDidFinishFunc, bool withAnimation = false, float delay = 0f, float speed = 10f)
    {
		onLocateDidFinish = onLocateDidFinishFunc;

        float targetY = -posY * scrollScale;
        if (withAnimation)
        {
			// The start event is raised only on the animated path; the matching finish event comes
			// from OnLocateAnimDidFinish.
			MapActionStart();
			_scrollYForAnim = scrollPos;
            targetY = TrimScrollPos(targetY);
            float duration = Mathf.Clamp(Mathf.Abs(targetY - scrollPos) / speed, 0.5f, 2f);
            mapTweener = HOTween.To(this, duration, new TweenParms()
                                .Delay(delay)
                                .Prop("_scrollYForAnim", targetY)
                                .Ease(EaseType.EaseInOutSine)
                                .OnUpdate(OnLocateAnimUpdate)
                                .OnComplete(OnLocateAnimDidFinish));
        }
        else
        {
            // The instant path loads pieces synchronously and fires the callback right away.
            SetScroll(targetY, false);
            OnMapLocated();
        }
    }

	private void OnLocateAnimUpdate()
	{
		SetScroll(_scrollYForAnim, true);
	}

    private void OnLocateAnimDidFinish()
    {
        mapTweener = null;

        // When the animated locate finishes it ends the map action and calls onLocateDidFinish.
        MapActionDidFinish();
        OnMapLocated();
    }

    /// <summary>
    /// Runs the pending locate callback once and then forgets it.
    /// </summary>
    private void OnMapLocated()
    {
        if (onLocateDidFinish != null)
        {
            onLocateDidFinish();
            onLocateDidFinish = null;
        }
    }

    /// <summary>
    /// Clears the just-unlocked flag in saved data after the point unlock starts, so the same level
    /// is not treated as new on the next visit.
    /// </summary>
    private System.Collections.IEnumerator ShowPointUnlockAnim(MapPoint point, float delay)
    {
        if (_willOpenLevelPopup)
        {
            // Keeps input off when a level popup will follow, so the user cannot tap during the
            // animation.
            SetInputEnabled(false);
        }

        yield return new WaitForSeconds(delay);

        point.Unlock(null);
        EventManager.NewLevelUnlocked(_levelSetName, _levelMode, point.level);

        _willLevelUnlocked = false;
        dataManager.ClearCurrentLevelJustUnlockFlag(_levelSetName, _levelMode);
    }

    /// <summary>
    /// This overload continues the DoLevelAction chain once a point's unlock animation is done.
    /// </summary>
    public void OnMapPointUnlockAnimDidFinish(MapPoint point, object arg)
    {
        ShowAskForReviewPopupIfPossible();
        DoLevelAction();
    }
        

    public void OnMapPointButtonDown(MapPoint point)
    {
        // Presses are ignored while a start popup is pending, and only active points are recorded.
        if (_willOpenLevelPopup)
            return;

        if (point.isActive)
        {
            mapPointUnderTouch = point;
        }
    }

    /// <summary>
    /// A release counts only when it matches the recorded press; a drag in between clears that
    /// record.
    /// </summary>
    public void OnMapPointButtonUp(MapPoint point)
    {
        if (mapPointUnderTouch == null || mapPointUnderTouch != point)
            return;

        if (point.isActive)
        {
			// Stops the first-level tutorial if level one has never been played.
			if (dataManager.playLevelOneFirstCount == 0)
				_mapMenu.StopFirstLevelTutorial();
            ShowLevelStartPopup(point.level, true);
        }
    }

    private void ShowAskForReviewPopupIfPossible()
    {
        string title = string.Format(LocalizationManager.GetTermTranslation("RATE/TITLE_X"), BundleInfo.productName);
        string text = LocalizationManager.GetTermTranslation("RATE/TITLE_TEXT");
        BasicGameSettings bas = dataManager.basicSettings;
    }

    /// <summary>
    /// Clears the point-locate step and moves on to the next pending step.
    /// </summary>
    private void OnMapPointLocated()
    {
        _willLocateMapPoint = false;
        DoLevelAction();
    }

    /// <summary>
    /// A point that scrolls into view picks up the current input state, and its tint unless the
    /// darkness tween is colouring it.
    /// </summary>
    public void OnPointVisible(MapPoint point)
    {
        visiblePoints.Add(point);
        point.isActive = inputEnabled;
        if (!isDarknessAnimPlaying)
            point.color = Color.Lerp(Color.white, ninjaModeDarknessColor, _darknessAmount / ninjaModeDarknessAmount);
    }

    public void OnPointInvisible(MapPoint point)
    {
        visiblePoints.Remove(point);
    }

    private bool IsNewLevelUnlocked()
    {
		return dataManager.IsCurrentLevelJustUnlocked(_levelSetName, _levelMode);
    }

    /// <summary>
    /// Linear search by level number; returns null when no point has that level.
    /// </summary>
    private MapPoint FindMapPoint(int level)
    {
        foreach (MapPoint point in points)
        {
            if (point.level == level)
                return point;
        }
        return null;
    }

    private void OnRoadblockButtonDown(MapRoadblock roadblock)
    {
        if (!inputEnabled)
            return;

        roadblockUnderTouch = roadblock;
    }

    /// <summary>
    /// Opens the roadblock popup on a release that matches the press and happens while input is
    /// enabled.
    /// </summary>
    private void OnRoadblockButtonUp(MapRoadblock roadblock)
    {
        if (!inputEnabled || roadblockUnderTouch == null || roadblockUnderTouch != roadblock)
            return;

        ShowRoadblockPopup(roadblock.roadblockId);
    }

    /// <summary>
    /// Re-initialises every roadblock for the current set and mode.
    /// </summary>
    private void UpdateRoadblocks()
    {
        foreach (MapRoadblock r in roadblocks)
        {
            r.InitRoadblock(_levelSetName, _levelMode);
        }
    }

	/// <summary>
	/// A level is blocked only if some roadblock lies before it and that roadblock is still locked
	/// in the current mode.
	/// </summary>
	private bool IsLevelBlockedByRoadblock(int level)
	{
		string id = BlockingRoadblockId(level);
        if (id == null)
            return false;
		return !dataManager.IsRoadblockUnlocked(id, _levelMode);
	}

	/// <summary>
	/// Returns the last roadblock whose unlock level is below the given level, stopping at the
	/// first one that is not, so the entries must come in ascending level order. With roadblocks at
	/// 20 and 40: level 35 gives the first, 41 gives the second, and 20 gives null.
	/// </summary>
	private string BlockingRoadblockId(int level)
	{
		string blockingRoadblock = null;
		foreach (KeyValuePair<string, int> pair in Roadblock.unlockLevels)
		{
			if (pair.Value < level)
			{
				blockingRoadblock = pair.Key;
			}
			else
			{
				break;
			}
		}
		return blockingRoadblock;
	}

    /// <summary>
    /// Linear search by id; returns null when none matches.
    /// </summary>
    private MapRoadblock FindRoadblock(string roadblockId)
    {
        foreach (MapRoadblock r in roadblocks)
        {
            if (r.roadblockId == roadblockId)
                return r;
        }
        return null;
    }

    /// <summary>
    /// Clears the roadblock-locate step and moves on to the next pending step.
    /// </summary>
    private void OnRoadblockLocated()
    {
        _willLocateRoadblock = false;
        DoLevelAction();
    }

    /// <summary>
    /// Like OnPointVisible: a roadblock that scrolls into view takes the current input state and
    /// tint.
    /// </summary>
    public void OnRoadblockVisible(MapRoadblock roadblock)
    {
        visibleRoadblocks.Add(roadblock);
        roadblock.isActive = inputEnabled;
        if (!isDarknessAnimPlaying)
            roadblock.color = Color.Lerp(Color.white, ninjaModeDarknessColor, _darknessAmount / ninjaModeDarknessAmount);
    }

    public void OnRoadblockInvisible(MapRoadblock roadblock)
    {
        visibleRoadblocks.Remove(roadblock);
    }

    /// <summary>
    /// Clears the stored last-unlocked roadblock before playing the unlock, so the unlock is not
    /// replayed later.
    /// </summary>
    private System.Collections.IEnumerator ShowRoadblockUnlockAnim(MapRoadblock roadblock, float delay)
    {
        if (_willOpenLevelPopup)
        {
            SetInputEnabled(false);
        }

        yield return new WaitForSeconds(delay);

        dataManager.userData.SetLastUnlockedRoadblock(_levelSetName, _levelMode, null, true);
        roadblock.Unlock();
        _willUnlockedRoadblockId = null;
    }

    public void OnRoadblockUnlockAnimDidFinish(MapRoadblock roadblock)
    {
        DoLevelAction();
    }

    /// <summary>
    /// Returns the stored last-unlocked roadblock only while the player has not passed its level;
    /// with a roadblock at level 20, lastFinishedLevel 20 returns it and 21 returns null.
    /// </summary>
    public string NewUnlockedRoadblockId(int lastFinishedLevel)
    {
        string r = dataManager.userData.LastUnlockedRoadblockId(_levelSetName, _levelMode);
        if (!string.IsNullOrEmpty(r) && lastFinishedLevel <= Roadblock.GetRoadblockLevel(r))
            return r;

        return null;
    }

	public void OnMapChestButtonDown(MapChest chest)
	{
		if (!inputEnabled)
			return;
        chestUnderTouch = chest;
    }

	/// <summary>
	/// Only an open chest whose reward is still uncollected opens the reward popup, with a close
	/// button since the user opened it.
	/// </summary>
	public void OnMapChestButtonUp(MapChest chest)
	{
		if (!inputEnabled || chestUnderTouch == null || chestUnderTouch != chest)
			return;
		if (chest.status == MapChest.ChestStatus.OpenFull)
		{
			String rewardId = chest.GetId(_levelMode);

			if (!rewardManager.IsRewardCollected(rewardId))
			{
				RewardData rd = rewardManager.GetLevelReward(rewardId);
				if (rd != null)
				{
					ShowChestRewardPopup(rd, true);
				}
			}
		}
    }

    /// <summary>
    /// A chest stays closed when its level is not yet finished, or when it is the level just
    /// finished and either the caller wants it closed for the opening animation or it is not yet
    /// recorded as the last unlocked chest. Otherwise it shows as collected or open, depending on
    /// the reward.
    /// </summary>
    private void UpdateMapChests(bool showLastUnlockedChestAsClosed = false, bool withAnimation = false)
    {
		if (chests == null)
			return;
		foreach (MapChest chest in chests)
		{
			int level = chest.level;

			if (level > lastFinishedLevel || (lastFinishedLevel == level && (showLastUnlockedChestAsClosed || !dataManager.IsLastUnlockedChest(_levelSetName, _levelMode, level))))
			{
				chest.SetStatus(MapChest.ChestStatus.Closed, true);
			}
			else
			{
				String rewardId = chest.GetId(_levelMode);
				if (rewardManager.IsRewardCollected(rewardId))
				{
					chest.SetStatus(MapChest.ChestStatus.Collected, withAnimation);
				}
				else
				{
					chest.SetStatus(MapChest.ChestStatus.OpenFull, withAnimation);
				}
			}
        }
    }

    private MapChest FindMapChest(int level)
    {
        foreach (MapChest chest in chests)
        {
            if (chest.level == level)
                return chest;
        }
        return null;
    }

    /// <summary>
    /// Plays the opening for the chest of the level just finished after a short pause.
    /// </summary>
    private void OnMapChestLocated()
    {
        StartCoroutine(ShowChestUnlockAnim(lastFinishedLevel, 0.2f));
    }

    /// <summary>
    /// Gives every chest a reference to this map so it can report presses and visibility.
    /// </summary>
    private void InitChests()
    {
        if (chests == null)
            return;
        foreach (MapChest chest in chests)
        {
            chest.Init(this);
        }
    }

    /// <summary>
    /// Clears the chest step first; if no chest matches the level, the chain continues at once,
    /// otherwise the chest's animation callback continues it.
    /// </summary>
    private System.Collections.IEnumerator ShowChestUnlockAnim(int level, float delay)
    {
        if (_willOpenLevelPopup)
        {
            SetInputEnabled(false);
        }

        yield return new WaitForSeconds(delay);

        _willChestUnlocked = false;
        bool unlocked = UnlockChestForLevel(level);
		if (!unlocked)
		{
			DoLevelAction();
		}
    }

    /// <summary>
    /// Opens every chest for the level, full or collected by reward status, and records the level
    /// as the last unlocked chest so IsNewChestUnlockedForLevel returns false for it afterwards.
    /// </summary>
    private bool UnlockChestForLevel(int level)
    {
		bool unlocked = false;
        if (chests != null)
        {
            foreach (MapChest chest in chests)
            {
				if (chest.level == level)
				{
					MapChest.ChestStatus toStatus;
					MapChest.OnAnimComplete animCompleteCallback;
					if (!rewardManager.IsRewardCollected(chest.GetId(_levelMode)))
					{
						toStatus = MapChest.ChestStatus.OpenFull;
						animCompleteCallback = OnNewChestOpenWithRewards;
					}
					else
					{
						toStatus = MapChest.ChestStatus.Collected;
						animCompleteCallback = OnNewChestOpenWithoutRewards;
					}
					chest.SetStatus(toStatus, true, animCompleteCallback);
					dataManager.SetLastUnlockedChest(_levelSetName, _levelMode, level, false);
					unlocked = true;
				}
            }
        }
		return unlocked;
    }

    private bool HasChestAvailableForLevel(int level)
    {
        if (chests != null)
        {
            foreach (MapChest chest in chests)
            {
                if (chest.level == level)
                    return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Shows the reward popup one second after the chest opens; the chain then continues from the
	/// collect callback. Without reward data it continues at once.
	/// </summary>
	private void OnNewChestOpenWithRewards(MapChest chest)
	{
		bool isDoingAction = false;
		String rewardId = chest.GetId(_levelMode);

		if (!rewardManager.IsRewardCollected(rewardId))
		{
			RewardData rd = rewardManager.GetLevelReward(rewardId);
			if (rd != null)
			{
				ShowChestRewardPopup(rd, false, 1f);
				isDoingAction = true;
			}
		}

		if (!isDoingAction)
		{
			DoLevelAction();
		}
	}

	private void OnNewChestOpenWithoutRewards(MapChest chest)
	{
		DoLevelAction();
	}

    /// <summary>
    /// Like OnPointVisible: a chest that scrolls into view takes the current input state and tint.
    /// </summary>
    public void OnChestVisible(MapChest chest)
    {
        visibleChests.Add(chest);
        chest.isActive = inputEnabled;
        if (!isDarknessAnimPlaying)
            chest.color = Color.Lerp(Color.white, ninjaModeDarknessColor, _darknessAmount / ninjaModeDarknessAmount);
    }

    public void OnChestInvisible(MapChest chest)
    {
        visibleChests.Remove(chest);
    }

	/// <summary>
	/// A chest counts as newly unlocked when the level has a chest that is not yet recorded as the
	/// last unlocked one.
	/// </summary>
	private bool IsNewChestUnlockedForLevel(int level)
	{
		return HasChestAvailableForLevel(level) && !dataManager.IsLastUnlockedChest(_levelSetName, _levelMode, level);
	}

	private void ShowChestRewardPopup(RewardData rewardData, bool showCloseButton, float delay = 0f)
	{
		StartCoroutine(ShowRewardPopup(new CNRewardData(rewardData), showCloseButton, OnChestRewardCollected, delay));
    }

	/// <summary>
	/// When a popup layer is showing, the chest update waits until OnPopupLayerInvisible applies
	/// it.
	/// </summary>
	private void OnChestRewardCollected(string rewardId)
	{
		if (!isPopupLayerVisible)
			ChestRewardCollected();
		else
			willChestRewardChangesApply = true;
	}

	private void ChestRewardCollected()
	{
		// Updates chests with animation so the collected chest shows its change, then continues
		// the chain.
		UpdateMapChests(false, true);
        Invoke("ShowPopupQueue", 1f);
        DoLevelAction();
    }

    public void OnMapGiftButtonDown(MapGift gift)
    {
        if (!inputEnabled)
            return;
        giftUnderTouch = gift;
    }

    public void OnMapGiftButtonUp(MapGift gift)
    {
        if (!inputEnabled || giftUnderTouch == null || giftUnderTouch != gift)
            return;
        // Only an open gift with an uncollected timed reward opens the reward popup.
        if (gift.status == MapGift.GiftStatus.OpenFull)
        {
            string rewardId = gift.id;

            if (!rewardManager.IsRewardCollected(rewardId))
            {
                RewardData rd = rewardManager.GetTimedLevelReward(rewardId);
                if (rd != null)
                {
                    ShowGiftRewardPopup(rd, true);
                }
            }
        }
    }

    /// <summary>
    /// Opens the waiting gift, whose animation then shows the reward popup; if the gift is missing,
    /// the step is dropped and the chain continues.
    /// </summary>
    private void UnlockWaitingGift()
    {
        if (_willUnlockedTimedRewardId != null)
        {
            MapGift gift = FindGift(_willUnlockedTimedRewardId);
            if (gift == null)
            {
                _willUnlockedTimedRewardId = null;
                DoLevelAction();
                return;
            }
            gift.SetStatus(MapGift.GiftStatus.OpenFull, true, OnNewGiftOpenAnimDidFinish);
            _willUnlockedTimedRewardId = null;
        }
    }

    /// <summary>
    /// Jumps instantly to the shown level's point, then checks after 0.2 seconds where the new gift
    /// belongs.
    /// </summary>
    private void LocateAndAddGift()
    {
        if (_willAddedTimedRewardId != null)
        {
            Locate(points[_levelToShow - 1].transform.localPosition.y, null, false, 0f, 10f);
            Invoke("PointLocatedForNewGift", 0.2f);
        }
    }

    /// <summary>
    /// If the reward's point is already on screen, the gift appears in place; otherwise a slower
    /// locate (speed 3) scrolls there first.
    /// </summary>
    private void PointLocatedForNewGift()
    {
        TimedRewardData trd = rewardManager.FindRawTimedLevelRewardData(_levelSetName, _willAddedTimedRewardId);
        MapPoint point = FindMapPoint(trd.level);
        if (point.isVisible)
        {
            AddNewUnlockedMapGift(false);
        }
        else
        {
            // Uses localPosition, like the other locate calls.
            Locate(point.transform.localPosition.y, OnMapGiftLocated, true, 0f, 3f);
        }
    }

    private MapGift FindGift(string rewardId)
    {
        foreach (MapGift g in gifts)
        {
            if (g.id == rewardId)
                return g;
        }
        return null;
    }

    private void OnMapGiftLocated()
    {
        AddNewUnlockedMapGift(true);
    }

    /// <summary>
    /// Creates the new gift and starts its timer from the current time. The version with a delay
    /// waits one more second before continuing the chain; if the gift cannot be created, the step
    /// is dropped and the chain continues.
    /// </summary>
    private void AddNewUnlockedMapGift(bool callOnCompleteFuncWithDelay)
    {
        if (_willAddedTimedRewardId != null)
        {
            MapGift.OnAnimComplete onCompleteFunc;
            if (callOnCompleteFuncWithDelay)
            {
                onCompleteFunc = NewGiftAddedAndDoNextWithDelay;
            }
            else
            {
                onCompleteFunc = NewGiftAddedAndDoNext;
            }

            MapGift gift = AddMapGift(_willAddedTimedRewardId);
            if (gift == null)
            {
                _willAddedTimedRewardId = null;
                DoLevelAction();
                return;
            }

            TimedRewardData trd = rewardManager.FindRawTimedLevelRewardData(_levelSetName, _willAddedTimedRewardId);
            // Current time in seconds; the timer ends at this time plus the reward's duration.
            long time = Ixtefen.Utils.GetGMTInSeconds();

            gift.StartTimer(time + trd.duration);
            gift.PlayAppearAnimation(onCompleteFunc);
            // The status becomes Running with this start time, so UpdateMapGifts can rebuild the
            // same timer later.
            rewardManager.ChangeTimedRewardStatus(_willAddedTimedRewardId, TimedRewardStatusData.TimedRewardStatus.Running, time);
        }
        _willAddedTimedRewardId = null;
    }

    private void NewGiftAddedAndDoNext(MapGift gift)
    {
        DoLevelAction();
    }

    private void NewGiftAddedAndDoNextWithDelay(MapGift gift)
    {
        // Invoke works by method name, so renaming NewGiftAddedAndDoNext requires changing this
        // string.
        Invoke("NewGiftAddedAndDoNext", 1f);
    }

    /// <summary>
    /// Rebuilds all gifts from scratch. Expired, collected and New rewards are skipped; New ones
    /// are added by the locate chain instead. Running ones restart their timer from the saved
    /// start, so a start of 1000 with a duration of 3600 ends at 4600.
    /// </summary>
    private void UpdateMapGifts(bool withAnimation = false)
    {
        if (gifts != null)
        {
            foreach (MapGift g in gifts)
            {
                Destroy(g.gameObject);
            }
            gifts.Clear();
        }

        List<TimedRewardStatusData> rewards = rewardManager.timedRewardsStatus;
        if (rewards != null)
        {
            foreach (TimedRewardStatusData trsd in rewards)
            {
                TimedRewardStatusData.TimedRewardStatus status = trsd.status;
                if (status != TimedRewardStatusData.TimedRewardStatus.Expired
                    && status != TimedRewardStatusData.TimedRewardStatus.Collected
                    && status != TimedRewardStatusData.TimedRewardStatus.New)
                {
                    string rewardId = trsd.id;
                    MapGift gift = AddMapGift(rewardId);
                    if (gift != null && status == TimedRewardStatusData.TimedRewardStatus.Running)
                    {
                        TimedRewardData trd = rewardManager.FindRawTimedLevelRewardData(_levelSetName, rewardId);
                        gift.StartTimer(trsd.startTime + trd.duration);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the reward has no data, belongs to another mode, or its level has no
    /// point; otherwise it places the gift at the point's world position, shifted by -0.1 in z.
    /// </summary>
    private MapGift AddMapGift(string rewardId)
    {
        TimedRewardData trd = rewardManager.FindRawTimedLevelRewardData(_levelSetName, rewardId);
        if (trd != null)
        {
            if (levelMode != trd.levelMode)
            {
                Debug.Log(">>>> Can't add MapGift [" + rewardId + "] in level mode: " + levelMode);
                return null;
            }

            MapPoint point = FindMapPoint(trd.level);
            if (point != null)
            {
                Vector3 position = point.transform.position;
                position.z = position.z - 0.1f;

                GameObject g = Instantiate(_assetManager.GetGameObject("Map Gift"));
                g.transform.parent = chestContainer;
                g.transform.position = position;

                MapGift gift = g.GetComponent<MapGift>();
                gift.Init(this, rewardId);
                gifts.Add(gift);

                return gift;
            }
        }

        return null;
    }

    /// <summary>
    /// Drops the gift from the list before destroying it, so lookups no longer find it.
    /// </summary>
    private void RemoveGift(MapGift gift)
    {
        if (gift != null)
        {
            gifts.Remove(gift);
            Destroy(gift.gameObject);
        }
    }

    /// <summary>
    /// Records the collection at once and removes the gift when its animation ends, which also
    /// continues the chain.
    /// </summary>
    private void GiftCollected(string rewardId)
    {
        MapGift gift = FindGift(rewardId);
        gift.SetStatus(MapGift.GiftStatus.Collected, true, OnGiftCollectAnimDidFinish);
        rewardManager.ChangeTimedRewardStatus(rewardId, TimedRewardStatusData.TimedRewardStatus.Collected);
    }

    private void OnGiftCollectAnimDidFinish(MapGift gift)
    {
        RemoveGift(gift);
        DoLevelAction();
    }

    /// <summary>
    /// Once a waiting gift has opened, its reward popup is shown without a close button.
    /// </summary>
    private void OnNewGiftOpenAnimDidFinish(MapGift gift)
    {
        ShowGiftRewardPopup(rewardManager.GetTimedLevelReward(gift.id), false);
    }

    /// <summary>
    /// Marks the gift expired and removes it after its animation; the chain is not continued from
    /// here.
    /// </summary>
    public void OnGiftExpired(MapGift gift)
    {
        gift.SetStatus(MapGift.GiftStatus.Expired, true, OnGiftExpiredAnimDidFinish);
        rewardManager.ChangeTimedRewardStatus(gift.id, TimedRewardStatusData.TimedRewardStatus.Expired);
    }

    private void OnGiftExpiredAnimDidFinish(MapGift gift)
    {
        RemoveGift(gift);
    }

    private void ShowGiftRewardPopup(RewardData rewardData, bool showCloseButton, float delay = 0f)
    {
		Debug.LogWarning("ShowGiftRewardPopup");
        StartCoroutine(ShowRewardPopup(new CNRewardData(rewardData), showCloseButton, OnGiftRewardCollected, delay));
    }

    /// <summary>
    /// When a popup layer is showing, collection is deferred to OnPopupLayerInvisible.
    /// </summary>
    private void OnGiftRewardCollected(string rewardId)
    {
        if (!isPopupLayerVisible)
            GiftCollected(rewardId);
        else
            willGiftRewardCollected = rewardId;
    }

    /// <summary>
    /// Called on drag start and end, so a press that turns into a scroll never counts as a tap.
    /// </summary>
    private void ReleaseMapButtons()
    {
        if (mapPointUnderTouch != null)
        {
            mapPointUnderTouch.Release();
            mapPointUnderTouch = null;
        }

		if (chestUnderTouch != null)
		{
			chestUnderTouch.Release();
			chestUnderTouch = null;
		}

        if (giftUnderTouch != null)
        {
            giftUnderTouch.Release();
            giftUnderTouch = null;
        }

        if (roadblockUnderTouch != null)
        {
            roadblockUnderTouch.Release();
            roadblockUnderTouch = null;
        }
    }

    /// <summary>
    /// Disables input before the delay, then clears the pending popup flag once the popup is shown.
    /// </summary>
    private System.Collections.IEnumerator ShowLevelStartPopup(int level, bool openedByUser, float delay)
	{
		SetInputEnabled(false);
		yield return new WaitForSeconds(delay);
		ShowLevelStartPopup(level, openedByUser);
		_willOpenLevelPopup = false;
    }

    /// <summary>
    /// Every popup opened from the map is bound so the popup queue pauses while it is open and
    /// resumes when it closes.
    /// </summary>
    private void ShowLevelStartPopup(int level, bool openedByUser)
    {
        Popup popup = PopupManager.CreateLevelStartPopup(_levelSetName, _levelMode, level, openedByUser);
        popup.Show();
        BindPopupOnMapEvent(popup);
    }

    private System.Collections.IEnumerator ShowRoadblockPopup(string roadblockId, float delay)
    {
		SetInputEnabled(false);
        yield return new WaitForSeconds(delay);
        ShowRoadblockPopup(roadblockId);
		_willOpenLevelPopup = false;
    }
    private void ShowRoadblockPopup(string roadblockId)
    {
        Popup popup = PopupManager.CreateRoadblock(roadblockId, _levelMode);
        popup.Show();
        BindPopupOnMapEvent(popup);
    }

    /// <summary>
    /// Wraps the popup in a delay; onCollect receives the reward id when the user collects.
    /// </summary>
    private System.Collections.IEnumerator ShowRewardPopup(RewardData rewardData, bool closeButtonVisible, CollectRewardContent.OnCollect onCollect, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        Popup p = PopupManager.CreateCollectReward(rewardData, onCollect);
        p.closeButtonVisible = closeButtonVisible;
        p.Show();
        BindPopupOnMapEvent(p);
    }

    /// <summary>
    /// Moves the container, then keeps the pieces around the view loaded. The index rounds to the
    /// nearest piece: scrollPos -25.6 with pieces 10.24 high gives 2.5 + 0.5, so index 3.
    /// </summary>
    private void SetScroll(float y, bool asyncLoad = true)
    {
        y = TrimScrollPos(y);

        scrollPos = mainContainerPos.y = y;
        mainContainer.localPosition = mainContainerPos;

        // the processing pieces
        int index = (int)(-scrollPos / realPieceHeight + 0.5f);
        UpdateLoadedPieces(index, asyncLoad);
		if (showComingSoon)
		{
			// The end cloud appears once the view reaches one of the last two pieces.
			int endCloudFirstPiece = pieces.Count - 2;
			if (index >= endCloudFirstPiece)
			{
				if (endCloud == null)
				{
					endCloud = Instantiate(_assetManager.GetGameObject("Map End Cloud")).transform;
					endCloud.parent = mainContainer;
				}
				// At scrollMin the cloud sits at half the screen height; each unit the view moves
				// away from scrollMin moves the cloud twice as far, for example 3 units give half
				// height plus 6.
				endCloudPosition.y = Device.orthoScreenHeight * 0.5f - (scrollMin - scrollPos) * endCloudSpeedFactor;
				endCloud.position = endCloudPosition;
			}
			else if (endCloud != null && index < endCloudFirstPiece)
			{
				Destroy(endCloud.gameObject);
				endCloud = null;
			}
		}
    }

    /// <summary>
    /// Clamps to the bounds widened by the unscaled off-screen padding, or to the exact bounds when
    /// scrolling is off; with scrollMin -118.62 and padding 0.25 the lowest position is -118.87.
    /// </summary>
    private float TrimScrollPos(float pos)
    {
        float padding = scrollEnabled ? scrollOffScreenPadding : 0f;
        if (pos > scrollMax + padding)
        {
            pos = scrollMax + padding;
        }
        else if (pos < scrollMin - padding)
        {
            pos = scrollMin - padding;
        }
        return pos;
    }

    /// <summary>
    /// Keeps only the pieces at index - 1, index and index + 1 loaded and unloads the rest; for
    /// index 3 that is pieces 2, 3 and 4. Nothing happens until the index changes.
    /// </summary>
    private void UpdateLoadedPieces(int index, bool asyncLoad)
    {
        if (currentPieceIndex != index)
        {
            currentPieceIndex = index;
            for (int i = 0; i < pieces.Count; i++)
            {
                // pieces that should be loaded
                if (index == i - 1 || index == i || index == i + 1)
                {
                    if (!pieces[i].isReady)
                    {
                        pieces[i].Load(asyncLoad);
                    }
                }
                // other pieces that should be released
                else
                {
                    if (pieces[i].isReady)
                    {
                        pieces[i].Unload();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels inertia and clears drag samples; snap-back is cancelled only on request, so a view
    /// past a bound can still ease back.
    /// </summary>
    private void StopScroll(bool stopBackAnimation = false)
    {
        if (!scrollEnabled)
            return;
        isScrollAnimPlaying = false;
        isEnterOffsetZone = false;
        if (stopBackAnimation)
            isScrollBack = false;
        ClearDeltaPos();
    }

    /// <summary>
    /// A new drag cancels inertia and snap-back, releases pressed buttons and clears old speed
    /// samples.
    /// </summary>
    private void OnDragStart(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
            return;
        isScrollBack = false;
        isScrollAnimPlaying = false;
        isEnterOffsetZone = false;

        ReleaseMapButtons();

        ClearDeltaPos();
    }

    private void OnDragEnd(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
            return;

        float dragDeltaPosY = gesture.deltaPosition.y;
        // The last sample divides by the time since the previous OnDrag call.
        float speedSample = dragDeltaPosY != 0 ? dragDeltaPosY / (Time.time - dragTime) : 0;
        AddDeltaPos(speedSample);

        // Converts pixels per second into world units per second: orthoHeight world units span
        // Screen.height pixels. For example, with orthographic size 5 (orthoHeight = 10) on a 1000
        // px screen, an average of 2000 px/s gives a speed of 20.
        scrollSpeed = orthoHeight * (GetAvarageDeltaPos() / Screen.height);

        // Clamps the release speed to ±scrollMaxSpeed, 50 by default.
        if (scrollSpeed > scrollMaxSpeed)
            scrollSpeed = scrollMaxSpeed;
        else if (scrollSpeed < -scrollMaxSpeed)
            scrollSpeed = -scrollMaxSpeed;

        isScrollAnimPlaying = true;

        ReleaseMapButtons();
    }

    /// <summary>
    /// Moves the map with the finger and records a speed sample per frame.
    /// </summary>
    private void OnDrag(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
            return;

        float dragDeltaPosY = gesture.deltaPosition.y;
        float curTime = Time.time;

        float speedSample = (dragDeltaPosY != 0f) ? dragDeltaPosY / (curTime - dragTime) : 0;
        AddDeltaPos(speedSample);
        dragTime = curTime;

        // One screen height of finger travel moves the map by the full camera height orthoHeight,
        // so the content follows the finger one to one.
        float newScrollPos = scrollPos + orthoHeight * (dragDeltaPosY / Screen.height);

        // Past a bound, movement is damped in proportion to how deep the overshoot is: halfway
        // into the padding gives (1 - 0.5) * 0.75 = 0.375 of the normal movement, and a full
        // padding gives none.
        if (newScrollPos > scrollMax || scrollPos < scrollMin)
        {
            float offsetSize = 0f;
            if (newScrollPos > scrollMax)
            {
                offsetSize = newScrollPos - scrollMax;
            }
            else
            {
                offsetSize = scrollMin - scrollPos;
            }
            float offsetPercent = Mathf.Clamp(offsetSize / realScrollOffScreenPadding, 0f, 1f);
            newScrollPos = scrollPos + orthoHeight * (dragDeltaPosY / Screen.height) * (1 - offsetPercent) * 0.75f;
        }

        SetScroll(newScrollPos);
    }

    private void CreateDeltaPos()
    {
        dragDeltaPos = new float[dragDeltaPosCount];
    }

    /// <summary>
    /// The index wraps back to 0 when it reaches dragDeltaPosCount - 1, so with 5 slots the samples
    /// cycle through indices 0 to 3.
    /// </summary>
    private void AddDeltaPos(float pos)
    {
        dragDeltaPos[dragDeltaPosIndex] = pos;
        if (++dragDeltaPosIndex == dragDeltaPosCount - 1)
        {
            dragDeltaPosIndex = 0;
        }
    }

    private void ClearDeltaPos()
    {
        if (dragDeltaPos == null)
            return;
        dragDeltaPosIndex = 0;
        for (int i = 0; i < dragDeltaPosCount; i++)
        {
            dragDeltaPos[i] = 0f;
        }
    }

    /// <summary>
    /// Averages only the non-zero samples, since zero marks an empty slot; samples 100, 300 and 0
    /// average to 200.
    /// </summary>
    private float GetAvarageDeltaPos()
    {
        float sum = 0f;
        int count = 0;
        for (int i = 0; i < dragDeltaPosCount; i++)
        {
            if (dragDeltaPos[i] != 0f)
            {
                sum += dragDeltaPos[i];
                count++;
            }
        }

        return count == 0 ? 0f : sum / count;
    }

    /// <summary>
    /// Updates only the visible elements; elements that appear later take the state in their
    /// visible callbacks. Gifts are not toggled here.
    /// </summary>
    public void SetInputEnabled(bool enabled)
	{
		if (inputEnabled == enabled)
			return;
		inputEnabled = enabled;
        foreach (MapPoint point in visiblePoints)
        {
            point.isActive = enabled;
        }
        foreach (MapRoadblock roadblock in visibleRoadblocks)
        {
            roadblock.isActive = enabled;
        }
        foreach (MapChest chest in visibleChests)
        {
            chest.isActive = enabled;
        }
    }

    /// <summary>
    /// Only removes the avatars currently shown.
    /// </summary>
    private void UpdateFriendAvatars()
    {
        ClearFriendAvatars();
    }

    private void ClearFriendAvatars()
    {
        if (friendsAvatars.Count == 0)
            return;

        foreach (MapPlayerAvatar a in friendsAvatars)
        {
            Destroy(a.gameObject);
        }
        friendsAvatars.Clear();
    }

    /// <summary>
    /// A popup covering the map stops input and inertia; the snap-back is kept.
    /// </summary>
    private void OnPopupLayerVisible()
    {
		isPopupLayerVisible = true;
		SetInputEnabled(false);
        StopScroll();
    }

    /// <summary>
    /// Restores input unless the screen is locked, then runs the work deferred while the popup was
    /// up: the point unlock animation, the chest reward refresh and the gift collection.
    /// </summary>
    private void OnPopupLayerInvisible()
    {
        isPopupLayerVisible = false;
        if (!isScreenLocked)
        {
            SetInputEnabled(true);
        }
        StopScroll();

        if (willShowNewLevelUnlockAnim)
        {
            willShowNewLevelUnlockAnim = false;
            if (!IsLevelBlockedByRoadblock(currentLevel))
            {
                StartCoroutine(ShowPointUnlockAnim(points[currentLevel - 1], 0f));
            }
        }
        if (willChestRewardChangesApply)
        {
            willChestRewardChangesApply = false;
            ChestRewardCollected();
        }
        if (willGiftRewardCollected != null)
        {
            GiftCollected(willGiftRewardCollected);
            willGiftRewardCollected = null;
        }
    }

    /// <summary>
    /// Notifies the registered receiver by SendMessage, then applies any user update held while the
    /// map was not ready.
    /// </summary>
    private void OnMapReady()
    {
        isMapReady = true;

        if (readyCallbackReceiver != null && readyCallbackMethodName != null)
        {
            readyCallbackReceiver.SendMessage(readyCallbackMethodName);
        }

        CheckUserDataUpdates();
    }

	private void MapActionStart()
	{
		if (OnMapActionStart != null)
			OnMapActionStart();
	}

	private void MapActionDidFinish()
	{
		if (OnMapActionDidFinish != null)
			OnMapActionDidFinish();
	}

    private void OnScreenLock()
    {
        isScreenLocked = true;
        SetInputEnabled(false);
    }

    /// <summary>
    /// Input comes back only if no popup layer is still showing.
    /// </summary>
    private void OnScreenUnlock()
    {
        isScreenLocked = false;
        if (!isPopupLayerVisible)
            SetInputEnabled(true);
    }

    private void OnFriendListUpdated()
    {
        UpdateFriendAvatars();
    }

    /// <summary>
    /// Applies a user change now if the map is idle, otherwise marks it to be replayed later.
    /// </summary>
    private void OnUserChanged(string playerId, UserData userData)
    {
        if (isMapReady && !isDarknessAnimPlaying)
            UserLevelStatusChanged(userData);
        else
            isUserLevelStatusDirty = true;
    }

    private void OnUserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
    {
        // Ignores updates for another level set or mode.
        if (levelSetName != _levelSetName || levelMode != _levelMode) 
            return;
        
        if (isMapReady && !isDarknessAnimPlaying)
            UserLevelStatusChanged(userData);
        else
            isUserLevelStatusDirty = true;
    }
        
    private void OnRoadblockUnlocked(LevelMode levelMode, string aRoadblockId)
    {
        // Unlocks for another mode do not concern this map.
        if (_levelMode != levelMode)
        {
            return;
        }

        Debug.Log("----- OnRoadblockUnlocked: " + levelMode + " id: " + aRoadblockId);

        // points[currentLevel - 1] is the current level's point, the same one the animation below
        // uses.
        if (!points[currentLevel - 1].isActive && !IsLevelBlockedByRoadblock(currentLevel))
        {
            if (isPopupLayerVisible)
                willShowNewLevelUnlockAnim = true;
            else
                StartCoroutine(ShowPointUnlockAnim(points[currentLevel - 1], 0f));
        }
    }

    /// <summary>
    /// Refreshes level numbers and all elements in place, without moving the view.
    /// </summary>
    private void OnLevelDataChanged()
    {
        Debug.Log("----- OnLevelDataChanged: " + levelSetName + " " + levelMode);
        UpdateLevelVariables();
        UpdateMap();
    }

    private void CheckUserDataUpdates()
    {
        if (isUserLevelStatusDirty)
        {
            isUserLevelStatusDirty = false;
            UserLevelStatusChanged(dataManager.userData);
        }
    }

    /// <summary>
    /// A mode change reloads the whole map; a new finished level reruns SetMap with -1, so the view
    /// shows the current level; otherwise the elements are just refreshed.
    /// </summary>
    private void UserLevelStatusChanged(UserData userData)
    {
        UpdateLevelVariables();

        if (_levelMode != userData.currentLevelMode)
        {
			ChangeLevelMode(userData.currentLevelMode);
        }
        else if (lastFinishedLevel != userData.LastFinishedLevel(_levelSetName, _levelMode))
        {
            SetMap(-1, false, true, 0f);
        }
        else
        {
            UpdateMap();
        }

        // Drops the deferred unlock animation once the point is already active or still blocked.
        if (willShowNewLevelUnlockAnim)
        {
            if (points[currentLevel - 1].isActive || IsLevelBlockedByRoadblock(currentLevel))
            {
                willShowNewLevelUnlockAnim = false;
            }
        }
    }

    #region UNITY_EVENTS

    protected virtual void OnEnable()
    {
        SubscribeEvents();
    }

    /// <summary>
    /// Resets darkness without animation so no tween keeps running on a disabled map.
    /// </summary>
    protected virtual void OnDisable()
    {
        SetDarkness (0f, false);
        UnsubscribeEvents();
    }

	/// <summary>
	/// Unsubscribing again is harmless: removing a handler that is not attached leaves a C# event
	/// unchanged.
	/// </summary>
	protected virtual void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #endregion

    #region SUBSCRIBE_EVENTS
    protected virtual void SubscribeEvents()
    {
		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_DragStart += OnDragStart;
		EasyTouch.On_DragEnd += OnDragEnd;

		// Swipes use the same handlers as drags, so both gestures scroll the map.
		EasyTouch.On_Swipe += OnDrag;
		EasyTouch.On_SwipeStart += OnDragStart;
		EasyTouch.On_SwipeEnd += OnDragEnd;

		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;

		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnUserLevelStatusChanged += OnUserLevelStatusChanged;
        EventManager.OnLevelDataChanged += OnLevelDataChanged;
		EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
		GSEventManager.OnScreenLock += OnScreenLock;
		GSEventManager.OnScreenUnlock += OnScreenUnlock;
        GSEventManager.OnFriendsListUpdated += OnFriendListUpdated;

        EventManager.onPopupOpendOnMap += BindPopupOnMapEvent;
    }

    protected virtual void UnsubscribeEvents()
    {
		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_DragStart -= OnDragStart;
		EasyTouch.On_DragEnd -= OnDragEnd;

		EasyTouch.On_Swipe -= OnDrag;
		EasyTouch.On_SwipeStart -= OnDragStart;
		EasyTouch.On_SwipeEnd -= OnDragEnd;

		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;

		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnUserLevelStatusChanged -= OnUserLevelStatusChanged;
        EventManager.OnLevelDataChanged -= OnLevelDataChanged;
		EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
		GSEventManager.OnScreenLock -= OnScreenLock;
		GSEventManager.OnScreenUnlock -= OnScreenUnlock;
        GSEventManager.OnFriendsListUpdated -= OnFriendListUpdated;

        EventManager.onPopupOpendOnMap -= BindPopupOnMapEvent;
    }
    #endregion

    /// <summary>
    /// Picks a target and scrolls there: a blocked level goes to the retry point, a next level
    /// below the current one, or the blocking roadblock; otherwise it goes to the level's point,
    /// with an unlock animation when the level is new.
    /// </summary>
    private void UpdateMapLocate(int levelToShow, bool openLevelPopup, bool withAnimation, float animationDelay = 0f)
    {
        bool isNewLevelUnlocked = dataManager.IsCurrentLevelJustUnlocked(_levelSetName, _levelMode);

        if (levelToShow <= 0 || isNewLevelUnlocked)
        {
            levelToShow = currentLevel;
        }

        if (IsLevelBlockedByRoadblock(levelToShow) && !iSlash.Config.ALL_LEVELS_IS_UNLOCKED)
        {
            UpdateMapPoints(false);
			if (dataManager.userRetryLevel != -1)
			{
				// locate to the level point
				LocateTheLevelPoint(points[dataManager.userRetryLevel], false, true, false, 0f);
			}
            else if (dataManager.userNextLevel != -1 && dataManager.userNextLevel < currentLevel)
            {
                // locate to the level point
                LocateTheLevelPoint(points[dataManager.userNextLevel], false, true, false, 0f);
            }
            else
            {
                string id = BlockingRoadblockId(levelToShow);
                MapRoadblock roadblock = FindRoadblock(id);
                if (roadblock != null)
                {
                    LocateTheRoadblock(roadblock, openLevelPopup, withAnimation, animationDelay);
                }
            }
        }
        else
        {
            UpdateMapPoints(!isNewLevelUnlocked);
            LocateTheLevelPoint(points[levelToShow - 1], isNewLevelUnlocked, openLevelPopup, withAnimation, animationDelay);
        }
    }

    /// <summary>
    /// Finishes a point unlock: when a popup was requested, it opens the level start popup for the
    /// retry level if one is set, otherwise for this point's level, and clears both retry and next;
    /// the map is then marked ready.
    /// </summary>
    public void OnMapPointUnlockAnimDidFinish(MapPoint point)
    {
        Debug.LogWarning("OnMapPointUnlockAnimDidFinish");
        int levelToShow = point.level;

        ShowAskForReviewPopupIfPossible();

        if (openLevelPopupAfterUnlockAnimation)
        {
            openLevelPopupAfterUnlockAnimation = false;
            if (dataManager.userRetryLevel > -1)
            {
                levelToShow = dataManager.userRetryLevel;
                dataManager.userRetryLevel = -1;
                dataManager.userNextLevel = -1;
            }

            StartCoroutine(ShowLevelStartPopup(levelToShow, false, 0.1f));
        }
        
		OnMapReady();
	}

	/// <summary>
	/// Animated or instant scroll to a point with a fixed speed of 10; the completion handler
	/// receives the unlock flag, the point and the popup flag in an object array.
	/// </summary>
	private void LocateTheLevelPoint(MapPoint point, bool isNewLevelUnlocked, bool openLevelPopup, bool withAnimation = false, float delay = 0f)
	{
        float targetY = -point.transform.localPosition.y * scrollScale;

        if (withAnimation)
		{
			MapActionStart();
			_scrollYForAnim = scrollPos;
            targetY = TrimScrollPos(targetY);
            float duration = Mathf.Clamp(Mathf.Abs(targetY - scrollPos) / 10f, 0.5f, 2f);
            // The tween is not stored, so only its completion callback follows up.
            HOTween.To(this, duration, new TweenParms()
                                  .Delay(delay)
                                  .Prop("_scrollYForAnim", targetY)
                                  .Ease(EaseType.EaseInOutSine)
                                  .OnUpdate(OnMapPointLocateAnimUpdate)
                                  .OnComplete(OnMapPointLocateAnimDidFinish, new object[] { isNewLevelUnlocked, point, openLevelPopup}));
        }
        else
        {
            SetScroll(targetY, false);
            if (isNewLevelUnlocked)
            {
                StartCoroutine(ShowPointUnlockAnim(point, 0.25f));
            }
            else if (openLevelPopup)
            {
				openLevelPopupAfterUnlockAnimation = true;
                OnMapPointUnlockAnimDidFinish(point);
            }
            else
            {
                OnMapReady();
            }
        }
    }

	private void OnMapPointLocateAnimUpdate()
	{
		SetScroll(_scrollYForAnim, true);
	}

	/// <summary>
	/// Unpacks the array in the same order it was packed in LocateTheLevelPoint; the two must stay
	/// in step.
	/// </summary>
	private void OnMapPointLocateAnimDidFinish(TweenEvent data)
	{
		MapActionDidFinish();
        if (!isScreenLocked && !isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }
        bool isNewLevelUnlocked = (bool)((object[])data.parms)[0];
        MapPoint point = (MapPoint)((object[])data.parms)[1];
        bool openLevelPopup = (bool)((object[])data.parms)[2];

        if (isNewLevelUnlocked)
        {
            StartCoroutine(ShowPointUnlockAnim(point, 0.3f));
        }
        else
        {
            if (openLevelPopup)
            {
                StartCoroutine(ShowLevelStartPopup(point.level, false, 0.1f));
            }

            OnMapReady();
        }
    }

    private void ReleaseMapPoint()
    {
        if (mapPointUnderTouch == null)
            return;

        mapPointUnderTouch.Release();
        mapPointUnderTouch = null;
    }

    /// <summary>
    /// Same as LocateTheLevelPoint but for a roadblock; the popup opens half a second after an
    /// instant jump.
    /// </summary>
    private void LocateTheRoadblock(MapRoadblock roadblock, bool openPopup, bool withAnimation = false, float delay = 0f)
    {
        float targetY = -roadblock.transform.localPosition.y * scrollScale;

        if (withAnimation)
        {
            MapActionStart();
            _scrollYForAnim = scrollPos;
            targetY = TrimScrollPos(targetY);
            float duration = Mathf.Clamp(Mathf.Abs(targetY - scrollPos) / 10f, 0.5f, 2f);
            HOTween.To(this, duration, new TweenParms()
                                  .Delay(delay)
                                  .Prop("_scrollYForAnim", targetY)
                                  .Ease(EaseType.EaseInOutSine)
                .OnUpdate(OnRoadblockLocateAnimUpdate)
                                  .OnComplete(OnRoadblockLocateAnimDidFinish, new object[] { openPopup, roadblock.roadblockId }));
        }
        else
        {
            SetScroll(targetY, false);
            if (openPopup)
            {
                StartCoroutine(ShowRoadblockPopup(roadblock.roadblockId, 0.5f));
            }
            OnMapReady();
        }
    }

    private void OnRoadblockLocateAnimUpdate()
    {
        SetScroll(_scrollYForAnim, true);
    }

    /// <summary>
    /// Unpacks the popup flag and roadblock id in the order they were packed.
    /// </summary>
    private void OnRoadblockLocateAnimDidFinish(TweenEvent data)
    {
        MapActionDidFinish();
        if (!isScreenLocked && !isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }
        bool openPopup = (bool)((object[])data.parms)[0];
        string roadblockId = (string)((object[])data.parms)[1];

        if (openPopup)
        {
            StartCoroutine(ShowRoadblockPopup(roadblockId, 0.25f));
        }

        OnMapReady();
    }

    #region POP_QUEUE

    /// <summary>
    /// True while the queue is running.
    /// </summary>
    private bool isPopupShowing { get { return popQueueIndex > -1; } }

    /// <summary>
    /// A running queue is not restarted; otherwise it begins at the first entry.
    /// </summary>
    private void StartPopupQueue()
    {
        if (isPopupShowing)
        {
            Debug.Log(">>>>> ShowPopupQueue is running !!! Return");
            return;
        }
        popQueueIndex = 0;
        ShowNextPopup();
    }

    private void ShowNextPopup()
    {
        // Unity cannot start coroutines on an inactive object, so this returns and the queue keeps
        // its current index.
        if (!gameObject.activeInHierarchy)
            return;
        
        if (popQueueIndex < popQueue.Length)
        {
			curShowFucntion = popQueue[popQueueIndex];
            // Starts the coroutine by name, so each name in popQueue must match a coroutine method
            // of this class.
            StartCoroutine(curShowFucntion);
            popQueueIndex++;
        }
        else
        {
            // Past the last entry the queue ends and the index resets.
            StopQueuePopup();
        }
    }

    /// <summary>
    /// Waits one frame and advances to the next queue entry.
    /// </summary>
    private System.Collections.IEnumerator ShowCloudDataPopup()
    {
        yield return null;
        ShowNextPopup();
    }

	private Action curCloseAction = null;

    /// <summary>
    /// Waits 0.2 seconds, then runs the review check with the stored close action.
    /// </summary>
    private System.Collections.IEnumerator ShowReview()
    {
        yield return new WaitForSeconds(0.2f);
        ShowAppleReview(curCloseAction);
    }

	/// <summary>
	/// After a boss win, asks the review manager to show a review prompt, reports a custom event if
	/// it was shown, and clears the flag; otherwise it calls onClosed right away.
	/// </summary>
	private void ShowAppleReview(Action onClosed = null)
	{
		Debug.Log(">>>>> ShowAppleReview: " + dataManager.isUserJustKickAssTheBossThenBackMap);

		if (dataManager.isUserJustKickAssTheBossThenBackMap)
        {
			Debug.LogWarning(">>>>>>>> Show Apple Review");
			
			bool reviewShown = AppleReviewManager.Review(onClosed);
			if (reviewShown) {
				Yodo1SDK.CustomEvent("Menu_Click_Praise", null);
			}

			dataManager.UserJustKickAssTheBossThenBackMapPassed();
		}
        else
        { 
			if(onClosed != null)
				onClosed();
        }
    }

    /// <summary>
    /// Waits 1.5 seconds, then shows the start pack when auto-show is enabled, otherwise advances
    /// the queue.
    /// </summary>
    private System.Collections.IEnumerator ShowStartPackPush()
    {
        yield return new WaitForSeconds(1.5f);

        Debug.Log(">>>>> ShowStartPack: " + CNUIShowHelper.isStartPackAutoShowEnable);

        if (CNUIShowHelper.isStartPackAutoShowEnable)
        {
            ShowStartPack();
        }
        else
        {
            ShowNextPopup();
        }
    }

    /// <summary>
    /// Shows the first shop package; its close event advances the queue, and a purchase increments
    /// the start pack buy count.
    /// </summary>
    private void ShowStartPack()
    {
		SubContentPackageItemVO item = CNShopDataManager.Instance.GetPackageItemWithIndex(0);

        // Logs an error when a currency package fails the cost check, but still shows it.
        if (item.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(item.packageCost))
        {
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }

		Popup p = PopupManager.CreateShopPackagePopup(item, null);
        CNShopPackagePopupContent m = (CNShopPackagePopupContent)p.content;
        m.onShopPackageBuySuccess += OnShopPackageBuySuccess;
        m.onShopPackageClose += ShowNextPopup;
        p.Show(true, true);
    }

    private void OnShopPackageBuySuccess()
    {
        DataManager.Instance.startPackBuyCount++;
    }

    /// <summary>
    /// Stops the current queue coroutine by name and marks the queue idle.
    /// </summary>
    private void StopQueuePopup()
    {
        StopCoroutine(curShowFucntion);
        popQueueIndex = -1;
        curCloseAction = null;
    }

    private void OnLevelStartClosed()
    {
        StartPopupQueue();
    }

    #endregion

    /// <summary>
    /// Any popup opened on the map halts the queue, so queued popups do not stack on it.
    /// </summary>
    private void OnMapPopupOpened()
    {
		StopQueuePopup();
    }

    private void OnMapPopupClosed()
    {
        // The queue stays off while the DoLevelAction chain still has a popup, chest or gift step
        // pending.
        if (_willOpenLevelPopup || _willChestUnlocked || _willUnlockedTimedRewardId != null)
        {
            return;
        }
        StartPopupQueue();
    }

    private void BindPopupOnMapEvent(Popup popup)
    {
        OnMapPopupOpened();
        // The close callback is found by name on this object, so renaming OnMapPopupClosed
        // requires changing this string.
        popup.SetCloseCallBack(gameObject, "OnMapPopupClosed");
    }
}
