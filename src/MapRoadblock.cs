using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A roadblock on the map. It shows while locked, and also while it is the last unlocked one
/// whose unlock animation the map has yet to play. It reports to its receiver (the map) with
/// OnRoadblockButtonDown/Up, OnRoadblockVisible/Invisible and OnRoadblockUnlockAnimDidFinish.
/// </summary>
public class MapRoadblock : Button {

	[SerializeField]
	private string _roadblockId;

	public GameObject lockedContainer;
	public SpriteRenderer spriteRenderer;
	public float unlockAnimDuration = 0.5f;

	public string roadblockId {
		get { return _roadblockId; }
	}

	public Color color {
		set {
			spriteRenderer.color = value;
		}
	}

	public void InitRoadblock (string levelSetName, LevelMode levelMode) {
		DataManager dataManager = DataManager.Instance;
		bool isLocked = !dataManager.IsRoadblockUnlocked(_roadblockId, levelMode);
		bool isWaitingUnlockAnim = dataManager.userData.LastUnlockedRoadblockId(levelSetName, levelMode) == _roadblockId;
		bool visible = isLocked || isWaitingUnlockAnim;
		lockedContainer.SetActive(visible);
		isDisabled = !isLocked;
	}

	/// <summary>
	/// Plays the unlock animation, then hides the roadblock and tells the map.
	/// </summary>
	public void Unlock () {
		isDisabled = true;
		Release();
		HOTween.To(lockedContainer.transform, unlockAnimDuration, new TweenParms()
			.Prop("localScale", Vector3.zero)
			.Ease(EaseType.EaseInExpo)
			.OnComplete(OnUnlockAnimDidFinish));
	}

	private void OnUnlockAnimDidFinish () {
		lockedContainer.SetActive(false);
		lockedContainer.transform.localScale = Vector3.one;
		SendToReceiver("OnRoadblockUnlockAnimDidFinish");
	}

	void OnBecameVisible () {
		SendToReceiver("OnRoadblockVisible");
	}

	void OnBecameInvisible () {
		SendToReceiver("OnRoadblockInvisible");
	}

	protected override void OnButtonDown () {
		base.OnButtonDown();
		SendToReceiver("OnRoadblockButtonDown");
	}

	protected override void OnButtonUp (bool byTouch) {
		base.OnButtonUp(byTouch);
		if (byTouch) {
			SendToReceiver("OnRoadblockButtonUp");
		}
	}
}
