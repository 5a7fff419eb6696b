/*
 * Lays out one dashboard cell (icon, background, value label or image, and a plus button) from its
 * sprites' widths, and dims it by tweening _darkness. Dashboard sets its content, width mode,
 * active state and dark state. Button presses come back through On_ButtonUp and are forwarded to
 * Dashboard.OnCellButtonPressed.
 */
using UnityEngine;
using Holoville.HOTween;

public class DashboardCell : MonoBehaviour {

	/// <summary>
	/// Negative paddings make the icon and button overlap the background's edges.
	/// </summary>
	private const float iconPadding		= -0.3445f;
	private const float buttonPadding	= -0.026f;
	private const float labelPadding	= -0.25f;


	private Material buttonMaterial;
	private bool isActive = true;
	private bool isDarkModeEnabled = false ;

	public string cellName;		// cell type name: Energy, Soft Coin, Hard Coin

	[Header("Sprites")]
	public Sprite iconSprite;
	public Sprite bgSprite;
	public Sprite longBgSprite;

	[Header("Linked Object")]
	public SpriteRenderer icon;
	public SpriteRenderer contentImage;
	public TMPro.TextMeshPro contenLabel;
	public Button button;
	public SpriteRenderer bg;
	public Dashboard dashboard;

	[System.NonSerialized]
	public float _darkness = 0f;
	private bool usesLongBg = false;
	private Color color = Color.white;

	public float currentWidth {
		get {
			return GetWidth( usesLongBg );
		}
	}

	void Awake () {
		icon.sprite = iconSprite;
		// Renderer.material gives this renderer its own material instance, so tinting it affects
		// only this button.
		buttonMaterial = button.GetComponent<Renderer>().material;
		UpdateScene ();
	}

	public void SetContent( string text ) {
		SetContenLabelActive (true);
		contenLabel.text = text;
		contentImage.gameObject.SetActive( false );
	}

	public void SetContent( Sprite sprite ) {
		contentImage.gameObject.SetActive( true );
		contentImage.sprite = sprite;
		SetContenLabelActive(false);
	}

	/// <summary>
	/// The Energy label shows only when energy is unlocked and the infinite buff is absent, so
	/// SetContent with text can still leave it hidden.
	/// </summary>
	private void SetContenLabelActive(bool enabelIndex){
		if (cellName != "Energy") {
			contenLabel.gameObject.SetActive (enabelIndex);
		} else {
			bool isShow = DataManager.Instance.IsEnergyUnlocked && !DataManager.Instance.IsUserWithEnergyInfiniteBuff && enabelIndex;
			contenLabel.gameObject.SetActive (isShow);
		}

	}

	public void SetActive( bool active ) {
		if( isActive == active ){
			return;
		}
		isActive = active;
		// Only the flag and the button's state change; dimming is driven separately by
		// SetDarkModeEnabled.
		button.isActive = active;
	}

	public void SetDarkModeEnabled( bool enabled ) {
		if( enabled == isDarkModeEnabled ){
			return;
		}
		isDarkModeEnabled = enabled;
		HOTween.To( this, 0.3f, new TweenParms().Prop("_darkness", enabled ? 0.35f : 0).OnUpdate( UpdateDarkness ) );
	}

	public void SetLongBg( bool longBg ) {
		usesLongBg = longBg;
		bg.sprite = longBg ? longBgSprite : bgSprite;
		UpdateScene ();
	}

	/// <summary>
	/// bgW is half the background width. Example: background 2, icon 0.8, button 0.5: max(0.4 + 1 -
	/// 0.3445, 1) = 1.0555 plus max(0.25 + 1 - 0.026, 1) = 1.224, for a total of 2.2795.
	/// </summary>
	public float GetWidth( bool longBg ) {
		float bgW = (longBg ? longBgSprite : bgSprite).bounds.size.x * 0.5f;
		return Mathf.Max( iconSprite.bounds.size.x * 0.5f + bgW + iconPadding, bgW ) + Mathf.Max( button.size.x * 0.5f + bgW + buttonPadding, bgW );
	}

	/// <summary>
	/// Centres the cell on its transform: the background shifts so the icon's side fits, then the
	/// icon, button and label are placed from the background's centre. Label width, font cap and
	/// button collider change with the background mode.
	/// </summary>
	void UpdateScene() {
		float bgW = (usesLongBg ? longBgSprite : bgSprite).bounds.size.x * 0.5f;
		float totalW = GetWidth( usesLongBg );
		Vector3 pos = bg.transform.localPosition;
		pos.x = -totalW * 0.5f + iconSprite.bounds.size.x * 0.5f + iconPadding + bgW;
		bg.transform.localPosition = pos;
		float bgX = pos.x;

		pos = icon.transform.localPosition;
		pos.x = bgX - bgW - iconPadding;
		icon.transform.localPosition = pos;

		pos = button.transform.localPosition;
		pos.x = bgX + bgW + buttonPadding;
		button.transform.localPosition = pos;

		pos = contenLabel.transform.localPosition;
		pos.x = bgX + bgW + labelPadding;
		contenLabel.transform.localPosition = pos;

		if( !usesLongBg ){
			contenLabel.textContainer.width = 0.6f;
			contenLabel.fontSizeMax = 2.25f;
			BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
			collider.offset = new Vector2( -0.63f, 0 );
			collider.size = new Vector2( 1.66f, 0.53f );
		}
		else{
			contenLabel.textContainer.width = 0.88f;
			contenLabel.fontSizeMax = 2.9f;
			BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
			collider.offset = new Vector2( -0.85f, 0 );
			collider.size = new Vector2( 2.06f, 0.53f );
		}
	}

	void UpdateDarkness() {
		color.r = color.g = color.b = 1 - _darkness;
		// Each update writes the same grey tint to every part, e.g. darkness 0.35 gives RGB 0.65.
		bg.color = icon.color = contentImage.color = contenLabel.color = buttonMaterial.color = color;
	}


	/// <summary>
	/// Acts only while active: a Plus press goes to the dashboard, and any press sends a custom
	/// analytics event named after the cell.
	/// </summary>
	void On_ButtonUp( Button button ) {
		if( isActive ){
			if( button.buttonName == "Plus" ){
				dashboard.OnCellButtonPressed( cellName );
			}
			if (cellName == "Energy") {
				Yodo1SDK.CustomEvent ("Menu_Click_Energy");
			} else if (cellName == "Soft Coin") {
				Yodo1SDK.CustomEvent ("Menu_Click_Yinyang");
			} else if (cellName == "Hard Coin") {
				Yodo1SDK.CustomEvent ("Menu_Click_Coin");

			}
		}

	}
}
