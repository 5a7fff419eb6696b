/*
 * Creates, stacks and coordinates LevelModeButton tabs under this transform, each keyed by level
 * set name and mode. Tabs are laid out downward, with spacing that depends on whether earlier tabs
 * run a timer. Removing a tab re-lays the rest. Show and hide calls stagger the tabs by 0.1 s
 * each, and presses flow back from each tab through OnButtonUp to the map menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelModeButtonController : MonoBehaviour {

    [Header("Linked Objects")]
    public MapMenu mapMenu;

    [Header("Prefabs")]
    public GameObject levelModeButtonPrefab;

    /// <summary>
    /// List order is layout order: index 0 is the top tab.
    /// </summary>
    private List<LevelModeButton> _buttons = new List<LevelModeButton>();
    public List<LevelModeButton> buttons { get { return _buttons; } }

    // Public ////////////////////////////////////

    public void ShowButtons(bool withAnimation = true) {
        for(int i = 0; i < _buttons.Count; i++) {
            LevelModeButton btn = _buttons[i];
            // Delays grow with position, 0.1, 0.2 and 0.3 s for the first three tabs, so they
            // slide one after another.
            btn.Show(withAnimation, 0.1f + i * 0.1f);
        }
    }

    public void HideButtons(bool withAnimation = true) {
        for(int i = 0; i < _buttons.Count; i++) {
            LevelModeButton btn = _buttons[i];
            btn.Hide(withAnimation, 0.1f + i * 0.1f);
        }
    }

    public LevelModeButton AddButton(string levelSetName, LevelMode levelMode, bool unlocked, bool visible, Sprite iconOn, Sprite iconOff) {

        LevelModeButton button = GetButton(levelSetName, levelMode);
        // A duplicate set and mode pair creates nothing and returns null, so callers must handle
        // null.
        if (button != null) return null;

        GameObject go = Instantiate(levelModeButtonPrefab);
        button = go.GetComponent<LevelModeButton>();
        button.transform.parent = transform;
        button.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

        // The position is computed from the count before adding, which places the new tab below
        // the last one.
        button.Init(levelSetName, levelMode, GetButtonPosition(_buttons.Count), iconOn, iconOff, this);
        button.Unlocked(unlocked);
        if(!visible) button.Hide(false);
        

        _buttons.Add(button);
        // New tabs start inactive while the main map is about to open a level popup.
        button.isActive = !mapMenu.mainMap._willOpenLevelPopup;
        Debug.Log(button.isActive);

        return button;
    }

    public void RemoveButton(string levelSetName, LevelMode levelMode) {

        LevelModeButton button = GetButton(levelSetName, levelMode);
        if (button == null) return;

        _buttons.Remove(button);
        int i = 0;
        foreach(LevelModeButton btn in _buttons) {
            // Each remaining tab is re-positioned from its new index and slides to it.
            btn.ChangePosition(GetButtonPosition(i++));
        }
    }

    Vector3 GetButtonPosition(int index) {

        float offset = 0f;
        for(int i = 0; i < index; i++) {
            // Offsets sum the spacing of all earlier tabs: 1.4 for a tab with a running timer,
            // 1.25 otherwise. For index 2, with only the first tab timing, y = -1.4 - 1.25 =
            // -2.65.
            offset -= _buttons[i].isTimerRunning ? 1.4f : 1.25f;
        }

        return new Vector3(LevelModeButton.onX, offset);
    }

    public void RemoveAllButtons() {
        foreach(LevelModeButton button in _buttons) {
            Destroy(button.gameObject);
        }
        _buttons.Clear();
    }

    public void UnlockButton(string levelSetName, LevelMode levelMode) {
        
        LevelModeButton button = GetButton(levelSetName, levelMode);
        button.UnlockWithAnimation();
    }

    public void SetButtonSelected(string levelSetName, LevelMode levelMode, bool withAnimation = true, bool showPositionAnimation = true) {
        foreach(LevelModeButton button in _buttons) {
            // Exactly the matching tab is selected and every other one is deselected. Locked tabs
            // ignore both.
            bool selected = button.levelSetName == levelSetName && button.levelMode == levelMode;
            button.Selected(selected, withAnimation, showPositionAnimation);
        }
    }

    public void SetButtonActive(string levelSetName, LevelMode levelMode, bool active) { 

        LevelModeButton button = GetButton(levelSetName, levelMode);
        if(button != null) {
            button.SetActive(active);
        }
    }

    public void SetAllButtonsActive(bool active) {
        int index = 0;
        foreach(LevelModeButton button in _buttons) {

            // When isTutroialNinjaMode is set, the tab at index 1 stays active whatever value is
            // passed.
            if (index == 1 && DataManager.Instance.isTutroialNinjaMode)
                button.SetActive(true);
            else
                button.SetActive(active);
            index++;
        }
    }

    // Getter /////////////////////////////////////

    public LevelModeButton GetButton(string levelSetName, LevelMode levelMode) {
        // Linear search that returns the first tab matching both name and mode.
        foreach(LevelModeButton button in _buttons) {
            if(button.levelSetName == levelSetName && button.levelMode == levelMode) {
                return button;
            }
        }
        return null;
    }

    // On button up //////////////////////////////

    public void OnButtonUp(string levelSetName, LevelMode levelMode) {
        if (mapMenu != null) mapMenu.OnLevelModeButtonUp(levelSetName, levelMode);
    }
}
