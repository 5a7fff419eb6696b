/*
 * Dims the button's sprite while it is inactive by tweening _darkness to 0.35 over 0.3 seconds and
 * writing 1 - _darkness into the sprite's RGB on each tween update.
 */
using UnityEngine;
using Holoville.HOTween;

public class DashboardButton : Button {

	private SpriteRenderer spriteRenderer;
	[System.NonSerialized]
	public float _darkness = 0f;
	private Color color = Color.white;

	protected override void Awake () {
		base.Awake ();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}


	public override void SetActive (bool active) {
		base.SetActive (active);
		HOTween.To( this, 0.3f, new TweenParms().Prop("_darkness", isActive ? 0f : 0.35f).OnUpdate( UpdateDarkness ) );
	}


	void UpdateDarkness() {
		color.r = color.g = color.b = 1 - _darkness;
		spriteRenderer.color = color;
	}
}
