using UnityEngine;

/// <summary>
/// CN shop sub content.
/// </summary>
public class CNShopSubContent : MonoBehaviour
{
	
	/// <summary>
	/// The shop content.
	/// </summary>
	public CNShopContent parentShopContent;
	
	/// <summary>
	/// Name of the content.
	/// </summary>
	public string contentName;
	
	/// <summary>
	/// The type of the coin.
	/// </summary>
	public CoinType coinType;

	/// <summary>
	/// The referer info.
	/// </summary>
	protected string refererInfo;
	
	/// <summary>
	/// The data manager.
	/// </summary>
	protected DataManager dataManager;
	
	/// <summary>
	/// The game API.
	/// </summary>
	protected GameAPI gameAPI;

	/// <summary>
	/// <c>true</c> if other item is waiting for purchase; otherwise, <c>false</c>.
	/// </summary>
	bool _isOtherItemWaitingForPurchase = false;
	
	/// <summary>
	/// Init with the specified referer info.
	/// </summary>
	/// <param name="refererInfo">Referer info.</param>
	public virtual void Init (string refererInfo) {
		// Subclasses must call this before using dataManager or gameAPI; refererInfo is stored
		// only by InitAnalyticsArgs.
		dataManager = DataManager.Instance;
		gameAPI = GameAPI.Instance;
	}
	
	/// <summary>
	/// Inits the analytics arguments.
	/// </summary>
	/// <param name="aRefererInfo">Referer info.</param>
	public void InitAnalyticsArgs (string aRefererInfo) {
		refererInfo = aRefererInfo;
	}

	protected void LogEvent (string eventName, string itemName) {
		// Any coin type other than Hard logs as SoftCoin.
		string category = "Purchase:" + (coinType == CoinType.Hard ? "HardCoin" : "SoftCoin") + ":";
		// A null or empty itemName drops its segment, e.g. "Purchase:HardCoin:Select:" followed by
		// refererInfo.
		if (!string.IsNullOrEmpty (itemName)) {
			category += itemName + ":";
		}
		category += eventName + ":" + refererInfo;
		AnalyticsManager.LogEvent (category);
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected virtual void OnEnable () {
		// Overrides must call base so subscribing on enable stays paired with unsubscribing on
		// disable and destroy.
		SubscribeEvents ();
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	protected virtual void OnDisable () {
		UnsubscribeEvents ();
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected virtual void OnDestroy () {
		UnsubscribeEvents ();
	}

	/// <summary>
	/// Subscribes the events.
	/// </summary>
	protected virtual void SubscribeEvents () {
	}

	/// <summary>
	/// Unsubscribes the events.
	/// </summary>
	protected virtual void UnsubscribeEvents () {
	}
}
