/*
 * Shows the infinite energy countdown while the user holds that buff. A coroutine reads
 * DataManager's timer once a second and writes the minutes and seconds. In the last ten minutes it
 * also spins the hourglass. When the time runs out, the coroutine or the OnTimerIsUp event clears
 * the buff, announces it through EventManager and refreshes this cell and the linked lock.
 */
using UnityEngine;
using System.Collections;
using Ixtefen;

public class EnergyInfiniteCell : MonoBehaviour {
  public CNEnergyLock cnEnergyLock;
  public TMPro.TextMeshPro timerLabel;
  public GameObject board;
	public GameObject infiniteEnergyHourGlass;

  private DataManager dataManager;


  private string  timerText;
  private float   _timerInterval = 1.0f;

  private Timer   energyInfiniteTimer;

  /// <summary>
  /// One full 360 degree spin takes 0.5 s in 20 steps, so each step turns 18 degrees and then waits
  /// 0.025 s.
  /// </summary>
  private float roatingStep = 20f;
  private float roatingAllTime = 0.5f;
  private float roatingAllAngle = 360f;
	private bool isRoteTheHourglassRunning;

  /// <summary>
  /// Seconds left until the timer's end time, measured against GMT seconds. It is 0 when no timer
  /// is held or the timer has ended. The label loop compares it with 600.
  /// </summary>
  long energyInfiniteRemainTime {
    get {
      if (energyInfiniteTimer == null || energyInfiniteTimer.isTimeUp) {
        return 0;
      }
      return energyInfiniteTimer.endTime - Utils.GetGMTInSeconds();
    }
  }

  void Awake () {
    dataManager = DataManager.Instance;
    // Filled as total minutes and seconds, each at least two digits, for example "04 : 07".
    timerText = "{0} : {1}";
  }

  void Start () {
    Init ();
  }

  private void Init() {
    gameObject.SetActive (dataManager.IsUserWithEnergyInfiniteBuff);
    if (dataManager.IsUserWithEnergyInfiniteBuff) {
      StartUpdateTimerLabel ();
    }
  }

	private void InitEnergyHourGlassRotation() {
		if (infiniteEnergyHourGlass == null) {
			return;
		}
		float rotX = infiniteEnergyHourGlass.transform.eulerAngles.x;
		float rotY = infiniteEnergyHourGlass.transform.eulerAngles.y;
		Vector3 rotVector = new Vector3(rotX,rotY,11);
		infiniteEnergyHourGlass.transform.eulerAngles = rotVector;
	}

  /// <summary>
  /// Reuses the data manager's timer while its end is ahead, so that every view counts down the same
  /// end time; creates one when none exists or its end has passed: a purchase gets the full duration.
  /// </summary>
  public void StartEnergyInfiniteCD() {
    if (!dataManager.IsUserWithEnergyInfiniteBuff) {
      return;
    }

    energyInfiniteTimer = dataManager.energyInfiniteTimer;
    if (energyInfiniteTimer == null || dataManager.energyInfiniteTimerIsOver) {
      energyInfiniteTimer = dataManager.CreateEnergyInfiniteTimer (-1);
    }

    energyInfiniteTimer.StartTimer ();

    StartUpdateTimerLabel ();

    AddEvent ();
  }

  void OnDestroy() {
    RemoveEvent ();
    StopUpdateTimerLabel ();
  }

  void OnDisable() {
  }

  void AddEvent() {
    // Removing the handler before adding it keeps a single subscription, however often
    // StartEnergyInfiniteCD runs.
    EventManager.OnTimerIsUp -= OnTimerIsUp;
    EventManager.OnTimerIsUp += OnTimerIsUp;
  }

  void RemoveEvent() {
    EventManager.OnTimerIsUp -= OnTimerIsUp;
  }

  public void StartUpdateTimerLabel() {
    // Stopping first keeps only one label loop running. Stopping by name works because the loop is
    // started by the same string name.
    StopUpdateTimerLabel ();
    StartCoroutine ("OnTimerLabelUpdate");
  }

  public void StopUpdateTimerLabel() {
    StopCoroutine ("OnTimerLabelUpdate");
  }

  IEnumerator OnTimerLabelUpdate() {
    // The shared timer is read again here, so a cell started from Init follows it too. With no
    // timer, the buff is cleared at once.
    energyInfiniteTimer = dataManager.energyInfiniteTimer;
    if (energyInfiniteTimer == null) {
      OnTimerIsUp (null);
      yield break;
    }

    while (!energyInfiniteTimer.isTimeUp) {
      int hours = 0;
      int min = 0;
      int sec = 0;
      // Hours are folded into the minutes, so a remaining time of one hour or more shows in full.
      energyInfiniteTimer.GetTime (out hours, out min, out sec);
      // For example, 1 h 5 min 9 s is shown as 65 : 09.
      SetTimerLabel (hours * 60 + min, sec);
			// The flag stops a new spin loop from starting on every tick once ten minutes or less
			// remain.
			if (energyInfiniteRemainTime <= 600 && !isRoteTheHourglassRunning) {
				StartRoteTheHourglass ();
			}
      yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
    }
    OnTimerIsUp (null);
  }

  void SetTimerLabel(int min,int sec) {
    timerLabel.text = string.Format(timerText,min.ToString("D2"),sec.ToString("D2"));
  }

  /// <summary>
  /// Serves both the loop's own ending and the EventManager event, and ignores the timer argument.
  /// It stops the label and the hourglass, then clears the buff.
  /// </summary>
  void OnTimerIsUp(Timer timer) {
    StopUpdateTimerLabel ();
		StopRoteTheHourglass ();
    OnCNEnergyInfiniteChange (false);
  }

  public void UpdateComponent () {
    bool  setOn = dataManager.IsUserEnergyInfinite;
    this.gameObject.SetActive(setOn);
    if (cnEnergyLock != null) {
      cnEnergyLock.UpdateComponent ();
    }
  }

  public void OnCNEnergyInfiniteChange(bool enabel) {
    EventManager.UserWithInfiniteEnergy (enabel);
    dataManager.IsUserWithEnergyInfiniteBuff = enabel;
    UpdateComponent ();
  }

  float roatingTime {
    get {
      return roatingAllTime / roatingStep;
    }
  }

  float roatingAngle {
    get {
      return roatingAllAngle / roatingStep;
    }
  }

  IEnumerator RoteTheHourglass(){
    // Repeats one full spin and then a 3 s pause until the timer ends. The pause uses scaled time,
    // unlike the spin steps.
    while (!energyInfiniteTimer.isTimeUp) {
      yield return StartCoroutine ("OnRoatingHourglassUpdate");
      yield return new WaitForSeconds (3.0f);
    }
  }

  IEnumerator OnRoatingHourglassUpdate() {
    for (int i = 0; i < roatingStep; i++) {
      RoatingHourglassOnce ();
      yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale (roatingTime));
    }
  }

  void RoatingHourglassOnce() {
		if (infiniteEnergyHourGlass == null) {
			return;
		}
		infiniteEnergyHourGlass.transform.Rotate(0,0,roatingAngle);
  }
		
	public void StartRoteTheHourglass() {
		if (infiniteEnergyHourGlass == null) {
			return;
		}
		isRoteTheHourglassRunning = true;
		StartCoroutine ("RoteTheHourglass");
	}
		
	public void StopRoteTheHourglass() {
		if (infiniteEnergyHourGlass == null) {
			return;
		}
		isRoteTheHourglassRunning = false;
		// Puts the hourglass back to a z angle of 11 degrees, keeping its x and y.
		InitEnergyHourGlassRotation ();
		StopCoroutine ("RoteTheHourglass");
	}
}
