/*
 * Builds the hard coin purchase list and runs one purchase at a time. SetItemList places a row for
 * each pack that is enabled, large enough for the needed coins and allowed by CNUIShowHelper. A
 * row's click starts a store purchase and keeps the pack in _settingsToPurchase until the callback
 * arrives. The callback credits the coins, logs the result and reports through PurchaseCompleted;
 * the static purchase events then hand this popup's info popup on to listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The "Hard Coin Buy" popup: the hard coin packs sold for money, each with a carrier and a
/// channel purchase button. A bought pack adds its coins (and its bonus when the channel gives
/// one); the result shows in an info popup, which is also handed to OnSendBuyInfoPopupItemToOthers.
/// </summary>
public class CNHardCoinBuyContent : CoinBuyPopupContent {

	public event Action<ItemBuyInfoPopupContent> OnSendBuyInfoPopupItemToOthers;

	public float itemStartY = -1.28f;
	public float itemSpacing = 1.32f;

	/// <summary>
	/// The pack of the purchase in flight, or null when none is waiting.
	/// </summary>
	private HardCoinBuySettings _settingsToPurchase;

	public void Init (string refererInfo, int neededCoin = 0) {
		Init(CoinType.Hard, refererInfo, neededCoin);
	}

	protected override void SetItemList (int neededCoin) {
		items = new List<CoinBuyPopupItem>();
		HardCoinBuySettings[] settings = dataManager.hardCoinBuySettings;
		int shownCount = 0;
		for (int i = 0; i < settings.Length; i++) {
			// A pack is skipped when it is disabled, holds fewer coins than needed, or its price
			// is not to be shown.
			if (!settings[i].enabled || settings[i].amount < neededCoin || !CNUIShowHelper.IsPurchaseItemShow(settings[i].cost)) {
				continue;
			}
			GameObject listItem = Instantiate(listItemPrefabAndroid);
			listItem.name = "hardCoinBuyItem_" + i;
			listItem.transform.parent = transform;
			// Rows stack downward by shown count: the third shown row sits at -1.28 - 2 * 1.32 =
			// -3.92.
			listItem.transform.localPosition = new Vector3(0f, itemStartY - shownCount * itemSpacing, -0.1f);

			CNCoinBuyPopupItemAndroid item = listItem.GetComponent<CNCoinBuyPopupItemAndroid>();
			// The settings index i, not the row number, is passed on, so a click maps straight
			// back into hardCoinBuySettings even when packs were skipped.
			item.Init(i);
			item.SetButtonPositionWithState(CNUIShowHelper.GetShowPurchaseButtonState(settings[i].cost));
			item.onItemButtonClick += OnItemButtonClick;
			shownCount++;
		}
	}

	private void OnItemButtonClick (int index, string hardCoinCost, bool isUsingCarriers) {
		GameAPI gameAPI = GameAPI.Instance;
		_settingsToPurchase = dataManager.hardCoinBuySettings[index];
		PayType payType = isUsingCarriers ? PayType.carriers : PayType.channel;
		// Any of three failures (no in-app purchase, an unavailable price, a refused request)
		// shows the error popup and clears the pending pack.
		if (!gameAPI.CanMakeIAP || hardCoinCost == CNCoinBuyPopupItem.notAvailableString
			|| !gameAPI.BuyHardCoinWithCurrency(_settingsToPurchase.name, OnPurchaseComplete, payType)) {
			_settingsToPurchase = null;
			PopupManager.CreateCNError().Show();
			LogEvent("PurchaseNotReadyError", null);
			return;
		}
		LogEvent("Select", _settingsToPurchase.id);
	}

	private void OnPurchaseComplete (bool success, PurchaseCallBackVO result) {
		// A callback with nothing pending is ignored; since the field is cleared before crediting,
		// a second callback for the same purchase adds nothing.
		if (_settingsToPurchase == null) {
			return;
		}
		HardCoinBuySettings settings = _settingsToPurchase;
		_settingsToPurchase = null;
		if (success) {
			int amount = settings.amount;
			// The bonus is added once and its flag cleared at once.
			if (CNShopDataManager.Instance.GetHardCoinBuyWithBonus()) {
				amount += settings.bonus;
				CNShopDataManager.Instance.CleanHardCoinBuyWithBonus();
			}
			dataManager.hardCoin += amount;
		}
		LogEvent(success ? "PurchaseComplete" : "PurchaseFail", settings.id);
		// The message shows the pack's base amount, without any bonus.
		PurchaseCompleted(success, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), settings.amount), purchasedCoinSprite);
	}

	private void OnInfoPopupCreated (Popup coinPopup, Popup infoPopup) {
		// The events are static and raised by every coin popup, so only the info popup belonging
		// to this content's own popup is passed on.
		if (coinPopup == popup && OnSendBuyInfoPopupItemToOthers != null) {
			OnSendBuyInfoPopupItemToOthers((ItemBuyInfoPopupContent)infoPopup.content);
		}
	}

	protected override void SubscribeEvents () {
		base.SubscribeEvents();
		CoinBuyPopupContent.OnPurchaseCompleted += OnInfoPopupCreated;
		CoinBuyPopupContent.OnPurchaseFailed += OnInfoPopupCreated;
	}

	protected override void UnsubscribeEvents () {
		base.UnsubscribeEvents();
		CoinBuyPopupContent.OnPurchaseCompleted -= OnInfoPopupCreated;
		CoinBuyPopupContent.OnPurchaseFailed -= OnInfoPopupCreated;
	}
}
