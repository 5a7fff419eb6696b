using UnityEngine;

/// <summary>
/// A friend's avatar slot with a check mark, shown while the slot holds a friend.
/// </summary>
public class PlayerAvatarWithCheck : PlayerAvatar {

	public GameObject checkMark;

	new public void Init (string playerId, int width, int height) {
		base.Init(playerId, width, height);
		checkMark.SetActive(true);
	}

	new public void Clear () {
		base.Clear();
		checkMark.SetActive(false);
	}
}
