/*
 * Base class for the map's side buttons. Init caches DataManager.Instance. Enabling or disabling
 * the GameObject reports to the controller through onButtonShow and onButtonHide, and SetPosition
 * slides the button into its slot with a tween.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class CNMapSideButton : MonoBehaviour
{
    #region Linked Object

    public TMPro.TextMeshPro titleLabel;

    public Button button;

    public SpriteRenderer buttonBG;

    #endregion

    /// <summary>
    /// Start offset for the slide-in: SetPosition((0,0,0)) starts at (-1.26,0,0) and tweens right
    /// to the target over 0.2 s.
    /// </summary>
    protected Vector3 posOffset = new Vector3(-1.26f, 0.0f, 0.0f);

    protected Vector3 startPos;
    protected Vector3 endPos;

    public CNSideButtonController controller;

    protected DataManager dataManager;

    public Action<CNMapSideButton> onButtonHide;
    public Action<CNMapSideButton> onButtonShow;

    public virtual void Init()
    {
        dataManager = DataManager.Instance;
    }

    protected virtual void OnEnable()
    {
        if (onButtonShow != null)
        {
            onButtonShow(this);
        }  
    }

    protected virtual void OnDisable()
    {
        if (onButtonHide != null)
        {
            onButtonHide(this);
        }  
    }

    public virtual void SetPosition(Vector3 pos)
    {
        endPos = pos;
        startPos = pos + posOffset;

        transform.localPosition = startPos;
        HOTween.To(transform, 0.2f, new TweenParms()
                    .Prop("localPosition", endPos)
                    );
    }

    /// <summary>
    /// Empty by default; subclasses override it to open their popup.
    /// </summary>
    protected virtual void On_ButtonUp(Button button)
    {
        
    }

    /// <summary>
    /// Forwards only when a controller is set, which CNSideButtonController.InitButtons does.
    /// </summary>
    protected void OnOpenNewPopup(Popup popup)
    {
        if (controller != null)
        {
            controller.OnButtonCallPopup(popup);
        }
    }
}
