/*
 * A standard button that also shows an energy cost label. Every text change through SetText or
 * text moves its main label back to labelOffestX.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayButtonWithEnergy : StandardButton {

  public TMPro.TextMeshPro labelEnergy;
	public float labelOffestX;

  public string energyCost {
    get {
      if (labelEnergy != null) {
        return labelEnergy.text;
      }
      return string.Empty;
    }
    set {
      if (labelEnergy != null) {
        labelEnergy.text = value;
      }
    }
  }

  /// <summary>
  /// These members hide the base ones, so text set through a StandardButton reference skips the
  /// position reset.
  /// </summary>
  new public string text  {
    get {
      return base.text;
    }
    set {
      SetText(value);
    }
  }

	new public void SetText(string text) {
		base.SetText (text);
		ResetTextPosition ();
	}

	public void ResetTextPosition() {
		Vector3 pos = label.transform.localPosition;
		pos.x = labelOffestX;
		label.transform.localPosition = pos;
	}

}
