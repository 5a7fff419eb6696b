/*
 * Tutorials are lists of TutorialAction steps built by name. A tutorial is chosen with SetTutorial
 * and played with StartTutorial, which dims the screen and walks the steps. Each step ends through
 * CurrentActionCompleted, called by the handlers for slices, touches, bonus use or iron object
 * changes that match the step. When the list runs out the tutorial is stored as completed, while a
 * bonus step whose bonus is gone ends it without that. Event tutorials for bonus, cloud and smoke
 * bomb start only during play and when no tutorial is active.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the in-level tutorials: it picks the tutorial the level or an event calls for, plays its steps one by one
/// and tells the others through the Tutorial* and TutorialAction* events.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Darkness of the fade while a tutorial runs; fadeTime is its duration in seconds.
	/// </summary>
	private const float fadeAmount = 0.5f;

	private const float fadeTime = 0.3f;

	[Header("Prefabs")]
	public GameObject pointerPrefab;
	public CNTutorialLable labelPrefab;

	private GameController gameController;

	private DataManager dataManager;

	private string _currentTutorialName;

	private List<TutorialAction> actions = new List<TutorialAction>();

	/// <summary>
	/// Index of the current step; -1 before the first.
	/// </summary>
	private int actionIndex;

	/// <summary>
	/// True from StartTutorial until FinishTutorial; stops a second start.
	/// </summary>
	private bool isRunning;

	private TutorialAction _currentAction;

	private GameObject pointer;

	private CNTutorialLable label;

	/// <summary>
	/// The bonus the bonus-touch step waits for; null means it is gone.
	/// </summary>
	private Bonus tutorialBonus;

	public bool hasActiveTutorial
	{
		get { return !string.IsNullOrEmpty(_currentTutorialName); }
	}

	public string currentTutorialName
	{
		get { return _currentTutorialName; }
	}

	public TutorialAction currentAction
	{
		get { return _currentAction; }
	}

	/// <summary>
	/// Sets up the tutorial of this level, if it has one that the player has not completed.
	/// </summary>
	public void Init(GameController controller)
	{
		gameController = controller;
		dataManager = DataManager.Instance;

		// The first-level tutorial is checked before the ninja one; the first match wins, so a
		// level gets at most one.
		foreach (string name in new string[] { Tutorial.TUTORIAL_FIRST_LEVEL, Tutorial.TUTORIAL_NINJA_MODE })
		{
			if (TutorialSuitableForThisLevel(name, controller.levelSetName, controller.levelMode, controller.level))
			{
				SetTutorial(name);

				break;
			}
		}
	}

	/// <summary>
	/// True when the tutorial is in the tutorial data, not completed yet, and (for a level tutorial) meant for this level.
	/// </summary>
	public bool TutorialSuitableForThisLevel(string name, string levelSetName, LevelMode levelMode, int level)
	{
		// An empty or completed name never qualifies, whatever the level.
		if (string.IsNullOrEmpty(name) || dataManager.IsTutorialCompleted(name))
		{
			return false;
		}

		TutorialData[] tutorialsData = dataManager.tutorialsData;

		if (tutorialsData == null || System.Array.Find(tutorialsData, data => data.name == name) == null)
		{
			return false;
		}

		if (name == Tutorial.TUTORIAL_FIRST_LEVEL)
		{
			return levelSetName == Level.mainLevelSetName && levelMode != LevelMode.Ninja && level == 1;
		}

		if (name == Tutorial.TUTORIAL_NINJA_MODE)
		{
			return levelSetName == Level.mainLevelSetName && levelMode == LevelMode.Ninja && level == 1;
		}

		// Any other tutorial, such as the event ones, fits every level once it is in the data and
		// not completed.
		return true;
	}

	/// <summary>
	/// Makes the tutorial the active one; StartTutorial plays it.
	/// </summary>
	public void SetTutorial(string name)
	{
		_currentTutorialName = name;

		actions = CreateActions(name);

		// Set to -1, so the first NextAction lands on step 0.
		actionIndex = -1;

		isRunning = false;
	}

	public void StartTutorial()
	{
		if (!hasActiveTutorial || isRunning)
		{
			return;
		}

		isRunning = true;

		EventManager.TutorialStart(_currentTutorialName);

		EventManager.FadeToBlack(fadeAmount, fadeTime);

		NextAction();
	}

	/// <summary>
	/// The player did what the current step asked; the next step follows.
	/// </summary>
	public void CurrentActionCompleted()
	{
		if (_currentAction == null)
		{
			return;
		}

		EndCurrentAction();

		NextAction();
	}

	/// <summary>
	/// During a tutorial only the cut of a slash step is allowed.
	/// </summary>
	public bool IsCorrectSlice(iSlash.IntersectionPoint point1, iSlash.IntersectionPoint point2)
	{
		// Also rejects a cut whose two points are equal.
		return _currentAction != null && _currentAction.type == TutorialAction.TutorialActionType.Slash && !iSlash.IntersectionPoint.EqualToPoint(point1, point2);
	}

	private List<TutorialAction> CreateActions(string name)
	{
		List<TutorialAction> list = new List<TutorialAction>();

		if (name == Tutorial.TUTORIAL_FIRST_LEVEL)
		{
			list.Add(new TutorialAction(TutorialAction.TutorialActionType.Slash, "FirstSlash"));
			list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "SlashPointRibbon"));
			list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "RetryTimeRibbon"));
		}
		else if (name == Tutorial.TUTORIAL_NINJA_MODE)
		{
			list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "NinjaPointSlashCounter"));
		}
		else if (name == Tutorial.TUTORIAL_BONUS_TOUCH)
		{
			list.Add(new TutorialAction(TutorialAction.TutorialActionType.Bonus, "BonusTouch"));
		}
		else if (name == Tutorial.TUTORIAL_CLOUD)
		{
			list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "CloudInfo"));
		}
		else if (name == Tutorial.TUTORIAL_SMOKE_BOMB)
		{
			list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "SmokeBombInfo"));
		}
		else if (Tutorial.IsBoosterTutorial(name))
		{
			// Cuts as many characters as "Booster" has from the end and parses the rest:
			// "ThunderboltBooster" gives Thunderbolt; text that matches no BoosterType makes
			// Enum.Parse throw.
			BoosterType boosterType = (BoosterType)System.Enum.Parse(typeof(BoosterType), name.Substring(0, name.Length - "Booster".Length));

			list.Add(new TutorialBoosterAction(boosterType + "Touch", boosterType));

			if (boosterType == BoosterType.Thunderbolt)
			{
				list.Add(new TutorialPointAction(TutorialAction.TutorialActionType.Point, "ThunderboltConfirm"));
			}
		}

		// An unknown name gives an empty list, and starting it finishes it at once as completed.
		return list;
	}

	private void NextAction()
	{
		actionIndex++;

		// Running past the last step is how a tutorial normally gets completed.
		if (actionIndex >= actions.Count)
		{
			FinishTutorial(true);

			return;
		}

		_currentAction = actions[actionIndex];

		// Listeners hear ready before the hints appear, and start after they are shown.
		EventManager.TutorialActionReady(_currentAction);

		ShowHints(_currentAction);

		EventManager.TutorialActionStart(_currentAction);
	}

	private void EndCurrentAction()
	{
		TutorialAction action = _currentAction;

		// Cleared before TutorialActionEnd, so its listeners see no current step.
		_currentAction = null;

		HideHints();

		EventManager.TutorialActionEnd(action);
	}

	/// <summary>
	/// Ends the tutorial; it counts as completed only when all its steps were done.
	/// </summary>
	private void FinishTutorial(bool completed)
	{
		string name = _currentTutorialName;

		if (completed)
		{
			dataManager.TutorialCompleted(name);
		}

		// Cleared before the events, so hasActiveTutorial is already false for their listeners.
		_currentTutorialName = null;

		actions.Clear();

		isRunning = false;

		tutorialBonus = null;

		EventManager.FadeToWhite(fadeTime);

		EventManager.TutorialComplete(name);
	}

	private void ShowHints(TutorialAction action)
	{
		TutorialPointAction pointAction = action as TutorialPointAction;

		// A pointer appears only for point steps with a positive scale.
		if (pointAction != null && pointAction.scale > 0 && pointerPrefab != null)
		{
			pointer = Instantiate(pointerPrefab);

			pointer.transform.position = pointAction.position;

			pointer.transform.localScale = Vector3.one * pointAction.scale;
		}

		if (labelPrefab != null)
		{
			label = Instantiate(labelPrefab);

			// The text key is "TUTORIAL/" plus the step name in capitals: "FirstSlash" gives
			// "TUTORIAL/FIRSTSLASH".
			label.Init(Vector2.zero, "TUTORIAL/" + action.name.ToUpper());
		}
	}

	private void HideHints()
	{
		if (pointer != null)
		{
			Destroy(pointer);

			pointer = null;
		}

		if (label != null)
		{
			label.InDestroy();

			label = null;
		}
	}

	void Update()
	{
		// A bonus that falls away uncaught ends its tutorial unfinished.
		if (tutorialBonus == null && _currentAction != null && _currentAction.type == TutorialAction.TutorialActionType.Bonus)
		{
			EndCurrentAction();

			FinishTutorial(false);
		}
	}

	private void StartEventTutorial(string name)
	{
		// Only one tutorial at a time, and only during play.
		if (hasActiveTutorial || gameController == null || gameController.status != GameStatus.Playing)
		{
			return;
		}

		if (TutorialSuitableForThisLevel(name, gameController.levelSetName, gameController.levelMode, gameController.level))
		{
			SetTutorial(name);

			StartTutorial();
		}
	}

	private void OnShapeSliced(float slicePercentage)
	{
		if (_currentAction != null && _currentAction.type == TutorialAction.TutorialActionType.Slash)
		{
			CurrentActionCompleted();
		}
	}

	private void OnTouchStart(Gesture gesture)
	{
		// Any touch ends a point step, except ThunderboltConfirm, which waits for
		// OnIronObjectCountChanged.
		if (_currentAction != null && _currentAction.type == TutorialAction.TutorialActionType.Point && _currentAction.name != "ThunderboltConfirm")
		{
			CurrentActionCompleted();
		}
	}

	private void OnIronObjectCountChanged()
	{
		if (_currentAction != null && _currentAction.name == "ThunderboltConfirm")
		{
			CurrentActionCompleted();
		}
	}

	private void OnBonusThrowed(Bonus bonus)
	{
		StartEventTutorial(Tutorial.TUTORIAL_BONUS_TOUCH);

		// Set in the same call that started the step, before the next Update, which would
		// otherwise end the step for lack of a bonus.
		if (_currentTutorialName == Tutorial.TUTORIAL_BONUS_TOUCH)
		{
			tutorialBonus = bonus;
		}
	}

	private void OnBonusUsed(Bonus bonus)
	{
		// Any used bonus completes the step, not only tutorialBonus.
		if (_currentAction != null && _currentAction.type == TutorialAction.TutorialActionType.Bonus)
		{
			tutorialBonus = null;

			CurrentActionCompleted();
		}
	}

	private void OnCloudEnterScreen()
	{
		StartEventTutorial(Tutorial.TUTORIAL_CLOUD);
	}

	private void OnBossSmokeStart()
	{
		StartEventTutorial(Tutorial.TUTORIAL_SMOKE_BOMB);
	}

	void OnEnable()
	{
		EventManager.OnShapeSliced += OnShapeSliced;
		EventManager.OnIronObjectCountChanged += OnIronObjectCountChanged;
		EventManager.OnBonusThrowed += OnBonusThrowed;
		EventManager.OnBonusUsed += OnBonusUsed;
		EventManager.OnCloudEnterScreen += OnCloudEnterScreen;
		EventManager.OnBossSmokeStart += OnBossSmokeStart;

		EasyTouch.On_TouchStart += OnTouchStart;
	}

	void OnDisable()
	{
		EventManager.OnShapeSliced -= OnShapeSliced;
		EventManager.OnIronObjectCountChanged -= OnIronObjectCountChanged;
		EventManager.OnBonusThrowed -= OnBonusThrowed;
		EventManager.OnBonusUsed -= OnBonusUsed;
		EventManager.OnCloudEnterScreen -= OnCloudEnterScreen;
		EventManager.OnBossSmokeStart -= OnBossSmokeStart;

		EasyTouch.On_TouchStart -= OnTouchStart;
	}
}
