/*
 * Popup content that shows a queue of purchase result pages one at a time. Callers add pages with
 * AddItem before the popup enters the screen. OnWillEnterScreen then resets to the first page, and
 * each Continue press advances. After the last page, the popup closes and OnDragContent is invoked
 * with it. A page's description falls back to localized complete, cancel or error text when none
 * is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemBuyInfoPopupContent : PopupContent {
	/// <summary>
	/// One page: the title, icon, badge, success flag, optional description and icon scale.
	/// </summary>
	private class ItemBuyInfoItem {
		public string title;
		public Sprite sprite;
		public IconBadgeSettings badgeSettings;
		public string description;
		public bool successfully = true;
		public float scaleIndex = 1.0f;
		
		public ItemBuyInfoItem(string popupTitle, Sprite itemSprite, IconBadgeSettings iconBadgeSettings, bool purchasedSuccessfully, string purchaseDescription = null, float aScaleIndex = 1.0f) {
			this.title = popupTitle;
			this.sprite = itemSprite;
			this.badgeSettings = iconBadgeSettings;
			this.successfully = purchasedSuccessfully;
			this.description = purchaseDescription;
			this.scaleIndex = aScaleIndex;
		}
	}
	
	/// <summary>
	/// Position in items; reset to 0 each time the popup is about to enter the screen.
	/// </summary>
	private int index;
	private List<ItemBuyInfoItem> items = new List<ItemBuyInfoItem>();
	
	#region Linked Objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public ItemBuyPopupIcon icon;
	public StandardButton continueButton;	
	#endregion

	#region Drag Content Popup
	/// <summary>
	/// Invoked when Continue passes the last page and again in OnExitScreen.
	/// </summary>
	public System.Action<Popup> OnDragContent;
	#endregion

	#region Init & Awake
	void Start ()
	{
		continueButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
	}
	#endregion
	
	#region Adding New Item
	public void AddItem(string title, Sprite iconSprite, IconBadgeSettings badgeSettings, bool purchasedSuccessfully = true, string purchaseDescription = null, float scaleIndex = 1.0f) {
		items.Add(new ItemBuyInfoItem(title, iconSprite, badgeSettings, purchasedSuccessfully, purchaseDescription, scaleIndex));
	}
	#endregion
	
	#region Item Showcase and Controls
	/// <summary>
	/// Needs a valid index, so at least one item must be added before the popup enters the screen.
	/// </summary>
	private void ShowItem(int number) {
		ItemBuyInfoItem item = items[number];
		
		popup.SetTitleText(item.title);
		icon.SetIcon(item.sprite, item.scaleIndex);
		icon.SetBadge(item.badgeSettings);
		
		if(item.description != null && item.description != string.Empty) {
			SetDescription(item.description);
		}else if(item.successfully) {
			SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
		}else {
			// A failure page reads the shared fail result to choose between cancel and error text,
			// then clears it so it is used once. If it is null, the label keeps its earlier text.
			PurchaseCallBackVO reslut=DataManager.Instance.failReslut;
			if (reslut != null) {
				if (reslut.status == PurchaseCallBackStatus.Cancel) {
					SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL"));
				} else {
					SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_WRONG"));
				}
				DataManager.Instance.failReslut=null;
			}
		}
	}
	
	private void SetDescription(string text) {
		descLabel.text = text;
	}
	#endregion
	
	#region Button Events
	public virtual void On_ButtonUp(Button button) {
		if(button.buttonName == "Continue") {
			// Example with two pages: entering shows page 0, the first Continue shows page 1, and
			// the second moves index to 2 and closes the popup.
			index ++;
			
			if(index < items.Count) {
				ShowItem(index);
			}else {
				popup.Close(true, true);
				if(OnDragContent != null) {
					OnDragContent(popup);
				}
			}
		}
	}
	#endregion
	
	#region Popup Life Cycle
	public override void OnButtonStatusChanged(bool enabled) {
		continueButton.isActive = enabled;
	}
	
	public override void OnWillEnterScreen() {
		base.OnWillEnterScreen();
		index = 0;
		ShowItem(index);
	}
	
	public override void OnExitScreen() {
		base.OnExitScreen();
		if(this.OnDragContent != null) {
			OnDragContent(this.popup);
		}	
	}
	#endregion
}
