/*
 * Shows an item icon with an optional badge. SetIcon swaps the sprite and can rescale it. SetBadge
 * chooses between no badge, an "xN" count badge, a separate coin count label, or an ok or failed
 * mark. Awake caches the badge renderer, so it must run before SetBadge.
 */
using UnityEngine;

public class ItemBuyPopupIcon : MonoBehaviour {
	#region Linked Objects
	[Header("Linked Objects")]
	public SpriteRenderer iconSpriteRenderer;
	public GameObject badge;
	public TMPro.TextMeshPro badgeLabel;
	public TMPro.TextMeshPro coinCountLabel;
	
	[Header("Sprites")]
	public Sprite numberBadgeSprite;
	public Sprite okBadgeSprite;
	public Sprite failedBadgeSprite;
	#endregion
	
	/// <summary>
	/// Taken from the badge object in Awake.
	/// </summary>
	private SpriteRenderer badgeRenderer;

	#region Init & Awake
	void Awake() {
		badgeRenderer = badge.GetComponent<SpriteRenderer>();
	}
	#endregion
	
	#region Basic Setters
	public void SetIcon(Sprite iconSprite, float scale = 1.0f) {
		iconSpriteRenderer.sprite = iconSprite;
		// A scale of 1 leaves localScale untouched, so an earlier non-1 scale stays in effect.
		if(scale != 1.0f) {
			iconSpriteRenderer.transform.localScale = Vector3.one * scale;
		}
	}
	
	public void SetBadge(IconBadgeSettings settings) {
		IconBadgeType type = settings.type;
		
		if(type == IconBadgeType.None) {
			badge.SetActive(false);
			coinCountLabel.gameObject.SetActive(false);
		}else if(type == IconBadgeType.ItemCount) {
			// Counts of 1 or less show no badge. Example: 3 shows "x3", fitted to width 0.52.
			if(settings.number > 1) {
				badge.SetActive(true);
				badgeRenderer.sprite = numberBadgeSprite;
				badgeLabel.gameObject.SetActive(true);
				badgeLabel.text = "x" + settings.number;
				coinCountLabel.gameObject.SetActive(false);
				Ixtefen.Utils.FitTextToWidth(badgeLabel, 0.52f);
			}else {
				badge.SetActive(false);
				coinCountLabel.gameObject.SetActive(false);
			}
		}else if(type == IconBadgeType.CoinCount) {
			// With a count of 1 or less, the badge object is left in whatever state it already
			// had.
			if(settings.number > 1) {
				badge.SetActive(false);
				coinCountLabel.gameObject.SetActive(true);
				coinCountLabel.text = "x" + settings.number;
			}else {
				coinCountLabel.gameObject.SetActive(false);
			}
		}else {
			badge.SetActive(true);
			badgeLabel.gameObject.SetActive(false);
			coinCountLabel.gameObject.SetActive(false);
			
			// Ok gets the ok sprite; any remaining type shows the failed sprite.
			if(type == IconBadgeType.Ok) {
				badgeRenderer.sprite = okBadgeSprite;
			}else {
				badgeRenderer.sprite = failedBadgeSprite;
			}
		}
	}
	#endregion
}
