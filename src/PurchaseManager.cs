/*
 * Runs in-app purchases through Yodo1SDK from a singleton created on first use. Purchase checks
 * that the SDK is ready, then StartPurchase stores the action as curAction. StartSDKPurchase
 * reports a charge request, then either opens a pay-type popup or calls the SDK, and records a
 * pending receipt. OnSDKPurchaseComplete removes that receipt, raises validation success or
 * failure, runs the action's callback and releases the wait state. While waiting, music is muted,
 * touch input is off and a counted screen lock is held; a sandbox path follows the same flow with
 * generated receipts and timed completion.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System;

public class PurchaseManager : MonoBehaviour
{
    #region static
    /// <summary>
    /// Assigned only in the Instance getter, which creates a new GameObject to hold the component.
    /// </summary>
    static PurchaseManager instance;

    bool didInitOnce = false;

    /// <summary>
    /// Refreshed from Yodo1SDK.isReady on every read of CanMakeIAP.
    /// </summary>
    static bool isPluginReady = false;

    UserData _userData;
    #endregion

    public PurchaseAction curAction;

    float checkInterval = 0.1f;

    /// <summary>
    /// Set from the Android channel settings on each read of CanMakeIAP. When true, the wait state
    /// is released on a timer instead of waiting for the SDK callback.
    /// </summary>
    public static bool AutoCloseLoadingScreen;

    /// <summary>
    /// True from StartPurchase until ReduceWaitingForIAPS, CancelPurchase or OnSDKPurchaseComplete
    /// clears it; a second purchase is refused meanwhile.
    /// </summary>
    bool isPurchaseing;
    /// <summary>
    /// Counts the holders of the screen lock; the screen stays locked while this is above zero.
    /// </summary>
    int screenLock;
    /// <summary>
    /// Music setting saved by WaitForIAPS before muting and restored by ReduceWaitingForIAPS.
    /// </summary>
    bool userMusicSetting;
    /// <summary>
    /// Number of WaitForIAPS calls not yet released; OnSDKPurchaseComplete releases only when this
    /// is above zero.
    /// </summary>
    int waitingForIAPS;

    /// <summary>
    /// Product ids that the sandbox completion always treats as failed.
    /// </summary>
    List<string> testFailItems = new List<string>() { "hard_coin_pack_1" };

    string[] responseStrings_ios = new string[]
    {
        "{\"result\":0,\"extra\":\"\",\"response\":\"用户取消\"}",
        "{\"result\":1,\"extra\":\"\",\"response\":\"{\"orderid\":\"1000000224125378\",\"item_code\":\"{0}\",\"error\":\"\",\"error_code\":0}\"}",
        "{\"result\":2,\"extra\":\"\",\"response\":\"购买失败\"}"
    };

    string[] responseStrings_android = new string[]
    {
        "201,G160718104243361,quick_item_powerslash|火刀（游戏内）|火刀（游戏内）|3.0|0|CNY||null|true|,3",
        "1,W160718104354401,gift_pack_start|新手礼包|新手礼包|0.1|0|CNY||null|true|,3",
        "0,G160718104243361,quick_item_powerslash|火刀（游戏内）|火刀（游戏内）|3.0|0|CNY||null|true|,3"
    };

    static Dictionary<string, BasePropSettings> _propSettingsDic = null;
    /// <summary>
    /// Created on first read, so callers always get a dictionary; GetPropSettings reads from it.
    /// </summary>
    public static Dictionary<string, BasePropSettings> propSettingsDic
    {
        get
        {
            if (_propSettingsDic == null)
            {
                _propSettingsDic = new Dictionary<string, BasePropSettings>();
            }
            return _propSettingsDic;
        }
    }

    public static PurchaseManager Instance
    {
        get
        {
         
            if (instance == null)
            {
                var go = new GameObject("PurchaseManager");
                instance = go.AddComponent<PurchaseManager>();
                instance.Init();
            }
            return instance;
        }

    }

    public UserData userData { get { return _userData; } }

    /// <summary>
    /// True exactly while an action is in progress, that is while curAction is set; reading
    /// Instance creates the manager if needed.
    /// </summary>
    public static bool IsOnPurchasing
    {
        get
        {
            if(Instance != null)
            {
                return Instance.curAction != null;
            }

            return false;
        }
    }

    /// <summary>
    /// Caches the user data from DataManager once; later calls return at once.
    /// </summary>
    public void Init()
    {
        if (didInitOnce)
        {
            return;
        }
        _userData = DataManager.Instance.userData;
        didInitOnce = true;
    }

    /// <summary>
    /// Only props priced in currency are registered as IAP settings; all others are ignored.
    /// </summary>
    public static void CheckPropSettings(BasePropSettings settings)
    {
        if (settings.coinType == CoinType.Currency)
        {
            IAPSettings.AddSettings(settings);
        }
    }

    public static void ParseIAPNode(XmlNodeList nodeList)
    {
        foreach (XmlNode item in nodeList)
        {
            IAPSettings.AddSettings(item);
        }
    }
    
    /// <summary> 获取充值货币的配置 </summary>
    /// <param name="key">充值货币产品ID</param>
    /// <param name="isDiscount">折扣</param>
    /// <returns></returns>
    public static PurchaseAction GetAction(string key, bool isDiscount = false)
    {
        // Logs and returns null when no settings exist for the key; otherwise returns a new action
        // with pay type channel.
        var iapSetting = IAPSettings.GetSettings(key);

        if (iapSetting != null)
        {
            return new PurchaseAction(iapSetting, isDiscount) { payType = PayType.channel };
        }

        Debug.LogError(">>> Can't IAP with key:  " + key);
        return null;
    }

    /// <summary> 获取充值道具的配置 </summary>
    /// <param name="id"> 道具ID </param>
    /// <returns></returns>
    public static BasePropSettings GetPropSettings(string id)
    {
        // Returns null for an unknown id instead of throwing.
        if (propSettingsDic.ContainsKey(id))
        {
            return propSettingsDic[id];
        }

        return null;
    }

    /// <summary>
    /// Besides reporting readiness, this getter refreshes isPluginReady and AutoCloseLoadingScreen,
    /// so Purchase and Cancel read it before acting.
    /// </summary>
    public static bool CanMakeIAP
    {
        get
        {
            if (Instance != null)
            {
                isPluginReady = Yodo1SDK.isReady;
                AutoCloseLoadingScreen = AndroidChannelSettings.IsAutoUnlockScreen(string.Empty);
                Debug.Log(">>>> AutoCloseLoadingScreen: " + AutoCloseLoadingScreen);

                if (isPluginReady)
                {
                    return true;
                }
            }

            return false;
        }
    }

    private DLPurchase tempDLP = null;
    private string fakeOrderId;

    public static bool Purchase(PurchaseAction action)
    {
        Debug.Log("Unity>>>>>>IsAutoUnlockScreen: " + AndroidChannelSettings.IsAutoUnlockScreen(string.Empty));

        // Nothing starts unless the SDK is ready and the action is non-null; otherwise the result
        // is false.
        if (CanMakeIAP && action != null)
        {
            Debug.Log("---PayType--- " + action.payType);
            return Instance.StartPurchase(action);
        }

        return false;
    }

    public static bool Cancel()
    {
        if (CanMakeIAP)
        {
            return Instance.CancelPurchase();
        }

        return false;
    }

    public bool StartPurchase(PurchaseAction action)
    {
        // Only one purchase may run at a time.
        if (isPurchaseing)
        {
            Debug.LogError(">>>  Already In Action: " + curAction.productId);
            return false;
        }

        AnalyzeManager.SendAnalyzeBeforePurchase(action.payType, action.productId);

        if (action != null)
        {
            // curAction must be set before StartSDKPurchase, which reads it throughout.
            isPurchaseing = true;
            curAction = action;
            Debug.LogFormat("=IAP= Purchase [{0}] : {1}", action.productId, action.price);
            Debug.Log("TimeScale: " + Time.timeScale);
            StartSDKPurchase();
            return true;
        }

        Debug.LogError(">>>>> Can't create purchase action");
        return false;
    }

    public bool CancelPurchase()
    {
        // Reports a cancel with PayCannel status to the action's callback. curAction is cleared
        // only when a callback exists; without one, only the purchasing flag is reset and the
        // result is false.
        if (curAction != null)
        {
            isPurchaseing = false;
            if (curAction.completeCB != null)
            {
                PurchaseCallBackVO result = new PurchaseCallBackVO(Yodo1U3dConstants.PayStatus.PayCannel, string.Empty, curAction.settings.id);
                curAction.completeCB(false, result);
                curAction = null;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sends the lock state to GSEventManager after every change to the counter.
    /// </summary>
    void UpdateScreenLock()
    {
        if (screenLock > 0)
        {
            GSEventManager.ScreenLock();
        }
        else
        {
            GSEventManager.ScreenUnlock();
        }
    }

    void ScreenLockRetain()
    {
        screenLock++;
        UpdateScreenLock();
    }

    void ScreenLockRelease()
    {
        screenLock--;
        UpdateScreenLock();
    }

    public bool IsScreenLocked()
    {
        return screenLock > 0;
    }

    /// <summary>
    /// Each call must be matched by exactly one ReduceWaitingForIAPS, so that the counter and the
    /// screen lock return to zero.
    /// </summary>
    void WaitForIAPS()
    {
        userMusicSetting = DataManager.Instance.isMusicEnabled;
        DataManager.Instance.isMusicEnabled = false;
        waitingForIAPS++;
        ScreenLockRetain();
        EasyTouch.instance.enable = false;
    }

    /// <summary>
    /// Undoes WaitForIAPS: restores music, decrements the counter, releases one screen-lock hold
    /// and re-enables touch. It also clears isPurchaseing.
    /// </summary>
    void ReduceWaitingForIAPS()
    {
        isPurchaseing = false;
        Debug.Log("--------=--------ReduceWaitingForIAPS number" + waitingForIAPS);
        DataManager.Instance.isMusicEnabled = userMusicSetting;
        waitingForIAPS--;
        ScreenLockRelease();
        EasyTouch.instance.enable = true;
    }

    /// <summary>
    /// Invoke waits in scaled time, which would never pass while paused. So with time running the
    /// sandbox flow starts after 0.2 seconds, and with timeScale 0 it starts at once.
    /// </summary>
    public void StartSandboxPurchase()
    {
        if (Time.timeScale > 0f)
        {
            Invoke("OnSandboxPurchase", 0.2f);
        }
        else
        {
            OnSandboxPurchase();
        }
    }

    void OnSandboxPurchase()
    {
        // A channel pay type first asks the player to choose a pay type in a popup; the flow
        // continues in OnSandboxMixturePurchase.
        if (curAction.payType == PayType.channel)
        {
            Popup popup = PopupManager.CreateCNMixturePurchasePopupContent(OnSandboxMixturePurchase);
            Debug.LogWarning("1q84 StartSandboxPurchase!!!!!!!!!");
            EventManager.ShopSubContentCoinChannelBuy(false);
            popup.Show(true, true);
            return;
        }

        WaitForIAPS();

        // With auto-close on, the wait state is released after 10 seconds even if completion has
        // not arrived; OnSandboxIAPComplete cancels this timer.
        if (AutoCloseLoadingScreen)
        {
            if (Time.timeScale == 0f)
            {
                ReduceWaitingForIAPS();
            }
            else
            {
                Invoke("ReduceWaitingForIAPS", 10f);
            }
        }

        Debug.LogFormat("===== Sandbox IAP ===== Purchase [{0}] ", curAction.productId);
        // A generated sandbox receipt takes the place of an SDK order id; the pending record is
        // stored, then completed as on the SDK path.
        curAction.receipt = GetSandboxReceipt(curAction.productId);
        Debug.Log(">>>> Purchase: " + curAction.productId);

        DLPurchase dlp = CreateDLPurchase(curAction);
        OnSandboxIAPGetReceipt(dlp);

        // WaitForSeconds also uses scaled time, so when paused the completion runs at once instead
        // of through the 3-second coroutine.
        if (Time.timeScale == 0f)
        {
            OnSandboxIAPComplete(dlp, true);
        }
        else
        {
            StartCoroutine("DelaySandboxIAPComplete", dlp);
        }
    }

    void OnSandboxMixturePurchase(PayType payType)
    {
        int amount = 0;
        // The last settings entry whose id matches the product sets the amount; it stays 0 when
        // none matches.
        foreach (HardCoinBuySettings buySettings in DataManager.Instance.hardCoinBuySettings)
        {
            if (curAction == null)
            {
                Debug.LogError("null");
            }
            if (string.Equals(buySettings.id, curAction.productId))
            {
                amount = buySettings.amount;
            }
        }

        DateTime now = DateTime.Now;
        // The order id reported to analytics is the epoch-second count from ConvertDateTimeInt, as
        // text.
        fakeOrderId = ConvertDateTimeInt(now).ToString();
        Yodo1SDK.EventChargeRequst(fakeOrderId, curAction.productId, curAction.settings.GetSKUSettings(false).price, "CNY", amount, Yodo1SDK.ChannelCodeKey);

        WaitForIAPS();

        Debug.LogFormat("===== Sandbox IAP ===== Purchase [{0}] ", curAction.productId);
        curAction.receipt = GetSandboxReceipt(curAction.productId);

        DLPurchase dlp = CreateDLPurchase(curAction);
        OnSandboxIAPGetReceipt(dlp);

        if (Time.timeScale == 0f)
        {
            OnSandboxIAPComplete(dlp, true);
        }
        else
        {
            StartCoroutine("DelaySandboxIAPComplete", dlp);
        }
    }

    IEnumerator DelaySandboxIAPComplete(DLPurchase dlp)
    {
        yield return new WaitForSeconds(3f);
        OnSandboxIAPComplete(dlp, true);
    }

    /// <summary>
    /// Unique only to the hundredth of a second of unscaled time; for example, key "abc" at 12.3
    /// seconds gives "SANDBOX_RECEIPT_abc_12.30".
    /// </summary>
    string GetSandboxReceipt(string key)
    {
        return "SANDBOX_RECEIPT_" + key + "_" + Time.unscaledTime.ToString("0.00");
    }

    /// <summary>
    /// Stores the purchase as pending in user data before reporting the receipt, so it stays
    /// recorded until a completion removes it by receipt; the SDK path uses this too.
    /// </summary>
    void OnSandboxIAPGetReceipt(DLPurchase purchase)
    {
        userData.AddDLPurchase(purchase);
        GSEventManager.IAPReceiptReceived(purchase);
    }

    void OnSandboxIAPComplete(DLPurchase purchase, bool isSuccess = true)
    {
        // Cancels the auto-close timer so the wait state is released only once, at the end of this
        // method.
        if (IsInvoking("ReduceWaitingForIAPS"))
        {
            CancelInvoke("ReduceWaitingForIAPS");
        }

        if (purchase != null)
        {
            _userData.RemoveReceipt(purchase.receipt);
        }
        else
        {
            isSuccess = false;
        }

        // Products listed in testFailItems are forced to fail.
        if (testFailItems.Contains(purchase.uniformId))
        {
            isSuccess = false;
        }

        if (isSuccess)
        {
            GSEventManager.IAPValidationSuccess(purchase);
            AnalyzeManager.SendAnalyzePurchaseComplete(curAction.payType, curAction.productId);
        }
        else
        {
            GSEventManager.IAPValidationFail(purchase);
        }

        // The callback runs before the wait state is released, and curAction is cleared
        // afterwards, which turns IsOnPurchasing false.
        if (curAction != null)
        {
            if (curAction.completeCB != null)
            {
                curAction.completeCB(isSuccess, GetSandboxResult(isSuccess));
            }
            curAction = null;
        }

        ReduceWaitingForIAPS();
    }

    PurchaseCallBackVO GetSandboxResult(bool success = true)
    {
        return new PurchaseCallBackVO(Yodo1U3dConstants.PayStatus.PaySuccess, "sandBox", "sandBox");
    }

    void StartSDKPurchase()
    {
        int amount = 0;
        // Same amount lookup as the sandbox path: the last matching id wins, and the amount is 0
        // otherwise.
        foreach (HardCoinBuySettings buySettings in DataManager.Instance.hardCoinBuySettings)
        {
            if (string.Equals(buySettings.id, curAction.productId))
            {
                amount = buySettings.amount;
            }
        }

        DateTime now = DateTime.Now;
        fakeOrderId = ConvertDateTimeInt(now).ToString();
        // The charge request always reports the price from GetSKUSettings(false), whatever the
        // action's discount flag.
        Yodo1SDK.EventChargeRequst(fakeOrderId, curAction.productId, curAction.settings.GetSKUSettings(false).price, "CNY", amount, Yodo1SDK.ChannelCodeKey);

        print("StartSDKPurchase: " + curAction.payType);

        // Only the Yodo1 pay channel combined with a channel pay type opens the pay-type popup;
        // the purchase then resumes in OnMixturePurchase with the chosen type.
        if (AndroidChannelSettings.GetPayChannel(string.Empty) == AndroidPayChannel.Yodo1 && curAction.payType == PayType.channel)
        {
            Popup popup = PopupManager.CreateCNMixturePurchasePopupContent(OnMixturePurchase);
            Debug.LogWarning("1q84 StartSDKPurchase!!!!!!!!!");
            EventManager.ShopSubContentCoinChannelBuy(false);
            popup.Show(true, true);
            return;
        }

        WaitForIAPS();

        // With auto-close on, the wait state is released after 2 seconds of scaled time, or at
        // once when paused. OnSDKPurchaseComplete then skips its own release because the counter
        // is already zero.
        if (AutoCloseLoadingScreen)
        {
            if (Time.timeScale == 0f)
            {
                ReduceWaitingForIAPS();
            }
            else
            {
                Invoke("ReduceWaitingForIAPS", 2f);
            }
        }

        // The returned order id becomes the receipt, and the pending record built from it is kept
        // in tempDLP for the completion handler.
        string orderId = Yodo1SDK.Purchase(curAction.productId, OnSDKPurchaseComplete, curAction.payType);
        Debug.Log("iSlash >>> Purchase [" + curAction.productId + "]     orderId: " + orderId);
        curAction.receipt = orderId;
        tempDLP = CreateDLPurchase(curAction);
        OnSandboxIAPGetReceipt(tempDLP);
    }

    /// <summary>
    /// Continues after the popup; unlike StartSDKPurchase it sets no auto-close timer, so only the
    /// SDK callback releases the wait state.
    /// </summary>
    void OnMixturePurchase(PayType payType)
    {
        WaitForIAPS();
        string orderId = Yodo1SDK.Purchase(curAction.productId, OnSDKPurchaseComplete, payType);
        curAction.receipt = orderId;
        tempDLP = CreateDLPurchase(curAction);
        OnSandboxIAPGetReceipt(tempDLP);
    }

    /// <summary>
    /// Returns whole seconds since the Unix epoch: the epoch converted to local time is subtracted
    /// from the given local time, and the cast truncates, so 90.9 seconds gives 90.
    /// </summary>
    int ConvertDateTimeInt(DateTime time)
    {
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }

    /// <summary>
    /// The pending receipt is removed whether or not the purchase succeeded. On validation success
    /// the charge success for fakeOrderId is also reported, and the action's callback receives the
    /// SDK result unchanged.
    /// </summary>
    void OnSDKPurchaseComplete(PurchaseCallBackVO res)
    {
        DataManager.Instance.failReslut = res;
        Debug.Log("PM >>> Purchase complete: " + res.isSuccess);

        if (res.isSuccess)
        {
            DataManager.Instance.userDidSpendMoney = true;
            AnalyzeManager.SendAnalyzePurchaseComplete(curAction.payType, curAction.productId);
        }

        // A result with no pending record counts as failure even if the SDK reported success.
        bool isSuccess = res.isSuccess && tempDLP != null;

        if (tempDLP != null)
        {
            _userData.RemoveReceipt(tempDLP.receipt);
            Debug.Log("PM >>> RemoveReceipt: \n" + tempDLP.receipt);
        }
        else
        {
            Debug.Log("PM >>> tempDLP is NULL");
        }

        if (isSuccess)
        {
            GSEventManager.IAPValidationSuccess(tempDLP);
            if (!string.IsNullOrEmpty(fakeOrderId))
            {
                Yodo1SDK.EventChargeSuccess(fakeOrderId, 1);
            }
        }
        else
        {
            GSEventManager.IAPValidationFail(tempDLP);
        }

        if (curAction != null)
        {
            if (curAction.completeCB != null)
            {
                curAction.completeCB(isSuccess, res);
            }
            curAction = null;
        }

        // Guarded so that a release already done by the auto-close timer is not repeated.
        if (waitingForIAPS > 0)
        {
            ReduceWaitingForIAPS();
        }

        isPurchaseing = false;
        tempDLP = null;

        // On the TXWX channel, a custom pay status logs the player out and loads the Menu scene.
        if (res.status == Yodo1U3dConstants.PayStatus.PayCustomCode && string.Equals(Yodo1SDK.ChannelCodeKey, "TXWX"))
        {
            Yodo1SDK.Logout(CNAccountManager.currentPlayerLoginType);
            SceneController.LoadScene("Menu");
            return;
        }
    }

    /// <summary>
    /// Builds the pending record with an empty transaction id, the CNY currency code, and a price
    /// string of "￥" followed by the float price, so 6 gives "￥6"; a null action gives null.
    /// </summary>
    DLPurchase CreateDLPurchase(PurchaseAction action)
    {
        DLPurchase p = null;
        if (action != null)
        {
            string aUnibillId = action.productId;
            string aReceipt = action.receipt;
            string aTransactionId = string.Empty;
            string aLocalizedPriceString = "￥" + action.price;
            string aCurrencyCode = "CNY"; // CNY

            p = new DLPurchase(aUnibillId, aReceipt, aTransactionId, aLocalizedPriceString, aCurrencyCode);
        }
        return p;
    }

    /// <summary>
    /// Only carrier data or a local network counts as available; NotReachable and any other value
    /// give false.
    /// </summary>
    public static bool IsNetworkAvailable
    {
        get {
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return false;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return true;
                default:
                    return false;
            }
        }
    }
}
