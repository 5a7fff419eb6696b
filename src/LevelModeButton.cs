/*
 * Drives one side tab for a level set and mode. It slides the tab in and out along x with HOTween
 * tweens, dims and shifts it on deselection, and swaps to locked sprites. It shows a
 * finished/total level count and can run a countdown label toward an end time. Show, Hide and
 * Selected all take their target from GetPosition, which changes only x and keeps y and z from the
 * stored default. Init must run after Awake, because it writes to the icon renderer that Awake
 * looks up. Language, user and level-status events refresh the texts while the component is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using TMPro;

public class LevelModeButton : MonoBehaviour
{
    private const int maxHoursToVisible = 48;

    public enum VisibleStatus
    {
        Visible,
        WillVisible,
        Invisible,
        WillInvisible
    }

    [Header("Linked Objects")]
    public Button button;
    public SpriteRenderer infoBgRenderer;
    public TextMeshPro infoLabel;
    public GameObject lockIcon;
    public TextMeshPro timerLabel;
    public TextBadge badge;

    [Header("Sprites")]
    public Sprite infoBgSpriteOn;
    public Sprite infoBgSpriteOff;

    /// <summary>
    /// Tracks the shown or hidden state, including a slide still in progress. ChangePosition reads
    /// it to replay Show or Hide. Its default is Visible, the first enum member, so a move before
    /// any Show or Hide slides the tab in.
    /// </summary>
    private VisibleStatus   visibleStatus;
    private string          _levelSetName = Level.mainLevelSetName;
    private LevelMode       _levelMode;
    private bool            _isUnlocked = true;
    private bool            _isActive   = true;
    private bool            _isSelected;
    private SpriteRenderer  iconRenderer;
    private Sprite          iconSpriteOn;
    private Sprite          iconSpriteOff;
    private Vector3         defaultLocalPos;
    /// <summary>
    /// Selected tweens this field by name through HOTween, so renaming it breaks the colour
    /// animation.
    /// </summary>
    [System.NonSerialized]
    public Color            _color = Color.white;
    private long            _endTime;
    private bool            _isTimerRunning;
    private LevelModeButtonController   buttonController;
    private string txtDaysLeft;

    /// <summary>
    /// Target x values for a visible tab. A selected tab sits at onX, 0.1 further left than a
    /// deselected one at offX.
    /// </summary>
    public static readonly float onX  = -0.49f;
    [System.NonSerialized]
    public static readonly float offX = -0.39f;

    public string           levelSetName { get { return _levelSetName;  } }
    public LevelMode        levelMode    { get { return _levelMode;     } }
    public bool             isUnlocked   { get { return _isUnlocked;     } }
    public bool             isTimerRunning  { get { return _isTimerRunning; } }

    public bool isActive {
        get { return _isActive; }
        set { SetActive(value); }
    }

    void Awake() {

        // Look at status
        _isActive = button.isActive;

        // The icon renderer lives on the button's own object. Init, Unlocked and SetColor depend
        // on it.
        iconRenderer = button.gameObject.GetComponent<SpriteRenderer>();
        UpdateTexts();
        SetTimerLabelVisible(false);
        SetNewBadgeVisible(false);
        // Leaves the button inactive whatever state was read above. The controller assigns
        // isActive right after adding the button.
        isActive = false;
    }

    public void Init(string levelSetName, LevelMode levelMode, Vector3 position, Sprite iconOn, Sprite iconOff, LevelModeButtonController controller) {
        this._levelSetName = levelSetName;
        this._levelMode = levelMode;
        // The position is both applied and kept as the default that GetPosition later starts from.
        this.defaultLocalPos = transform.localPosition = position;
        this.iconSpriteOn = iconOn;
        this.iconSpriteOff = iconOff;
        this.iconRenderer.sprite = iconOn;
        this.infoBgRenderer.sprite = infoBgSpriteOn;
        this.buttonController = controller;
    }

    public void SetEndTime(long endTime) {
        // Compares against the current time in seconds. An end time equal to or before now stops
        // any running timer and never starts one.
        if (endTime > Ixtefen.Utils.GetGMTInSeconds()) {
            StartTimer(endTime);
        } else {
            StopTimer();
        }
    }

    public void Show(bool withAnimation = true, float delay = 0f) {

        // GetPosition ignores its isUnlocked argument, so only visibility and selection decide x.
        Vector3 toPosition = GetPosition(true, isUnlocked, _isSelected);

        if (withAnimation) {
            visibleStatus = VisibleStatus.WillVisible;
            // The button is disabled while it slides in. OnButtonShowAnimDidFinish re-enables it
            // only if isActive is still true.
            button.SetActive(false);
            HOTween.To(transform, 0.2f, new TweenParms().Delay(delay).Prop("localPosition", toPosition).Ease(EaseType.EaseOutSine).OnComplete(OnButtonShowAnimDidFinish));
        } else {
            visibleStatus = VisibleStatus.Visible;
            if (_isActive) button.SetActive(true);
            transform.localPosition = toPosition;
        }
    }

    void OnButtonShowAnimDidFinish() {
        visibleStatus = VisibleStatus.Visible;
        if (_isActive)  button.SetActive(true);
    }

    public void Hide(bool withAnimation = true, float delay = 0f) {

        // Presses are blocked at once, before the slide out to x = 0.8 begins.
        button.SetActive(false);
        Vector3 toPosition = GetPosition(false, false, false);

        if (withAnimation) {
            visibleStatus = VisibleStatus.WillInvisible;
            HOTween.To(transform, 0.2f, new TweenParms().Delay(delay).Prop("localPosition", toPosition).OnComplete(OnButtonHideAnimDidFinish).Ease(EaseType.EaseOutExpo));
        } else {
            visibleStatus = VisibleStatus.Invisible;
            transform.localPosition = toPosition;
        }
    }

    void OnButtonHideAnimDidFinish() {
        visibleStatus = VisibleStatus.Invisible;
        // Selection is cleared only when the animated hide finishes. A Hide(false) keeps
        // _isSelected.
        _isSelected = false;
    }

    public void ChangePosition(Vector3 position) {

        defaultLocalPos = position;

        // A pending show counts as visible and a pending hide as hidden. Either way the tab
        // slides, animated, to the new default.
        if(visibleStatus == VisibleStatus.Visible || visibleStatus == VisibleStatus.WillVisible) {
            Show();
        } else if (visibleStatus == VisibleStatus.Invisible || visibleStatus == VisibleStatus.WillInvisible) {
            Hide();
        }
    }

    public void Unlocked(bool unlocked) {

        _isUnlocked = unlocked;

        // Unlocking also refreshes the count label. Locking hides the label and shows the lock
        // icon.
        if(unlocked) {
            iconRenderer.sprite = iconSpriteOn;
            infoBgRenderer.sprite = infoBgSpriteOn;
            lockIcon.gameObject.SetActive(false);
            UpdateLevelStatus();
        } else {
            iconRenderer.sprite = iconSpriteOff;
            infoBgRenderer.sprite = infoBgSpriteOff;
            lockIcon.gameObject.SetActive(true);
            infoLabel.gameObject.SetActive(false);
        }
    }

    public void UnlockWithAnimation(float delay = 0) {
        StartCoroutine(_UnlockWithAnimation(delay));
    }

    private IEnumerator _UnlockWithAnimation(float delay) {

        yield return new WaitForSeconds(delay);

        // All three targets use the scale read at this moment. For a scale of 0.9, the sequence
        // pops to 1.15, holds 0.75 s, drops to 0.8, then returns to 0.9.
        Tweener t1 = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", transform.localScale + new Vector3(0.25f, 0.25f, 0f)));
        Tweener t2 = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", transform.localScale - new Vector3(0.1f, 0.1f, 0f)));
        Tweener t3 = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", transform.localScale));
        Sequence sq = new Sequence();
        sq.Append(t1);
        sq.AppendInterval(0.75f);
        sq.Append(t2);
        sq.Append(t3);
        sq.Play();

        Unlocked(true);

        AssetManager assetManager = AssetManager.Instance;
        if (assetManager != null) {
            // The effect appears 0.2 below the tab's world position. It is skipped when there is
            // no AssetManager instance or no asset under that name.
            GameObject animPrefab = assetManager.GetGameObject("Level Mode Unlock Anim");
            if (animPrefab != null) {
                GameObject anim = Instantiate(animPrefab);
                Vector3 pos = transform.position;
                pos.y -= 0.2f;
                anim.transform.position = pos;
            }
        }
    }

    public void Selected(bool selected, bool withAnimation = true, bool showPositionAnimation = true) {

        // Locked tabs ignore selection, so they keep their current colour and x.
        if (!_isUnlocked) return;

        _isSelected = selected;

        // A deselected tab dims to 60% grey. During the animation, UpdateColor pushes each tweened
        // _color value to the renderers.
        Color   toColor    = selected ? Color.white : new Color(0.6f, 0.6f, 0.6f);
        Vector3 toPosition = GetPosition(true, true, selected);

        if (withAnimation) {
            HOTween.To(this, 0.3f, new TweenParms().Prop("_color", toColor).OnUpdate(UpdateColor));
            // With showPositionAnimation false, only the colour animates and x stays where it is.
            if (showPositionAnimation) HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", toPosition).Ease(EaseType.EaseInOutSine));
        } else {
            _color = toColor;
            SetColor(toColor);
            transform.localPosition = toPosition;
        }
    }

    public void SetNewBadgeVisible(bool visible) {
        badge.gameObject.SetActive(visible);
        if (visible) badge.Init(newBadgeText, 0.55f, new Color(1f, 0.149f, 0.501f), Color.white);
    }

    string newBadgeText { get { return I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_NEW_BADGE"); } }

    void UpdateLevelStatus() {

        if(_isUnlocked) {
            DataManager dataManager = DataManager.Instance;
            infoLabel.gameObject.SetActive(true);
            // For 12 finished out of 40 the text reads "12/<#bfc3c2>40</color>", so TextMeshPro
            // draws the total in its own tint.
            infoLabel.text =        dataManager.GetLastFinishedLevel(levelSetName, levelMode) +
                            "/<#bfc3c2>" + dataManager.GetTotalLevelCount(levelSetName) + "</color>";
        }
    }

    void UpdateColor() {
        SetColor(_color);
    }

    void SetColor(Color color) {
        iconRenderer.color = color;
        infoLabel.faceColor = color;
        infoBgRenderer.color = color;
    }

    Vector3 GetPosition(bool isVisible, bool isUnlocked, bool isSelected) {

        // Example: a default of (-0.49, -1.25, 0) gives (-0.39, -1.25, 0) when visible and
        // deselected, and (0.8, -1.25, 0) when hidden.
        Vector3 outVector = defaultLocalPos;

        if (isVisible) {
            outVector.x = isSelected ? onX : offX;
        } else {
            outVector.x = 0.8f;
        }

        return outVector;
    }

    public void SetActive(bool active) {
        _isActive = active;
        button.SetActive(active);
        Debug.Log(active);
    }

    /// <summary>
    /// Each pass recomputes the remaining seconds, clamped at zero. It shows a day count when the
    /// day part exceeds one and hh:mm:ss otherwise, then waits 1 s or 0.2 s.
    /// </summary>
    private IEnumerator CheckTimer() {

        while (_isTimerRunning) {

            long diff = _endTime - Ixtefen.Utils.GetGMTInSeconds();

            if(diff < 0) {
                diff = 0;
            }

            int day, hour, min;

            Ixtefen.Utils.GetTimeWithDay(diff, out day, out hour, out min);

            if (day > 1) {

                SetTimerLabel(day);

            } else {

                int sec;

                Ixtefen.Utils.GetTime(diff, out hour, out min, out sec);

                SetTimerLabel(hour, min, sec);
            }

            // At zero the timer stops and _isTimerRunning becomes false, so the loop cannot run
            // again.
            if(diff == 0) {
                StopTimer();
            }

            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(day > 1 ? 1f : 0.2f));
        }
    }

    void StartTimer(long endTime) {
        
        // Repeat calls are ignored while running, so a new end time takes effect only after
        // StopTimer.
        if (_isTimerRunning) return;

        _endTime = endTime;
        _isTimerRunning = true;
        SetTimerLabelVisible(true);
        // The coroutine is started by name so that StopCoroutine("CheckTimer") can stop it. Unity
        // only stops string-started coroutines that way.
        StartCoroutine("CheckTimer");

        // A running timer shows the button object and notifies EventManager. StopTimer hides the
        // object and notifies again.
        UpdateButtonOfSpecialEvent("Weekly_3", true);
    }

    void StopTimer() {
        
        if (!_isTimerRunning) return;

        _isTimerRunning = false;
        StopCoroutine("CheckTimer");
        _endTime = 0;
        SetTimerLabelVisible(false);

        UpdateButtonOfSpecialEvent("Weekly_3", false);
    }

    void UpdateButtonOfSpecialEvent(string eventName, bool index) 
    {
        EventManager.SpecialEventAssetChanged(eventName);
        button.gameObject.SetActive(index);
    }
   
    private void SetTimerLabel(int days)
    {
        // txtDaysLeft is the localized format string loaded in UpdateTexts. The day count is its
        // argument.
        timerLabel.text = (string.Format(txtDaysLeft, days));
    }

    private void SetTimerLabel(int hour, int min, int sec) {
        // D2 pads each part to two digits, so 5 h 3 min 9 s prints "05:03:09".
        timerLabel.text = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
    }

    private void SetTimerLabelVisible(bool visible) {
        timerLabel.gameObject.SetActive(visible);
    }

    void On_ButtonUp(Button button) {
        // Presses are forwarded only after Init has supplied a controller.
        if(buttonController != null) {
            buttonController.OnButtonUp(_levelSetName, _levelMode);
        }
    }

    // Language ///////////

    void UpdateTexts() {
        txtDaysLeft = I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_DAYS_LEFT");
        // The badge is re-initialised only while it is shown in the hierarchy.
        if (badge.gameObject.activeInHierarchy) badge.Init(newBadgeText);
    }
    
    void OnLanguageChanged() {
        UpdateTexts();
    }

    void OnUserChaged(string playerId, UserData userData) {
        UpdateLevelStatus();
    }

    void OnAnyOfUserLevelStatusChanged() {
        UpdateLevelStatus();
    }

    /// <summary>
    /// Subscribing on enable and removing on both disable and destroy is harmless twice, since
    /// removing an absent C# delegate does nothing.
    /// </summary>
    protected virtual void OnEnable() {
        SubscribeEvents();
    }

    protected virtual void OnDisable() {
        UnsubscribeEvents();
    }
    
    protected virtual void OnDestroy() {
        UnsubscribeEvents();
    }
    
    void SubscribeEvents() {
        EventManager.OnLanguageChanged += OnLanguageChanged;
        EventManager.OnUserChanged += OnUserChaged;
        EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
    }
    
    void UnsubscribeEvents() {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
        EventManager.OnUserChanged -= OnUserChaged;
        EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
    }
}
