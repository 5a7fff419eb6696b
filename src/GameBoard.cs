/*
 * Lays out and drives the in-game bottom bar. Init stores the controller, then sizes and places
 * the pause button, optional energy button, life bar, booster slots and background to fit the
 * screen width. Booster slots are filled in order with counts from DataManager and kept current by
 * EventManager callbacks. Presses travel from button down/up messages to boosterCtrl, and a lazily
 * created confirm popup deactivates the bar while it shows and is destroyed when it hides.
 * Tutorial events narrow interaction to the pause button and the booster the current action
 * targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameBoard : MonoBehaviour {

	#region Public Fields

	/// <summary>
	/// Fixed slot order of the boosters; GetBoosterButtonsType maps a type to its index in this
	/// same order.
	/// </summary>
	public static BoosterType[] boosterDisplayOrder = new BoosterType[] 
	{ BoosterType.Shield, BoosterType.Bomb, BoosterType.Thunderbolt, BoosterType.PowerSlash, BoosterType.DragonBreath }; 


	[Header("Prefabs")]
	public GameObject confirmPopupPrefab;

	[Header("Linked Objects")]
	public BoosterController boosterCtrl;
	public GameBoardButton pauseButton;
    public EnergyButton energyButton;
    public List<BoosterButton> boosterButtons;
	public SpriteRenderer boardBg;
    public CNLifeBar lifeBar;

	public bool isShowEnergyButton = false;
    public GameObject recordingPoint;
    public SpriteRenderer recordingPointRender;
    public Sprite redPointLight;
    public Sprite redPointGray;
    public GameObject tipRoot;
    /// <summary>
    /// Slot 4 is the last of the five display slots, so boosterButtons needs at least five entries.
    /// </summary>
    public BoosterButton extraBoosterButton
    {
		get{ return boosterButtons [4]; }
	}

	/// <summary>
	/// Width and height of the laid-out bar, set at the end of InitBoard and zero before Init runs;
	/// the width also becomes the confirm popup's width.
	/// </summary>
	public Vector2 size
	{
		get
		{
			return _size;
		}
	}

	public GameController gameController
	{
		get
		{
			return _gameController;
		}
	}
	#endregion // Public Fields

	#region Private Fields

	private Vector2 _size = Vector2.zero;
	private GameController _gameController;
	private DataManager dataManager;

	#region Booster Button Pressing Logic

	/// <summary>
	/// Booster type under the last button-down; a button-up acts only when it matches, and it is
	/// reset to None afterwards.
	/// </summary>
	private BoosterType pressedBoosterButton;
	private BoosterConfirmPopup confirmPopup;

	#endregion // Booster Button Pressing Logic

	#region Tutorial Variables

	/// <summary>
	/// Set between OnTutorialStart and OnTutorialComplete; while set, enabling interaction only
	/// wakes the pause button and the tutorial's booster.
	/// </summary>
	private bool isTutorialModeEnabled;
	/// <summary>
	/// Booster the current tutorial action targets, or None between actions.
	/// </summary>
	private BoosterType activeTouchTutorialBoosterType;
	/// <summary>
	/// True when OnTutorialActionReady raised a zero count to one, so OnTutorialActionEnd knows to
	/// take it back.
	/// </summary>
	private bool boosterCountIncreasedForTutorial;

	#endregion // Tutorial Variables

	#endregion // Private Fields

	#region MonoBehaviour Lifecycle

	void Awake()
	{
		dataManager = DataManager.Instance;
	}

	#endregion // MonoBehaviour Lifecycle

	#region GameBoard Functions

	/// <summary>
	/// Must run before slots are filled, because SetBoosterButton reads gameController.levelData
	/// for DragonBreath.
	/// </summary>
	public void Init(GameController controller)
	{
		_gameController = controller;
		InitBoard();
	}

	#endregion // GameBoard Functions

	#region Controller Functions

	private void InitBoard ()
	{
		float screenWidth = Device.orthoScreenWidth;
		float screenHeight = Device.orthoScreenHeight;
		// Screen width at 100 units per world unit, the scale the 95 and 45 origin widths are
		// given in.
		float screenUnitWidth = screenWidth * 100.0f;

		float buttonOriginWidth = 95.0f;
		float pauseOriginWidth = 45.0f;
		float distanceMin = 0.2f;
		float reserved = 0.140625f;

		// Each button gets 0.140625 of the screen width, capped at 1.075 times its origin size:
		// screenWidth 10 gives 1000*0.140625/95 ≈ 1.48, capped to 1.075.
		float buttonScaleRatio = Mathf.Min (screenUnitWidth * reserved / buttonOriginWidth,1.075f);

		float buttonWidth = buttonOriginWidth * buttonScaleRatio / 100.0f;
		float pauseWidth = pauseOriginWidth * buttonScaleRatio / 100.0f;
		// Booster buttons plus one button-wide slot, which the life bar takes after the pause
		// button.
		int buttonCount = boosterButtons.Count + 1;
		float buttonTotalWidth = buttonWidth * buttonCount + pauseWidth;

		float padding = 0.0f;
		// Leftover width is spread over buttonCount+2 gaps. With screenWidth 10, five boosters and
		// ratio 1.075, buttons are 1.02125 wide and pause 0.48375, totalling 6.61125, so distance
		// = 3.38875/8 ≈ 0.42.
		float distance = (screenWidth - buttonTotalWidth) / (buttonCount + 2);
		// Gaps wider than distanceMin are clamped to it and the spare width becomes equal side
		// margins: in the example distance becomes 0.2 and padding (10 - 7.81125)/2 ≈ 1.09.
		// Narrower gaps double as the margin.
		if(distanceMin > 0.0f && distance > distanceMin)
		{
			distance = distanceMin;
			padding = (screenWidth -(buttonTotalWidth + distance * buttonCount)) * 0.5f;
		}
		else
		{
			padding = distance;
		}

		// Raises every element by half the growth of a 95-unit button, in world units: ratio 1.075
		// gives 0.075*95/200 ≈ 0.036.
		float posY = (buttonScaleRatio - 1.0f) * buttonOriginWidth/200.0f;

		// Pause button centre is the left edge (-screenWidth/2 for a view centred on x 0) plus the
		// margin plus half its width.
		float posX = (-screenWidth * 0.5f) + padding + pauseWidth * 0.5f ;
		Vector3 pos = pauseButton.transform.localPosition;
		pos.x = posX;
		pos.y += posY;
		pauseButton.SetPostionAndScale(pos,buttonScaleRatio);

		// World y read before any move, so the bar height below still has a value when the energy
		// button is sent away.
		float energyButtonY = energyButton.transform.position.y + posY;
		if (isShowEnergyButton) {

			posX += pauseWidth * 0.5f + buttonWidth * 0.5f + distance;
			pos = energyButton.transform.localPosition;
			pos.x = posX;
			pos.y += posY;
			energyButton.SetPostionAndScale(pos,buttonScaleRatio);
		} else {
			// Hidden energy button is moved 1000 units off on every axis and deactivated, and
			// takes no slot.
			pos = energyButton.transform.localPosition;
			pos -= Vector3.one * 1000.0f;
			energyButton.SetPostionAndScale(pos,buttonScaleRatio);
			energyButton.SetActive(false);
		}

        // One step from the current posX to the life bar's centre; when the energy button is shown
        // this starts from it, pushing the life bar and boosters one slot right.
        posX += pauseWidth * 0.5f + buttonWidth * 0.5f + distance;
        pos = lifeBar.transform.localPosition;
        pos.x = posX;
        pos.y += posY;
        lifeBar.SetPostionAndScale(pos, buttonScaleRatio);


		// Each booster centre is one button width plus one gap past the previous centre.
		foreach(BoosterButton button in boosterButtons)
		{
			posX += buttonWidth + distance;
			pos = button.transform.localPosition;
			pos.x = posX;
			pos.y += posY;
			button.SetPostionAndScale(pos,buttonScaleRatio);
		}

		Transform boardBgTransform = boardBg.transform;
		Vector2 bgSize = boardBg.bounds.size;

		// Background is stretched only horizontally and only when narrower than the screen: 6 wide
		// on a 10-wide screen gives x scale 1.67.
		if(bgSize.x < screenWidth)
		{
			boardBgTransform.localScale = new Vector3((screenWidth/ bgSize.x),1.0f,1.0f);
		}

		pos = boardBgTransform.localPosition;
		pos.y += posY;
		boardBgTransform.localPosition = pos;
        // Recording indicator takes the pause button's x and keeps its own y and z.
        recordingPoint.transform.position = new Vector3(pauseButton.transform.position.x, recordingPoint.transform.position.y, recordingPoint.transform.position.z);
        // All button and pause widths plus one gap per slot: 6.61125 + 1.2 = 7.81125 in the
        // example.
        _size.x = buttonTotalWidth + distance * buttonCount ;
		// Half the screen height plus the energy button's y plus half a 95-unit button, i.e. the
		// top of the bar measured from the bottom of a view centred at y 0.
		_size.y = screenHeight * 0.5f + (isShowEnergyButton ? energyButton.transform.position.y : energyButtonY) + buttonOriginWidth / 200.0f;

        // Indicator blinks only while UReplayKit reports a recording; otherwise it is hidden.
        if (UReplayKit.IsRecording)
        {
            StartCoroutine(RecordingPointBlink());
        }
        else
        {
            recordingPoint.SetActive(false);
        }

        tipRoot.transform.position = new Vector3(0f, 4.5604f, 0);

    }
    /// <summary>
    /// Swaps between the lit and grey sprites once a second, each pass starting a fresh coroutine
    /// for the next; Unity stops it when the object is deactivated or destroyed.
    /// </summary>
    private IEnumerator RecordingPointBlink()
    {
        if (recordingPointRender.sprite != redPointLight)
        {
            recordingPointRender.sprite = redPointLight;
        } else
        {
            recordingPointRender.sprite = redPointGray;
        }
        yield return new WaitForSeconds(1f);
        StartCoroutine(RecordingPointBlink());
    }

	#endregion // Controller Functions

	#region Events

	/// <summary>
	/// Only the button named "Pause" is handled: it logs an analytics event, then asks the game
	/// controller via SendMessage to pause.
	/// </summary>
	void On_ButtonUp(Button button)
	{
		switch(button.buttonName)
		{
		case "Pause":
			Yodo1SDK.CustomEvent("Playing_Click_Pause", null);
		gameController.SendMessage ("OnPauseButtonPressed");
			break;
		}
	}

    /// <summary>
    /// Maps a type to its slot index in boosterDisplayOrder and returns the type that slot
    /// currently holds, which can differ from the argument; types outside the five give None.
    /// </summary>
    public BoosterType GetBoosterButtonsType(BoosterType boosterType)
    {
        int buttonIndex = -1;
        switch(boosterType)
        {
            case BoosterType.Shield:
                buttonIndex = 0;
                break;
            case BoosterType.Bomb:
                buttonIndex = 1;
                break;
            case BoosterType.Thunderbolt:
                buttonIndex = 2;
                break;
            case BoosterType.PowerSlash:
                buttonIndex = 3;
                break;
            case BoosterType.DragonBreath:
                buttonIndex = 4;
                break;
        }
        return (buttonIndex >= 0) ? boosterButtons[buttonIndex].boosterType : BoosterType.None;
    }

	/// <summary>
	/// Fills empty slots in list order; unlockedBooster is skipped here and can be placed later
	/// through AddBoosterButton.
	/// </summary>
	public void SetBoosterButtons(List<BoosterType> boosters, BoosterType unlockedBooster)
	{
		foreach (BoosterType type in boosters)
		{
			if (type != unlockedBooster)
				AddBoosterButton (type, false);
		}
	}

	/// <summary>
	/// Takes the first slot whose type is None; when every slot is taken the type is dropped, and a
	/// type already shown is not checked for.
	/// </summary>
	public void AddBoosterButton(BoosterType type, bool withUnlockAnimation = false)
	{
		foreach (BoosterButton button in boosterButtons)
		{
			if (button.boosterType == BoosterType.None)
			{
				SetBoosterButton (button, type);
				if (withUnlockAnimation) {
					button.ShowUnlockAnim ();
				}
				break;
			}
		}
	}

	void OnBoosterButtonUnlockAnimDidFinish(BoosterButton button)
	{
        gameController.gameObject.SendMessage("OnBoosterUnlockAnimDidFinish", button);

    }

	/// <summary>
	/// Shows the stored count, first topping an empty stock up by whatever FillInGameItem returns.
	/// </summary>
	void SetBoosterButton(BoosterButton button, BoosterType type)
	{
		button.SetBoosterType (type);
		if (type != BoosterType.None)
		{
			var inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
			var count = inGameItem.count;

			if (count <= 0)
			{
				count += dataManager.FillInGameItem(inGameItem);
			}

			button.SetCount(count);

			// Dragon breath is usable only when the level has a fire obstacle.
			if(button.boosterType == BoosterType.DragonBreath)
			{
				LevelData dd = this.gameController.levelData;
				
				if(LevelData.HasFireObstacle(dd))
				{
					button.SetBoosterEnabled(true);
				}else{
					button.SetBoosterEnabled(false);
				}
			}
				
			var timeCost = inGameItem.settings.timeCost;
			// If the stock is still empty after the fill and the item refills over time, the
			// button's timer starts from fillStartTime with timeCost.amount.
			if (count <= 0 && timeCost.autoFillEnabled)
			{
				button.StartTimer(inGameItem.fillStartTime, timeCost.amount);
			}
		}
	}

    // 获取当前东西的button
	BoosterButton GetBoosterButton(BoosterType type)
	{
		// First slot holding the type, or null when none shows it.
		foreach (BoosterButton button in boosterButtons)
		{
			if (button.boosterType == type)
				return button;
		}
        return null;
	}

    // 设置当前组件的状态
	void SetButtonsActive(bool isActive)
	{
		// Every booster, the energy button and the pause button switch together, regardless of
		// tutorial mode.
		foreach (BoosterButton button in boosterButtons)
		{
			button.isActive = isActive;
		}
        energyButton.isActive = isActive;
        SetPauseButtonActive(isActive);
	}

	/// <summary>
	/// Disabling always switches everything off. Enabling during a tutorial wakes only the pause
	/// button and the current action's booster. The popup's input follows the flag either way.
	/// </summary>
	public void SetInteractionEnabled(bool enabled)
	{
		if (!isTutorialModeEnabled || !enabled) {
			SetButtonsActive (enabled);
		} else {
			SetPauseButtonActive(true);
			if(activeTouchTutorialBoosterType != BoosterType.None)
				SetBoosterButtonActive(activeTouchTutorialBoosterType, true);					
		}

		if (confirmPopup != null)
		{
            confirmPopup.SetInputEnabled(enabled);
		}
	}

	public void SetBoosterButtonActive(BoosterType type, bool isActive)
	{
		BoosterButton button = GetBoosterButton(type);
		if (button != null)
			button.isActive = isActive;
	}
    // 设置道具的可选状态 
	public void SetBoosterButtonEnabled(BoosterType type, bool enabled)
	{
		BoosterButton button = GetBoosterButton(type);
		if (button != null)
			button.SetBoosterEnabled(enabled);
	}
    // 获取当前设置状态
	public bool isPauseButtonActive
	{
		get 
		{
			return pauseButton.isActive;
		}
	}

	public void SetPauseButtonActive(bool isActive)
	{
		pauseButton.isActive = isActive;
	}

	/// <summary>
	/// Keeps a slot in step with stock changes; non-booster items and boosters without a slot are
	/// ignored.
	/// </summary>
	void OnInGameItemChanged(InGameItem item)
	{
		var boosterType = InGameItemKeys.GetBoosterType(item.settings.key);
		if (boosterType == BoosterType.None)
			return;

		var button = GetBoosterButton(boosterType);
		if (button == null)
			return;

		var count = item.count;
		button.SetCount(count);

		var timeCost = item.settings.timeCost;
		// The timer runs only at exactly zero with auto-fill on; any other count stops a running
		// timer.
		if (count == 0 && timeCost.autoFillEnabled)
		{
			button.StartTimer(item.fillStartTime, timeCost.amount);
		}
		else if (button.isTimerRunning)
		{
			button.StopTimer();
		}
	}
    // 显示 popup，传入当前的状态
	public void ShowConfirmPopup(BoosterType type, bool isTutorialMode = false)
	{
		// Built on first use as a child of the board, 5.42 units below it and as wide as the bar;
		// isTutorialMode applies only at creation, so an existing popup keeps its mode.
		if (confirmPopup == null)
		{
            confirmPopup = GameObject.Instantiate(confirmPopupPrefab).GetComponent<BoosterConfirmPopup>();
			confirmPopup.transform.parent = transform;
			confirmPopup.transform.localPosition = new Vector3(0.0f, -5.42f, 0.0f);
			confirmPopup.Init(this, _size.x, isTutorialMode);
		}

		confirmPopup.Show(type);
	}

	public void CloseConfirmPopup()
	{
		if (confirmPopup == null)
			return;

		confirmPopup.Hide();
	}

    // 改变当前的状态
	void OnConfirmPopupWillVisible()
	{
		// The whole bar, pause included, goes inactive while the popup shows.
		SetButtonsActive(false);
	}

	void OnConfirmPopupInvisible()
	{
		// Reactivates the bar, then destroys the popup and clears the field so the next
		// ShowConfirmPopup builds a new one.
		SetButtonsActive(true);

		Destroy(confirmPopup.gameObject);
		confirmPopup = null;
	}

    // 按压住的时候调用
	void OnBoosterButtonDown(BoosterButton button)
	{
		// Remembers which booster the press started on.
		pressedBoosterButton = button.boosterType;
	}

    // 按压了的时候抬起手
	void OnBoosterButtonUp(BoosterButton button)
	{
		BoosterType type = button.boosterType;
		// A release counts only when it ends on the booster the press began on; empty slots are
		// ignored.
		if (type == BoosterType.None || type != pressedBoosterButton)
			return;

		pressedBoosterButton = BoosterType.None;

		// The press counts as the tutorial step only in tutorial mode and on the booster the
		// current action targets.
		var buttonTouchIsForTutorial = isTutorialModeEnabled && button.boosterType == activeTouchTutorialBoosterType; 
		boosterCtrl.BoosterButtonPressed(button, buttonTouchIsForTutorial);
	}

	/// <summary>
	/// Popup button callbacks are passed straight to boosterCtrl.
	/// </summary>
	public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode)
	{
		boosterCtrl.OnConfirmPopupOkButtonPressed(boosterType, isTutorialMode);
	}

	public void OnConfirmPopupCancelButtonPressed(BoosterType boosterType)
	{
		boosterCtrl.OnConfirmPopupCancelButtonPressed(boosterType);
	}
    // 新手教程开始
	void OnTutorialStart(string tutorialName)
	{		
		// Mode is set first so later enables stay narrowed; everything goes off, only pause comes
		// back, and any open popup is cancelled through boosterCtrl.
		isTutorialModeEnabled = true;
		SetInteractionEnabled(false);
		SetPauseButtonActive(true);
		
		if (confirmPopup != null)
			boosterCtrl.CancelConfirmPopup(confirmPopup.boosterType);
	}

	void OnTutorialComplete(string tutorialName)
	{
		// Clearing the mode first lets SetInteractionEnabled(true) restore every button.
		isTutorialModeEnabled = false;
		SetInteractionEnabled(true);
	}

    /// <summary>
    /// 教程当前的boosterAction，如果是booster类型的action
    /// </summary>
	void OnTutorialActionReady(TutorialAction action)
	{
		if(action.type == TutorialAction.TutorialActionType.Booster)
		{
			activeTouchTutorialBoosterType = ((TutorialBoosterAction)action).boosterType;
			var button = GetBoosterButton(activeTouchTutorialBoosterType);
			// When a slot shows the target, the action gets the button's world position and 1.4f,
			// and the button is activated and enabled.
			if(button != null)
			{
				((TutorialBoosterAction)action).SetProperties(button.transform.position, 1.4f);
			
				SetBoosterButtonActive(activeTouchTutorialBoosterType, true);
				SetBoosterButtonEnabled(activeTouchTutorialBoosterType, true);
				
				// An empty button is raised to one so the step can be performed; the flag lets
				// OnTutorialActionEnd take it back.
				if(button.count == 0)
				{
					button.count++;
					boosterCountIncreasedForTutorial = true;
				}
                
			}
            
		}
	}

	void OnTutorialActionEnd(TutorialAction action)
	{
		if(action.type == TutorialAction.TutorialActionType.Booster)
		{
			var type = ((TutorialBoosterAction)action).boosterType;
			// Deactivates the target, undoes the temporary count if one was added, then clears the
			// target.
			SetBoosterButtonActive(type, false);
			
			var button = GetBoosterButton(type);
			if(boosterCountIncreasedForTutorial)
			{
				button.count--;
				boosterCountIncreasedForTutorial = false;
			}
			
			activeTouchTutorialBoosterType = BoosterType.None;
		}
	}
    void OnItemRecommend(BoosterType boosterType)
    {
        BoosterButton button = GetBoosterButton(boosterType);
        if(button == null)
        {
            return;
        }
        // Reads the stock with the booster type's name as the key.
        int count = dataManager.GetInGameItem(boosterType.ToString()).count;
        button.SetCount(count);
    }
    void OnGameLateReset()
    {
        if (boosterButtons == null)
        {
            return;
        }
        // Re-reads the stock of every filled slot after a reset; null entries and empty slots are
        // skipped.
        foreach (var item in boosterButtons)
        {
            if (item != null && item.boosterType != BoosterType.None)
            {
                int count = dataManager.GetInGameItem(item.boosterType.ToString()).count;
                item.SetCount(count);
            }
        }
    }
    #endregion // Events

    #region Cleanup

    void OnEnable()
	{
		// Each subscription is removed in UnregisterEvents, which OnDisable and OnDestroy both
		// call.
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
		EventManager.OnTutorialActionReady += OnTutorialActionReady;
		EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
        EventManager.OnItemRecommend += OnItemRecommend;
        EventManager.OnGameLateReset += OnGameLateReset;
		BoosterConfirmPopup.OnPopupWillVisible += OnConfirmPopupWillVisible;
		BoosterConfirmPopup.OnPopupInvisible += OnConfirmPopupInvisible;
	}
	
	void OnDisable()
	{
		UnregisterEvents();
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
		Dispose();
	}
	
	void UnregisterEvents()
	{
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
		EventManager.OnTutorialActionReady -= OnTutorialActionReady;
		EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
        EventManager.OnItemRecommend -= OnItemRecommend;
        EventManager.OnGameLateReset -= OnGameLateReset;
        BoosterConfirmPopup.OnPopupWillVisible -= OnConfirmPopupWillVisible;
		BoosterConfirmPopup.OnPopupInvisible -= OnConfirmPopupInvisible;
	}
	
	/// <summary>
	/// Runs after unsubscribing; the board's references are unusable afterwards.
	/// </summary>
	private void Dispose()
	{
		_gameController = null;
		confirmPopup = null;
		
		boosterCtrl = null;
		pauseButton = null;
        energyButton = null;
        boosterButtons = null;
		boardBg = null;
        lifeBar = null;

        recordingPoint = null;
        recordingPointRender = null;
        redPointLight = null;
        redPointGray = null;

        confirmPopupPrefab = null;
    }
	
	#endregion // Cleanup
}
