/*
 * Builds one store offer card from a StoreOfferPack and handles its purchase flow. Init picks the
 * background sprite and description colours from the pack colour and localizes the title. It then
 * creates reward icons and description text, laying the icons out as a centred row with plus signs
 * between them. StartTimer runs a countdown coroutine that rewrites timerLabel until the end time
 * passes. A press on the button named "Purchase" goes through On_ButtonUp. The IAP receipt,
 * success and failure handlers act only while purchaseStatus is Trying and the receipt matches,
 * then show an info popup, fire callbacks and log analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using Ixtefen;


// Base of certain pack item in basic store sub-content
public class StoreOfferItem : MonoBehaviour
{
	/// <summary>
	/// Receives the pack id; On_ButtonUp invokes OnItemButtonPressed with it and
	/// OnIAPPurchaseSucceed invokes OnItemPurchased.
	/// </summary>
	public delegate void AnalyticsAction(string itemId);

	/// <summary>
	/// Set by Init; the IAP success and failure handlers return early while it is null, and
	/// LogEvent reads its name.
	/// </summary>
	private StoreOfferPack offerPackData;
	/// <summary>
	/// Appended as the last field of every analytics event string built by LogEvent.
	/// </summary>
	private string refererInfo;

	// Response callbacks
	private StoreOfferItem.AnalyticsAction OnItemButtonPressed;
	private StoreOfferItem.AnalyticsAction OnItemPurchased;

	/// <summary>
	/// Both receive the info popup before PurchaseCompleted calls Show on it, so a callback sees
	/// the popup already filled in.
	/// </summary>
	private StoreSubContent.PurchaseAction OnPurchaseComplete;
	private StoreSubContent.PurchaseAction OnPurchaseFailed;

	// Linked objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro titleLabel;
	public TMPro.TextMeshPro descLabel1;
	public TMPro.TextMeshPro descLabel2;
	/// <summary>
	/// StartTimer activates this label; StopTimer hides it only when hideTimer is true.
	/// </summary>
	public FlexableLabel timerLabel;

	public Transform oldPriceContainer;
	public TMPro.TextMeshPro oldPriceLabel;

	public Transform iconContainer;

	public StandardButton purchaseButton;
	
	public GameObject saleContainer;
	public TMPro.TextMeshPro saleLabel;
	
	public SpriteRenderer bgRenderer;

	// Sprites
	[Header("Sprites")]
	public Sprite bgBlueSprite;
	public Sprite bgGreenSprite;
	public Sprite bgYellowSprite;

	public Sprite infiniteEnergySprite;
	public Sprite coinsSprite;
	public Sprite powerupsSprite;

	public Sprite noAdsSprite;

	public UnityEngine.Sprite purchaseSprite;

	// Materials
	[Header("Materials")]
	public UnityEngine.Material oldPriceLineMat;

	// Prefabs
	[Header("Prefabs")]
	public GameObject iconPrefab;
	public GameObject iconPlusPrefab;

	// Private members
	private enum PurchaseStatus
	{
		None,
		Trying,
		Done,
		Fail
	}

	/// <summary>
	/// Gate for the IAP handlers: responses count only while it is Trying; success moves it to Done
	/// and failure to Fail.
	/// </summary>
	private PurchaseStatus purchaseStatus;
	/// <summary>
	/// Recorded by OnIAPReceiptReceived; a success or failure event is accepted only with this same
	/// receipt, and it is cleared afterwards so a repeated event for the same purchase is ignored.
	/// </summary>
	private string purchaseReceipt;

	/// <summary>
	/// Filled with zero-padded two-digit values, so hour 1, min 5 and sec 9 display as "01:05:09".
	/// </summary>
	private string txtTimer = "{0}:{1}:{2}";
	/// <summary>
	/// Keeps StartTimer from launching a second CheckTimer coroutine and makes StopTimer a no-op
	/// when nothing runs.
	/// </summary>
	private bool isTimerRunning = false;
	/// <summary>
	/// Absolute end time in seconds, compared with Utils.GetGMTInSeconds() on each tick.
	/// </summary>
	private long _endTime;

	/// <summary>
	/// Stores the pack and callbacks, then builds the visuals; the IAP handlers depend on
	/// offerPackData set here. A colorSet outside Blue, Yellow and Green matches no branch and
	/// keeps the prefab's own sprite and label colours.
	/// </summary>
	public void Init(StoreOfferPack packData, StoreSubContent.PurchaseAction onPurchaseComplete, StoreSubContent.PurchaseAction onPurchaseFailed, string refInfo)
	{
		offerPackData = packData;
		refererInfo = refInfo;

		OnPurchaseComplete = onPurchaseComplete;
		OnPurchaseFailed = onPurchaseFailed;

		// Pack color setup
		if (packData.colorSet == StoreOfferPack.PackColor.Blue) {
			bgRenderer.sprite = bgBlueSprite;

			descLabel1.color = new Color (0.1765f, 0.1765f, 0.1765f);
			descLabel2.color = new Color (0.647f, 0.952f, 1f);
		} else if (packData.colorSet == StoreOfferPack.PackColor.Yellow) {
			bgRenderer.sprite = bgYellowSprite;

			descLabel1.color = new Color (0.505f, 0.2078f, 0.0274f);
			descLabel2.color = new Color (0.6705f, 0.5843f, 0.1882f);
		} else if (packData.colorSet == StoreOfferPack.PackColor.Green) {
			bgRenderer.sprite = bgGreenSprite;

			descLabel1.color = new Color (0.1137f, 0.3098f, 0.1372f);
			descLabel2.color = new Color (0.4823f, 0.6156f, 0.2392f);
		}

		// The pack title is a localization term key, so the label shows its translation.
		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(packData.title);

		// Load description and reward icons
		InitIconsAndDescriptions(packData);

		// Purchase timer and discounted price
		UpdatePriceAndTimerContent();
	}

	private void UpdatePriceAndTimerContent()
	{
	}

	/// <summary>
	/// Only keys listed in itemDisplayOrder produce icons and first-line text, in that order;
	/// unknown keys are ignored, and a null or empty order leaves descLabel1 empty with no icons.
	/// Keys must match exactly, because the order is split on commas without trimming.
	/// </summary>
	private void InitIconsAndDescriptions(StoreOfferPack packData)
	{
		// Parse contents
		StoreOfferPack.OfferPackBooster[] boosters = packData.boosters;

		// Descriptions
		string desc1 = string.Empty;

        // Icons
        List<StoreOfferIcon> icons = new List<StoreOfferIcon>();

		// Config display order
		string[] order = packData.itemDisplayOrder;
		if (order != null && order.Length > 0)
		{
			foreach (string key in order)
			{

				if (key == "INFINITE_ENERGY")
				{
					// Infinite energy count
					StoreOfferPack.OfferPackVGoods vGood = packData.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY);
					// GetVGood returns type NONE with count 0 when the pack lacks this good, so a
					// missing good is skipped here.
					if (vGood.type != StoreOfferPack.VGoodType.NONE && vGood.count > 0)
					{
						// Infinite energy here!
						desc1 = AppendDescription(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/INFINITE_ENERGY"), desc1);

						// Icon
						StoreOfferIcon icon;
						// Icons are created without a parent; the layout pass below attaches them
						// to iconContainer.
						GameObject go = GameObject.Instantiate(iconPrefab);
						icon = go.GetComponent<StoreOfferIcon>();
						icon.Init(infiniteEnergySprite, 0, StoreOfferIcon.LabelColor.None);
						icons.Add(icon);
					}
				}
				else if (key == "NO_ADS")
				{
					// No ads count
					StoreOfferPack.OfferPackVGoods vGood = packData.GetVGood(StoreOfferPack.VGoodType.NO_ADS);
					if (vGood.type != StoreOfferPack.VGoodType.NONE && vGood.count > 0)
					{
						// No ads here!
						desc1 = AppendDescription(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/NO_ADS"), desc1);

						// Icon
						StoreOfferIcon icon;
						GameObject go = GameObject.Instantiate(iconPrefab);
						icon = go.GetComponent<StoreOfferIcon>();
						icon.Init(noAdsSprite, 0, StoreOfferIcon.LabelColor.None);
						icons.Add(icon);
					}
				}
				else if (key == "POWER_UPS")
				{
					// Boosters
					if (boosters != null && boosters.Length > 0)
					{
						// All booster counts are summed into one icon and one phrase; for example,
						// counts 2 and 3 give 5 with the plural term, and the singular term is
						// used only when the total is exactly 1.
						int powerupCnt = 0;
						foreach (StoreOfferPack.OfferPackBooster booster in boosters)
							powerupCnt += booster.count;

						if (powerupCnt > 0)
						{
							// Power-ups here!
							if (powerupCnt > 1)
								desc1 = AppendDescription(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/X_POWER_UPS"), powerupCnt), desc1);
							else
								desc1 = AppendDescription(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/X_POWER_UP"), powerupCnt), desc1);

							// Icon
							StoreOfferIcon icon;
							GameObject go = GameObject.Instantiate(iconPrefab);
							icon = go.GetComponent<StoreOfferIcon>();
							icon.Init(powerupsSprite, powerupCnt, StoreOfferIcon.LabelColor.Black);
							icons.Add(icon);
						}
					}
				}
				else if (key == "COINS")
				{
					// Coins count
					int cnt = packData.hardCoinCount;
					// Same singular/plural choice as power-ups: exactly 1 coin picks
					// "CURRENCY/X_COIN", and any larger count picks "CURRENCY/X_COINS".
					if (cnt > 0)
					{
						// Coins here!
						if (cnt > 1)
							desc1 = AppendDescription(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), cnt), desc1);
						else
							desc1 = AppendDescription(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("CURRENCY/X_COIN"), cnt), desc1);

						// Icon
						StoreOfferIcon icon;
						GameObject go = GameObject.Instantiate(iconPrefab);
						icon = go.GetComponent<StoreOfferIcon>();
						icon.Init(coinsSprite, cnt, StoreOfferIcon.LabelColor.Brown);
						icons.Add(icon);
					}
				}
			}
		}

		// Description text
		descLabel1.text = desc1;

		// Icons alignment
		int iconCount = icons.Count;
		// Row width is the sum of icon widths plus 0.4 per gap. For two icons 1.0 wide, width is
		// 2.4 and offsetX starts at -1.2. The icons are then centred at -0.7 and 0.7, with the
		// plus sign at 0, so the row is centred on the container origin.
		if (iconCount > 0)
		{
			// Calculate total width
			float plusSize = 0.4f;
			float width = 0f;
			for (int i = 0; i < iconCount; i++)
				width += icons[i].size.x;
			width += plusSize * (iconCount - 1);

			// offsetX is the running left edge; each icon is placed at its own half-width from it,
			// then the edge advances by the full width.
			float offsetX = -width * 0.5f;
			for (int i = 0; i < iconCount; i++)
			{
				// Plus sign
				if (i > 0)
				{
					GameObject go = GameObject.Instantiate(iconPlusPrefab);
					go.transform.parent = iconContainer;
					go.transform.localPosition = new Vector3(offsetX + plusSize * 0.5f, 0.3f, 0f);

					offsetX += plusSize;
				}

				StoreOfferIcon icon = icons[i];
				Vector2 iconSize = icon.size;
				icon.transform.parent = iconContainer;
				icon.transform.localPosition = new Vector3(offsetX + iconSize.x * 0.5f, 0f, 0f);

				offsetX += iconSize.x;
			}
		}

		// Powerups
		StringBuilder sb = new StringBuilder();
		// The second line lists every booster with a positive count as "count name", joined by ",
		// ", regardless of display order. Boosters whose localized name comes back empty are left
		// out.
		if (boosters != null && boosters.Length > 0)
		{
			foreach (StoreOfferPack.OfferPackBooster booster in boosters)
			{
				int cnt = booster.count;
				if (cnt > 0)
				{
					// Single powerup
					string name = cnt > 1 ? Booster.GetLocalizedPluralName(booster.type) : Booster.GetLocalizedName(booster.type, true);
					if (!string.IsNullOrEmpty(name))
					{
						if (sb.Length > 0)
							sb.Append(", ");

						sb.Append(cnt.ToString());
						sb.Append(" ");
						sb.Append(name);
					}
				}
			}
		}
		descLabel2.text = sb.ToString();
	}

	/// <summary>
	/// An empty name leaves desc unchanged; otherwise names are joined with ", ", so "" plus "A"
	/// gives "A" and "A" plus "B" gives "A, B".
	/// </summary>
	private string AppendDescription(string name, string desc)
	{
		if (string.IsNullOrEmpty(name))
			return desc;

		if (string.IsNullOrEmpty(desc))
			desc = string.Empty;
		else
			desc += ", ";

		desc += name;
		return desc;
	}

	/// <summary>
	/// Analytics callbacks are set separately from Init; either may be null because every call site
	/// checks before invoking.
	/// </summary>
	public void SetCallbacks(StoreOfferItem.AnalyticsAction itemButtonPressed, StoreOfferItem.AnalyticsAction itemPurchased)
	{
		OnItemButtonPressed = itemButtonPressed;
		OnItemPurchased = itemPurchased;
	}

	// Purchase timer
	public void StartTimer(long endTime)
	{
		// Do not start duplicated timer
		if (isTimerRunning)
			return;

		isTimerRunning = true;

		_endTime = endTime;

		timerLabel.gameObject.SetActive(true);

		// The coroutine is started by its name string, which is what lets StopTimer stop it with
		// StopCoroutine("CheckTimer").
		StartCoroutine("CheckTimer");
		UpdateTimer();
	}

	/// <summary>
	/// With hideTimer false the label stays visible with its last text; UpdateTimer uses this at
	/// expiry so "00:00:00" remains shown.
	/// </summary>
	private void StopTimer(bool hideTimer = true)
	{
		if (!isTimerRunning)
			return;

		isTimerRunning = false;

		StopCoroutine("CheckTimer");
		
		// Hide countdown
		if (hideTimer)
			timerLabel.gameObject.SetActive(false);
	}

	private System.Collections.IEnumerator CheckTimer()
	{
		while (true)
		{
			this.UpdateTimer();
			
			// Waits on the nested Utils.WaitForSecondsIgnoreTimeScale(0.1f) coroutine between
			// updates; the loop ends only when StopTimer stops it.
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.1f));
		}
	}

	private void UpdateTimer()
	{
        // Remaining seconds are clamped at 0, so an end time already passed shows all zeros and
        // stops the timer on the same update.
        long timerValue = _endTime - Utils.GetGMTInSeconds();
		if (timerValue < 0)
			timerValue = 0;

		int hour, min, sec;
		Utils.GetTime(timerValue, out hour, out min, out sec);

		timerLabel.text = string.Format(txtTimer, hour.ToString("D2"), min.ToString("D2"), sec.ToString("D2"));

		if (timerValue == 0)
			StopTimer(false);
	}

	/// <summary>
	/// Only the button named "Purchase" is handled. If PurchasePack reports false, an error popup
	/// is shown and "PurchaseNotReady" is logged; otherwise OnItemButtonPressed receives the pack
	/// id.
	/// </summary>
	private void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;

		if (buttonName == "Purchase")
		{
			// Purchase OfferPack via IAP, and show popup
			// If IAP is not ready, show error popup
			if (!PurchasePack())
			{
				ShowErrorPopup();

				LogEvent("PurchaseNotReady");
			}

			// Callback
			else if (OnItemButtonPressed != null)
				OnItemButtonPressed(offerPackData.id);
		}
	}

	// Enable/Disable user input (button clicks)
	public void SetInputEnabled(bool enabled)
	{
		// Writes the button state directly on every call, unlike StoreSubContent.SetInputEnabled,
		// which skips unchanged values.
		purchaseButton.isActive = enabled;
	}

	private bool PurchasePack()
	{
		return true;
	}

	/// <summary>
	/// Builds the item-buy info popup with the translated pack name, purchaseSprite and a Success
	/// or Fail badge. It runs the matching callback, then shows the popup.
	/// </summary>
	private void PurchaseCompleted(bool succesfully)
	{
		Popup infoPopup = PopupManager.CreateItemBuyInfoPopup();
		// Direct cast: a popup whose content is not ItemBuyInfoPopupContent throws
		// InvalidCastException here.
		ItemBuyInfoPopupContent popupctx = (ItemBuyInfoPopupContent)infoPopup.content;

		// Icon badge
		popupctx.AddItem(I2.Loc.LocalizationManager.GetTermTranslation(offerPackData.name), purchaseSprite,
		                 new IconBadgeSettings(succesfully ? IconBadgeType.Success : IconBadgeType.Fail),
		                 succesfully, null);

		// Callbacks
		if (succesfully)
		{
			if (OnPurchaseComplete != null)
				OnPurchaseComplete(infoPopup);

		}
		else
		{
			if (OnPurchaseFailed != null)
				OnPurchaseFailed(infoPopup);
		}

		// Show popup
		infoPopup.Show(true, true);
	}

	// Log event with pack name and callback result
	private void LogEvent(string eventName)
	{
		// Produces "Purchase:<translated pack name>:<event>:<refererInfo>", for example
		// "Purchase:Starter:PurchaseFail:shop"; because the name is translated, the same event
		// reads differently per language.
		AnalyticsManager.LogEvent("Purchase:" + I2.Loc.LocalizationManager.GetTermTranslation(offerPackData.name) + ":" + eventName + ":" + refererInfo);
	}

	private void ShowErrorPopup()
	{
		Popup errorPopup = PopupManager.CreateError();
		errorPopup.Show(true, true);
	}

	private void OnIAPReceiptReceived(DLPurchase purchase)
	{
		// A receipt arriving outside a Trying purchase is not recorded, so the later success or
		// failure check rejects it.
		if (purchaseStatus == PurchaseStatus.Trying)
			purchaseReceipt = purchase.receipt;
	}

	private void OnIAPPurchaseSucceed(DLPurchase purchase)
	{
		// Rejects events outside a Trying purchase, before Init, with no stored receipt, or with a
		// different receipt.
		if (purchaseStatus != PurchaseStatus.Trying || offerPackData == null ||
			purchaseReceipt == null || purchase.receipt != purchaseReceipt)
			return;

		// Final response
		purchaseStatus = PurchaseStatus.Done;
		// The popup and its callback come first; analytics and OnItemPurchased follow.
		PurchaseCompleted(true);
		purchaseReceipt = null;

		LogEvent("PurchaseComplete");

		// Callback
		if (OnItemPurchased != null)
			OnItemPurchased(offerPackData.id);
	}

	private void OnIAPPurchaseFailed(DLPurchase purchase)
	{
		if (purchaseStatus != PurchaseStatus.Trying || offerPackData == null ||
		    purchaseReceipt == null || purchase.receipt != purchaseReceipt)
			return;

		// Final response
		purchaseStatus = PurchaseStatus.Fail;
		PurchaseCompleted(false);
		purchaseReceipt = null;		

		LogEvent("PurchaseFail");
	}

	// Response
	private void OnEnable()
	{
	}

	/// <summary>
	/// Both OnDisable and OnDestroy route through UnsubscribeEvent, so it runs on either path.
	/// </summary>
	private void OnDisable()
	{
		UnsubscribeEvent();
	}

	private void OnDestroy()
	{
		UnsubscribeEvent();
	}

	private void UnsubscribeEvent()
	{
	}
}
