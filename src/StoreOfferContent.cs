/*
 * Lists up to three store offers as stacked items, using DataManager's offer packs, special offers
 * and the user's owned goods. Init reports whether any offer was shown, which decides whether
 * StoreContent keeps this tab. Changes to goods or game settings rebuild the list, but while
 * EventManager reports a visible popup the rebuild is postponed until the popup becomes invisible.
 * Item presses and completed purchases are counted on the parent store and logged as analytics
 * events.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreOfferContent : StoreSubContent
{
	#region Private Variables
	private bool willUpdateContent;
	private bool isPopupVisible;
	#endregion

	#region Public Members
	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;

	[Header("Prefabs")]
	public GameObject itemPrefab;
	#endregion

	private List<StoreOfferItem> items = new List<StoreOfferItem>();

	public override bool Init(StoreContent aStoreContent, string aRefererInfo)
	{
		base.Init(aStoreContent, aRefererInfo);

		LogEvent("Open");

		return InitPacks();
	}

	private bool InitPacks()
	{
		DataManager dm = DataManager.Instance;
		StoreOfferManager som = dm.storeOfferManager;
		StoreOfferPack[] packs = som.offerPacks;

		// Every rebuild discards the previous items first.
		if (items != null)
		{
			foreach (StoreOfferItem item in items)
			{
				Destroy(item.gameObject);
			}
			items.Clear();
		}

		if (packs != null && packs.Length > 0)
		{
			// The no-offers label stays hidden whenever packs exist, even if every pack is then
			// filtered out.
			label.gameObject.SetActive(false);

			UserData ud = dm.userData;

			List<SpecialOfferData> specialOffes = som.GetSpecialOffers(true);

			int itemCount = 0;
			for (int i = 0; i < packs.Length; i++)
			{
				StoreOfferPack pack = packs[i];
				bool hide = pack.hidden;

				SpecialOfferData specialOffer = null;

				if (specialOffes != null) 
				{
					specialOffer = specialOffes.Find(x => x.id == pack.id);
					if (specialOffer != null)
					{
						// A matching special offer overrides the pack's hidden flag: it is shown
						// only while its status is Running.
						hide = specialOffer.status != SpecialOfferData.SpecialOfferStatus.Running;
					}
				}

				// Packs the user already owns are skipped.
				if (!hide && ud.GetVGoodCount(pack.id) == 0)
				{
					StoreOfferItem item = Instantiate(itemPrefab).GetComponent<StoreOfferItem>();
					item.Init(pack, OnPurchaseComplete, OnPurchaseFailed, refererInfo);
					item.SetCallbacks(OnItemPurchaseButtonPressed, OnItemPurhcased);
					if (specialOffer != null && specialOffer.status == SpecialOfferData.SpecialOfferStatus.Running) 
					{
						item.StartTimer (specialOffer.endTime);
					}

					Transform itemTr = item.transform;
					itemTr.parent = transform;
					// Items stack downward 3.1 units apart: y is 3.1, 0 and -3.1 for the first
					// three.
					itemTr.localPosition = new Vector3(0f, 3.1f - 3.1f * itemCount, 0f);

					items.Add(item);

					// Stops after three shown items, even if more packs qualify.
					if (++itemCount == 3)
						break;
				}
			}

			if (itemCount > 0)
				return true;
		}
		else
		{
			label.gameObject.SetActive(true);
			label.text = I2.Loc.LocalizationManager.GetTermTranslation("PACKS/NO_OFFERS");
		}

		// False whenever no item was placed.
		return false;
	}

	#region Update Content
	private void UpdateContent()
	{
		if (!isPopupVisible)
			InitPacks();
		else
			willUpdateContent = true;
	}
	#endregion

	#region Popup Callbacks
	public override void OnButtonStatusChanged(bool enabled)
	{
		base.OnButtonStatusChanged(enabled);
		if (items != null)
		{
			foreach (StoreOfferItem item in items)
			{
				item.SetInputEnabled(enabled);
			}
		}
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();

		LogEvent("Close");
	}

	public override void OnContentClosed()
	{
		base.OnContentClosed();

		LogEvent("Close");
	}
	#endregion

	#region Analytics
	protected void LogEvent(string eventName, string itemName = null)
	{
		// With an item id the result reads like "Purchase:OfferStore:pack1:TryingToPurchase:"
		// followed by the referer; without one the id segment is dropped.
		string analyticsEvent = "Purchase:OfferStore:";

		if (!string.IsNullOrEmpty(itemName))
		{
			analyticsEvent += itemName + ":";
		}

		analyticsEvent += eventName + ":" + refererInfo;

		AnalyticsManager.LogEvent(analyticsEvent);
	}

	public void OnItemPurchaseButtonPressed(string itemId)
	{
		_storeContent.OnTransactionButtonPressed(itemId);

		LogEvent("TryingToPurchase", itemId);
	}

	public void OnItemPurhcased(string itemId)
	{
		_storeContent.OnTransactionButtonCompleted(itemId);

		LogEvent("PurchaseCompleted", itemId);
	}
	#endregion

	#region Events Functions
	private void OnVGoodsChanged(string[] vGoods)
	{
		UpdateContent();
	}

	private void OnGameSettingsChanged()
	{
		UpdateContent();
	}

	private void OnPopupVisible(Popup popup)
	{
		isPopupVisible = true;
	}

	private void OnPopupInvisible(Popup popup)
	{
		isPopupVisible = false;

		// Runs the rebuild postponed by UpdateContent, then clears the flag.
		if (willUpdateContent)
		{
			InitPacks();

			willUpdateContent = false;
		}
	}
	#endregion

	#region Unity Event Functions
	void OnEnable()
	{
		EventManager.OnVGoodsChanged += OnVGoodsChanged;
		EventManager.OnGameSettingsChanged += OnGameSettingsChanged;
		EventManager.OnPopupVisible += OnPopupVisible;
		EventManager.OnPopupInvisible += OnPopupInvisible;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	private void UnsubscribeEvent()
	{
		EventManager.OnVGoodsChanged -= OnVGoodsChanged;
		EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
		EventManager.OnPopupVisible -= OnPopupVisible;
		EventManager.OnPopupInvisible -= OnPopupInvisible;
	}
	#endregion
}
