/*
 * Plays the first-launch opening comic, driven by an Animator. AnimationEventListener relays the
 * animation's int and string frame events to OpeningComic, which tracks the current step and
 * toggles the skip and continue controls. Background taps advance one animation state at a time
 * until any string event marks the end; after that a tap calls OnComicOver, which runs the
 * callback given to StartComic. The "Button Next" tap jumps to the target state for the current
 * page.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;

/// <summary>
/// Receives animation events by method name and forwards the int and string keys to whichever
/// callbacks are set.
/// </summary>
public class AnimationEventListener : MonoBehaviour
{
    public Action<int> onFrameEventCallback;

    public Action<string> onFrameEventCallbackStr;

    private void OnFrameEvent(int key)
    {
        if (onFrameEventCallback != null)
        {
            onFrameEventCallback(key);
        }
    }

    private void OnFrameEventStr(string key)
    {
        if (onFrameEventCallbackStr != null)
        {
            onFrameEventCallbackStr(key);
        }
    }
}

public class OpeningComic : MonoBehaviour
{
    /// <summary>
    /// Names must match Animator state names, since PlayAnimStep passes ToString() to anim.Play.
    /// The values run from 1 to 12 and int event keys are cast directly, so key 8 is Comic_2_0.
    /// </summary>
    public enum ComicAnim
    {
        Comic_1_1 = 1,
        Comic_1_2,
        Comic_1_3,
        Comic_1_4,
        Comic_1_5,
        Comic_1_6,
        Comic_1_7,

        Comic_2_0,
        Comic_2_1,
        Comic_2_2,
        Comic_2_3,
        Comic_2_4,
    }

    private enum ComicPlayState
    {
        None,
        Start,
        End,
    }

    #region Linked Object

    [Header("Linked Object")]
    public GameObject page_1;
    public GameObject page_2;
    public AnimationEventListener eventListener;
    public Animator anim;

    public Button btnSkip;
    public TMPro.TextMeshPro btnSkipLabel;
	public TMPro.TextMeshPro continueClickLabel;//新手引导中的继续按钮
    #endregion

    private string comicStepStr
    {
        get
        {
            return comicStep.ToString();
        }
    }

    /// <summary>
    /// Next is one step on: Comic_1_7 (7) gives Comic_2_0 (8). At Comic_2_4 it falls back to
    /// Comic_1_1, but PlayNextAnimStep returns before using that.
    /// </summary>
    private ComicAnim comicNextStep
    {
        get 
        {
            ComicAnim comicAnim = ComicAnim.Comic_1_1;
            if (comicStep < comicLastStep)
            {
                comicAnim = comicStep + 1;
            }

            return comicAnim;
        }
    }

    /// <summary>
    /// Steps Comic_1_1 to Comic_1_7 map to Comic_2_0, and every later step maps to Comic_2_4.
    /// </summary>
    private ComicAnim currentComicPageStep
    {
        get
        {
            ComicAnim comicAnim = comicPageArr[0];

            if (comicStep >= ComicAnim.Comic_1_1 && comicStep < ComicAnim.Comic_2_0)
            {
                return comicAnim;
            }

            comicAnim = comicPageArr[1];

            return comicAnim;
        }
    }

    private Vector3 initPos_1 = new Vector3(0.0f, -12.0f, 0.0f);
    private Vector3 initPos_2 = new Vector3(9.0f, 0.0f, 0.0f);

    private Action onCompleteHandler;

    /// <summary>
    /// Changed only by int frame events.
    /// </summary>
    private ComicAnim comicStep = ComicAnim.Comic_1_1;
    private ComicAnim comicLastStep = ComicAnim.Comic_2_4;

    private ComicAnim[] comicPageArr = new ComicAnim[2] { ComicAnim.Comic_2_0, ComicAnim.Comic_2_4 };

    private ComicPlayState comicPlayState;

    /// <summary>
    /// Callbacks are wired before InitUI, so events from the first animation frames are not missed.
    /// </summary>
    void Start()
    {
        eventListener.onFrameEventCallback = OnFrameEvent;
        eventListener.onFrameEventCallbackStr = OnFrameEventCallbackStr;

        InitUI();
    }

    private void InitUI()
    {
         //>>>>>>>> 动画 1， 引导开始
        Yodo1SDK.CustomEvent("Tutorial_StartGame");

        btnSkipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP") + ">";
        PlaySkipButtonFlashing();
        continueClickLabel.gameObject.SetActive(false);
        comicPlayState = ComicPlayState.Start;

        float screenWidthHalf = Device.orthoScreenWidth * 0.5f;
        float screenHeightHalf = Device.orthoScreenHeight * 0.5f;

        // Derives a unit from the screen width; the skip button sits 1.41 units in from the right
        // edge and 0.88 up from the bottom, and the continue label is centred 0.88 up. On a screen
        // 8.511622 units wide the unit is exactly 1.
        float glW = Device.orthoScreenWidth / 8.511622f;																
        float sX = -1.41f * glW;
        float sY = 0.88f * glW;
        float cY = 0.88f * glW;

        Vector3 btnSkipPos = new Vector3(screenWidthHalf + sX, -screenHeightHalf + sY, -0.1f);
        Vector3 continueLabelPos = new Vector3(0f, -screenHeightHalf + cY, -0.1f);

        // With no parent, localPosition is a world position and no longer follows the comic's
        // transform.
        btnSkip.transform.parent = null;
        continueClickLabel.transform.parent = null;
        btnSkip.transform.localPosition = btnSkipPos;
        continueClickLabel.transform.localPosition = continueLabelPos;
    }

    private void SetElementWithoutActive(bool active)
    {
        SetBtnSkipActive(active);
        continueClickLabel.gameObject.SetActive(active);
    }

    /// <summary>
    /// Besides toggling the button, sets z to -0.1 when shown and 1 when hidden.
    /// </summary>
    private void SetBtnSkipActive(bool active)
    {
        btnSkip.gameObject.SetActive(active);
        float localPosX = btnSkip.transform.localPosition.x;
        float localPosY = btnSkip.transform.localPosition.y;
        float localPosZ = btnSkip.transform.localPosition.z;

        if (active)
        {
            localPosZ = -0.1f;
        }
        else
        {
            localPosZ = 1f;
        }
        
        btnSkip.transform.localPosition = new Vector3(localPosX, localPosY, localPosZ);
    }

    /// <summary>
    /// Only stores the callback; the comic advances through taps and animation events, and the
    /// callback runs in OnComicOver.
    /// </summary>
    public void StartComic(Action callback)
    {
        Debug.Log("==============StartComic");
        onCompleteHandler = callback;
    }

    /// <summary>
    /// Timeline: wait 0.6 s, slide page_1 to the origin over 1.5 s, hold 2 s, show page_2 and slide
    /// it in over 1.5 s, hide page_1, hold 2 s, fade page_2 over 0.6 s, then OnComicOver; 8.2 s in
    /// all.
    /// </summary>
    IEnumerator onComicAnimation()
    {
        float time = 0.6f;
        yield return new WaitForSeconds(time);

        time = 1.5f;
        Color toColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);

        Tweener tween_1 = HOTween.To(page_1.transform, time, new TweenParms()
            .Prop("position", Vector3.zero)
            .Ease(EaseType.Linear)
            .AutoKill(true)
            );

        HOTween.Play(tween_1);

        yield return new WaitForSeconds(time);

        time = 2.0f;
        yield return new WaitForSeconds(time);

        page_2.SetActive(true);
        time = 1.5f;

        Tweener tween_2 = HOTween.To(page_2.transform, time, new TweenParms()
            .Prop("position", Vector3.zero)
            .Ease(EaseType.Linear)
            .AutoKill(true)
            );

        HOTween.Play(tween_2);

        yield return new WaitForSeconds(time);

        page_1.SetActive(false);

        time = 2.0f;
        yield return new WaitForSeconds(time);

        time = 0.6f;
        Tweener tween_3 = HOTween.To(page_2.GetComponent<SpriteRenderer>(), time, new TweenParms()
            .Prop("color", toColor)
            .Ease(EaseType.Linear)
            .AutoKill(true)
            );

        yield return new WaitForSeconds(time);
        OnComicOver();
    }

    private void InitComic()
    {
        page_1.transform.localPosition = initPos_1;
        page_2.transform.localPosition = initPos_2;
        page_1.SetActive(true);
        page_2.SetActive(false);
    }

    /// <summary>
    /// The completion callback runs first; the skip and continue controls are hidden afterwards.
    /// </summary>
    private void OnComicOver()
    {
        if (onCompleteHandler != null)
        {
            onCompleteHandler();
        }

        Yodo1SDK.CustomEvent("Tutorial_Continue");

        SetElementWithoutActive(false);
    }

    private void OnFrameEvent(int key)
    {
        comicStep = (ComicAnim)key;

        // Hides only the skip label, not the button, at the last step of each page (Comic_1_7 and
        // Comic_2_4).
        btnSkipLabel.gameObject.SetActive(!(comicStep == ComicAnim.Comic_1_7 || comicStep == ComicAnim.Comic_2_4));
    }

    private void OnFrameEventCallbackStr(string msg)
    {
        // Any string event ends play; only "comic end" shows the flashing continue label and hides
        // the skip button.
        continueClickLabel.gameObject.SetActive(msg == "comic end");
        if (msg == "comic end")
        {
            PlayContinueClickFlashing();
            SetBtnSkipActive(false);
        }
        comicPlayState = ComicPlayState.End;
    }

    #region 动画执行

    public void PlayAnimStep(ComicAnim argComicStep)
    {
        anim.Play(argComicStep.ToString());
    }

    public void PlayNextAnimStep()
    {
        // Stops advancing once the last step is reached.
        if (comicStep >= comicLastStep)
        {
            return;
        }

        PlayAnimStep(comicNextStep);
    }

    public void PlayNextScreenAnimation()
    {
        if (comicStep >= comicLastStep)
        {
            return;
        }

        //>>>>>>>> 动画 2， 续接动画
        if (currentComicPageStep.ToString().Contains("Comic_2_0"))
        {
            Yodo1SDK.CustomEvent("Tutorial_Skip1");
        }
        else if (currentComicPageStep.ToString().Contains("Comic_2"))
        {
            Yodo1SDK.CustomEvent("Tutorial_Skip2");
        }
				
        PlayAnimStep(currentComicPageStep);
    }

    #endregion

    #region Button相关功能

    private void PlaySkipButtonFlashing()
    {
        float time = 1.5f;
        Color toColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        // Fades the label's alpha to 0 over 1.5 s, and Loops(-1) repeats this with no end.
        Tweener tween = HOTween.To(btnSkipLabel, time, new TweenParms()
            .Prop("color", toColor)
            .Ease(EaseType.Linear)
            .Loops(-1)
            );
        HOTween.Play(tween);
    }

    private void PlayContinueClickFlashing()
    {
        float time = 1.5f;
        Color toColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        Tweener tween = HOTween.To(continueClickLabel, time, new TweenParms()
            .Prop("color", toColor)
            .Ease(EaseType.Linear)
            .Loops(-1)
            );
        HOTween.Play(tween);
    }

    /// <summary>
    /// Routes by button name. "Button Bg" advances one step, or finishes once the end event has
    /// arrived; "Button Next" jumps to the current page's target. The names must match the scene's
    /// buttons.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        if (button.buttonName == "Button Bg")
        {
            // 没有播放完
            if (comicPlayState != ComicPlayState.End)
            {
                PlayNextAnimStep();
            }
            else
            {
                //end
                continueClickLabel.gameObject.SetActive(false);
                OnComicOver();
            }
        }
        else if (button.buttonName == "Button Next")
        {
            PlayNextScreenAnimation();
        }
    }

    #endregion

}
