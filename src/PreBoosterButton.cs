using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pre-level booster toggle of the Level Start popup. Its count is how many of the booster are
/// chosen. With useSpecificalMethod a tap goes to the receiver as upMethodName; otherwise as the
/// plain On_ButtonUp.
/// </summary>
public class PreBoosterButton : Button {

	public SpriteRenderer icon;
	public List<BoosterSpriteItem> boosterSprites = new List<BoosterSpriteItem>();
	public List<SpriteListItem> preBoosterSprites = new List<SpriteListItem>();
	public BoosterButtonBadge badge;
	public GameObject softCoinIcon;
	public bool useSpecificalMethod = false;

	private BoosterType _boosterType = BoosterType.None;
	private PreBoosterType _preBoosterType = PreBoosterType.None;
	private int _count = 0;

	public BoosterType boosterType {
		get { return _boosterType; }
	}

	public PreBoosterType preBoosterType {
		get { return _preBoosterType; }
	}

	public int count {
		get { return _count; }
		set { SetCount(value); }
	}

	public void SetBoosterType (BoosterType type) {
		_boosterType = type;
		icon.sprite = BoosterSpriteItem.GetSprite(boosterSprites, type);
	}

	public void SetBoosterType (PreBoosterType type) {
		_preBoosterType = type;
		icon.sprite = SpriteListItem.GetSprite(preBoosterSprites, type.ToString());
	}

	public void UseSoftCoin (bool use) {
		softCoinIcon.SetActive(use);
	}

	public void SetCount (int count) {
		_count = count;
		badge.SetNumber(count);
	}

	protected override void OnButtonUp (bool byTouch) {
		if (!useSpecificalMethod) {
			if (byTouch) {
				SendToReceiver("On_ButtonUp");
			}
			return;
		}
		base.OnButtonUp(byTouch);
	}
}
