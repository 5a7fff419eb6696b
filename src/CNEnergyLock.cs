/*
 * Stands in for the energy label, timer and add button while energy is infinite. UpdateComponent
 * reads that state from DataManager, shows either this lock or those three objects, and moves the
 * lock onto the energy cell.
 */
using UnityEngine;
using I2.Loc;
using Ixtefen;
using Holoville.HOTween;

public class CNEnergyLock : MonoBehaviour {
	
	[Header("Linked Objects")]
	public GameObject energyLabel;
	public GameObject energyTimer;
	public GameObject energyAddButton;
  public GameObject energyCellObj;
	public TMPro.TextMeshPro lockLable;
	public SpriteRenderer lockIcon;

	private bool isDarkModeEnabled;
	private Material buttonMaterial;

	private Color color = Color.white;
	public float _darkness;

	void Start() {
		Init ();
	}

  private void Init() {
    UpdateComponent ();
  }

	// ---------------------------------------------------------------------------
	// Dark Mode
	// ---------------------------------------------------------------------------
	public void SetDarkModeEnabled(bool enabled) {
		if (enabled == isDarkModeEnabled) {
			return;
		}

		isDarkModeEnabled = enabled;

		// Tweens the _darkness field by name over 0.3 s, so it must stay a public field with that
		// exact name. On each step the label and icon are tinted grey; for example, 0.35 gives
		// 0.65 on each channel.
		HOTween.To(this, 0.3f, new TweenParms()
			.Prop("_darkness", enabled ? 0.35f : 0f)
			.OnUpdate(UpdateDarkness)
		);
	}

	void UpdateDarkness() {
		color.r = color.g = color.b = 1f - _darkness;

		lockLable.color = color;
		lockIcon.color = color;
	}

  public void UpdateComponent () {
    DataManager dataManager = DataManager.Instance;
    bool  setOn = dataManager.IsUserEnergyInfinite;
    this.gameObject.SetActive(setOn);
    energyLabel.SetActive (!setOn);
    energyTimer.SetActive (!setOn);
    energyAddButton.SetActive (!setOn);
    this.transform.position = energyCellObj.transform.position;
  }
}
