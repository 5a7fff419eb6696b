/*
 * Shows the end-of-map label and animates its clouds. The label comes from a localization term and
 * refreshes whenever the language changes. Each cloud gets two endless yoyo HOTween loops, a
 * slight random swell in scale and a small random horizontal drift.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class MapEnd : MonoBehaviour {

    [Header("Linked Objects")]
    public TextMeshPro label;
    public Transform[] clouds;

    void Awake() {
        UpdateLabels();
        foreach(Transform cloud in clouds) {
            SetCloudAnimation(cloud);
        }
    }

    void SetCloudAnimation(Transform cloud) {
        // Each cloud swells by up to 7.5% over 2 to 4 s and back. A factor of 1.05 on scale 1
        // peaks at 1.05.
        HOTween.To(cloud, Random.Range(2f, 4f), new TweenParms().Prop("localScale", cloud.localScale * Random.Range(1f, 1.075f)).Loops(-1, LoopType.Yoyo));
        Vector3 toPos = cloud.localPosition;
        // Drift is up to 0.15 either way over 3 to 5 s.
        toPos.x += Random.Range(-0.15f, 0.15f);
        HOTween.To(cloud, Random.Range(3f, 5f), new TweenParms().Prop("localPosition", toPos).Loops(-1, LoopType.Yoyo));
    }

    void UpdateLabels() {
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("MAP/NEW_LEVELS_COMING_SOON");
    }

    void OnLanguageChanged() {
        UpdateLabels();
    }

    /// <summary>
    /// Removing the handler on disable and on destroy is harmless even when both run.
    /// </summary>
    void OnEnable() {
        SubscribeEvents();
    }

    void OnDisable() {
        UnsubscribeEvents();
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void SubscribeEvents() {
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    void UnsubscribeEvents() {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }
}
