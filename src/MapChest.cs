/*
 * A map chest built on Button. It switches between closed, open-with-gift and collected looks,
 * either instantly or by playing an Animation clip. SetStatus stores the new status and an
 * optional callback, which Invoke fires after a fixed one second. While closed, an idle clip
 * replays at random 5 to 10 s intervals. Renderer visibility callbacks start and stop that idle
 * clip, and report, along with button presses, to the owning Map.
 */
using UnityEngine;

public class MapChest : Button {

    public enum ChestStatus {
        Closed          = 0,
        OpenFull        = 1,
        Collected       = 2
    }
    
    private ChestStatus _status;

    private Map _map;

    [SerializeField]
    private int _level;

    /// <summary>
    /// Used as a format string, with the level and the mode as its arguments in GetId.
    /// </summary>
    [SerializeField]
    private string      _id;

    [SerializeField]
    private Animation animController;

    [SerializeField]
    private AnimationClip openAnim;

    [SerializeField]
    private AnimationClip collectedAnim;

    [SerializeField]
    private AnimationClip idleAnim;

    [SerializeField]
    private GameObject goClosed;

    [SerializeField]
    private GameObject goOpenedContainer;

    [SerializeField]
    private GameObject goGiftContainer;

    [SerializeField]
    private SpriteRenderer spriteRendererClosed;

    [SerializeField]
    private SpriteRenderer spriteRendererButtom;

    [SerializeField]
    private SpriteRenderer spriteRendererButtomFront;

    [SerializeField]
    private SpriteRenderer spriteRendererLid;

    public int level {
        get { return _level; }
        set { SetLevel(value); }
    }

    private Color _color = Color.white;
    public Color color {
        get { return _color; }
        set { SetColor(value); }
    }

    public delegate void OnAnimComplete(MapChest mapChest);

    /// <summary>
    /// Only one pending callback is kept. Each SetStatus replaces it, with null when none is given.
    /// </summary>
    private OnAnimComplete onAnimComplete;

    public ChestStatus status {
        get { return _status; }
    }

    // Public //////////////////////////////////////////////////////////////////

    public void Init(Map map) {
        this._map = map;
    }

    public void Init(Map map, string id, int level) {
        this._map = map;
        this._id = id;
        this._level = level;
    }
    
    public void SetStatus(ChestStatus status, bool withAnimation = true, OnAnimComplete onAnimCompleteFunc = null) {
        
        // Setting the current status again returns early, so the new callback is neither stored
        // nor invoked.
        if (_status == status) {
            return;
        }

        _status = status;

        onAnimComplete = onAnimCompleteFunc;

        if(status == ChestStatus.Closed) {

            goClosed.SetActive(true);
            goOpenedContainer.SetActive(false);
            animController.Stop();

        } else if(status == ChestStatus.OpenFull) {

            goClosed.SetActive(false);

            if (withAnimation) {
                animController.Play(openAnim.name);
                // The callback fires after a fixed one second, whatever the clip's length.
                Invoke("OnAnimationDidFinish", 1f);
            } else {
                goOpenedContainer.SetActive(true);
                goGiftContainer.SetActive(true);
                animController.Stop();
            }

        } else if(status == ChestStatus.Collected) {

            goClosed.SetActive(false);

            if (withAnimation) {
                animController.Play(collectedAnim.name);
                Invoke("OnAnimationDidFinish", 1f);
            } else {
                goOpenedContainer.SetActive(true);
                goGiftContainer.SetActive(false);
                animController.Stop();
            }
        }
    }

    void OnAnimationDidFinish() {
        if (onAnimComplete != null) {
            onAnimComplete(this);
        }
        // Cleared after firing, so each SetStatus triggers its callback at most once.
        onAnimComplete = null;
    }

    void PlayIdleAnimation() {
        if (_status != ChestStatus.Closed) return;
        animController.Play(idleAnim.name);
        // The next idle replay is scheduled at random, and OnIdleAnimationDidFinish re-checks that
        // the chest is still closed.
        Invoke("OnIdleAnimationDidFinish", Random.Range(5f, 10f));
    }

    void StopIdleAnimation() {
        if (_status != ChestStatus.Closed) return;
        animController.Stop();
        CancelInvoke("OnIdleAnimationDidFinish");
    }

    void OnIdleAnimationDidFinish() {
        if(_status == ChestStatus.Closed)
            PlayIdleAnimation();
    }

    public void SetLevel(int level) {
        _level = level;
        // Also renames the GameObject, for example to "Chest - Level 7".
        name = "Chest - Level " + level;
    }

    public string GetId(LevelMode levelMode) {
        return string.Format(_id, _level, levelMode);
    }

    public void SetColor(Color color) {
        _color = color;
        // Chained assignment gives all four renderers the same colour.
        spriteRendererButtom.color = spriteRendererLid.color = spriteRendererClosed.color = spriteRendererButtomFront.color = color;
    }

    // On Events /////////////////////////////////////////////////////////////

    void OnRendererBecameVisible() {
        // Requires _map to have been set by an Init overload.
        PlayIdleAnimation();
        _map.OnChestVisible(this);
    }

    void OnRendererBecameInvisible() {
        StopIdleAnimation();
        _map.OnChestInvisible(this);
    }

    // On Button /////////////////////////////////////////////////////////////
    protected override void OnButtonDown() {
        base.OnButtonDown();
        _map.OnMapChestButtonDown(this);
    }

    protected override void OnButtonUp(bool byTouch) {
        base.OnButtonUp(byTouch);
        // Only touch releases reach the map. Other releases only run the base behaviour.
        if (byTouch) _map.OnMapChestButtonUp(this);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Cancels a pending completion so no callback fires after the chest is destroyed.
        CancelInvoke("OnAnimationDidFinish");
    }
}
