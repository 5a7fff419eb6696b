/*
 * Acts as a static hub of named events. Each public static event has a matching static method that
 * raises it, so producers call the method and listeners subscribe to the event without either
 * knowing the other. Events are grouped by delegate shape: a bool status for authentication and
 * availability changes, a key plus level number for leaderboard results, a DLPurchase for receipt
 * and validation results, and no arguments for the rest. No state is kept beyond the subscriber
 * lists, and because the events are static, every subscriber stays referenced until it
 * unsubscribes.
 */
using UnityEngine;

public class GSEventManager {
	/// <summary>
	/// Shared by the five status events below; the bool carries the new state, and each raiser
	/// passes it through unchanged.
	/// </summary>
	public delegate void AuthEvent (bool status);
	public static event AuthEvent OnFacebookAuthChange;
	public static event AuthEvent OnGSAuthChange;
	public static event AuthEvent OnFacebookLoginPossibleChanged;	
	public static event AuthEvent OnHandShakeCompleted;
	public static event AuthEvent OnGSAvailableChanged;
	public delegate void UserAuthEvent (string userID);
	/// <summary>
	/// Used for both the success and the failure event, so a listener tells the two apart only by
	/// which event it joined, not by the arguments.
	/// </summary>
	public delegate void LeaderboardUpdatedDelegate (string key, int levelNumber);
	public static event LeaderboardUpdatedDelegate OnLeaderboardUpdated;
	public static event LeaderboardUpdatedDelegate OnLeaderboardUpdateFailed;
	public delegate void FriendsListUpdatedDelegate();
	public static event FriendsListUpdatedDelegate OnFriendsListUpdated;
	
	public delegate void MessagesUpdatedDelegate();
	public static event MessagesUpdatedDelegate OnMessagesUpdated;
	public static event MessagesUpdatedDelegate OnMessageStatusUpdated;
	
	public delegate void SessionDataUpdatedDelegate();
	public static event SessionDataUpdatedDelegate OnNewsItemsChanged;
	public static event SessionDataUpdatedDelegate OnAdsChanged;
	public static event SessionDataUpdatedDelegate OnStoreBadgesChanged;
	
	/// <summary>
	/// The same purchase object is handed to the receipt, validation-success and validation-fail
	/// listeners, whichever of the three raisers is called.
	/// </summary>
	public delegate void IAPValidation(DLPurchase purchase);
	public static event IAPValidation OnIAPReceiptReceived;
	public static event IAPValidation OnIAPValidationSuccess;
	public static event IAPValidation OnIAPValidationFail;
	
	public delegate void IAPStateChange();
	public static event IAPStateChange OnStoreReady;
	public static event IAPStateChange OnStoreInitFailed;
	
	public static event IAPStateChange OnIAPRestoreFailed;
	public static event IAPStateChange OnIAPRestoreSuccess;
	
	public delegate void ScreenLockEvent();
	public static event ScreenLockEvent OnScreenLock;
	public static event ScreenLockEvent OnScreenUnlock;
	/// <summary>
	/// Every raiser checks for null first because a field-like event with no subscribers is null,
	/// and invoking it would throw a NullReferenceException.
	/// </summary>
	public static void NewsItemsChanged ()
	{
		if (OnNewsItemsChanged != null)
			OnNewsItemsChanged.Invoke ();
	}
	public static void AdsChanged ()
	{
		if (OnAdsChanged != null)
			OnAdsChanged.Invoke ();
	}
	
	public static void StoreBadgesChanged ()
	{
		if (OnStoreBadgesChanged != null)
			OnStoreBadgesChanged.Invoke ();
	}
	public static void IAPReceiptReceived (DLPurchase purchase)
	{
		if (OnIAPReceiptReceived != null)
			OnIAPReceiptReceived.Invoke (purchase);
	}
	public static void IAPValidationSuccess (DLPurchase purchase)
	{
		if (OnIAPValidationSuccess != null)
			OnIAPValidationSuccess.Invoke (purchase);
	}
	public static void IAPValidationFail (DLPurchase purchase)
	{
		if (OnIAPValidationFail != null)
			OnIAPValidationFail.Invoke (purchase);
	}
	public static void IAPStoreReady ()
	{
		if (OnStoreReady != null)
			OnStoreReady.Invoke ();
	}
	public static void IAPStoreInitFailed ()
	{
		if (OnStoreInitFailed != null)
			OnStoreInitFailed.Invoke ();
	}
	public static void IAPRestoreFailed() {
		if(OnIAPRestoreFailed != null)
			OnIAPRestoreFailed.Invoke();
	}
	public static void IAPRestoreSuccess() {
		if(OnIAPRestoreSuccess != null)
			OnIAPRestoreSuccess.Invoke();
	}
	
	public static void GSAuthChange (bool status)
	{
		if (OnGSAuthChange != null) {
			OnGSAuthChange.Invoke (status);
		}
	}
	
	public static void FacebookAuthChange (bool status)
	{
		if (OnFacebookAuthChange != null) {
			OnFacebookAuthChange.Invoke (status);
		}
	}
	
	public static void FacebookLoginPossibleChanged (bool status)
	{
		if (OnFacebookLoginPossibleChanged != null)
			OnFacebookLoginPossibleChanged.Invoke (status);
	}

	public static void HandShakeCompleted(bool status){
		if(OnHandShakeCompleted != null)
			OnHandShakeCompleted.Invoke(status);
	}
	
	public static void GSAvailableChanged (bool status)
	{
		if (OnGSAvailableChanged != null)
			OnGSAvailableChanged.Invoke (status);
	}
	public static void LeaderboardUpdated (string key, int levelNumber)
	{
		if (OnLeaderboardUpdated != null) {
			OnLeaderboardUpdated.Invoke (key, levelNumber);
		}
	}
	public static void LeaderboardUpdateFailed (string key, int levelNumber)
	{
		if (OnLeaderboardUpdateFailed != null)
			OnLeaderboardUpdateFailed.Invoke (key, levelNumber);
	}
	
	public static void FriendsListUpdated ()
	{
		if (OnFriendsListUpdated != null)
			OnFriendsListUpdated.Invoke ();
	}
	public static void ScreenLock(){
		// Calling the delegate directly is the same as Invoke, and the null check ahead of it
		// plays the same role as in the other raisers.
		if(OnScreenLock != null)
			OnScreenLock();
	}
	public static void ScreenUnlock(){
		if(OnScreenUnlock != null)
			OnScreenUnlock();
	}
}
