/*
 * Static rules that decide whether a purchasable item is shown and which buy buttons it gets on
 * Android distribution channels. IsPurchaseItemShow and GetShowPurchaseButtonState run the same
 * checks in the same order: carrier main channel, no pay mode, quick pay, then channel pay
 * switched off online. Keep the two in step when editing either one. currentPlatform returns
 * Android, so IsIOSPlatform is false and the Android branches apply. The start-pack properties
 * combine the purchase count, an online switch and progress flags.
 */
using System.Runtime.CompilerServices;

public class CNUIShowHelper{

    CNUIShowHelper()
    {

    }

    static CNUIShowHelper _instance = null;
    static readonly object padlock = new object();

    /// <summary>
    /// Inclusive cost ceiling for items on carrier main channels; it is public, static and not
    /// readonly, so it can be changed at runtime.
    /// </summary>
    public static int androidMainChannelPayLimit = 30;

    public static CNUIShowHelper Instance
    {
        get
        {
            lock (padlock)
            {
                if (_instance == null)
                {
                    _instance = new CNUIShowHelper();
                }
                return _instance;
            }
        }
    }

    static AndroidPayMode androidPayMode
    {
        get
        {
            return AndroidChannelSettings.GetPayMode(string.Empty);
        }
    }

    public static bool IsAndroidMainChannel
    {
        get
        {
            // Only the three carrier codes count as main channels; every other code returns false.
            switch(Yodo1SDK.publishChannelCode)
            {
                case PublishChannelCode.CMCC:
                case PublishChannelCode.CT:
                case PublishChannelCode.CU:
                    return true;

                default:
                    return false;
            }
        }
    }

    static bool MainChannelItemShow(float cost)
    {
        // Accepts costs from 0 to the limit inclusive: 30 passes, 30.5 and -1 fail.
        if (cost <= androidMainChannelPayLimit && cost >= 0)
        {
            return true;
        }
        return false;
    }

    static HardCoinBuyButtonShowState MainChannelStyleButtonState
    {
        get
        {
            if (IsAndroidMainChannel)
            {
                return HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn;
            }
            else
            {
                return HardCoinBuyButtonShowState.ShowCarriersBtn;
            }
        }
    }

    public static bool IsAndroidPlatform
    {
        get
        {
            return currentPlatform == CNPlathform.Android;
        }
    }

    public static bool IsIOSPlatform
    {
        get
        {
            return currentPlatform == CNPlathform.IOS;
        }
    }

    public static CNPlathform currentPlatform
    {
        get
        {
            return CNPlathform.Android;
        }
    }

    /// <summary>
    /// 判断 item 是否可以显示。
    /// 如果能显示接着判断显示哪种购买方式   GetShowPurchaseButtonState(float cost)
    /// </summary>
    public static bool IsPurchaseItemShow(float cost)
    {
        // A negative cost hides the item before any channel check.
        if (cost < 0)
        {
            return false;
        }

        if (IsAndroidMainChannel)
        {
            return MainChannelItemShow(cost);
        }

        // With no pay mode configured, the main-channel cost limit applies.
        if (androidPayMode == AndroidPayMode.Null)
        {
            return MainChannelItemShow(cost);
        }

        if (androidPayMode == AndroidPayMode.QuickPay)
        {
            return true;
        }

        // With channel pay switched off online the limit applies; otherwise any non-negative cost
        // is shown.
        if (OnlineParams.IsChannelPayEnabled == false)
        {
            return MainChannelItemShow(cost);
        }

        return true;
    }

    /// <summary>
    /// Example on a channel that is not a main channel, with a pay mode other than Null or QuickPay
    /// and channel pay on: a cost of 20 gives ShowBothCarriersChannelBtn and 50 gives
    /// ShowChannelBtn. On a main channel, 50 fails IsPurchaseItemShow and gives ShowNone.
    /// </summary>
    public static HardCoinBuyButtonShowState GetShowPurchaseButtonState(float cost)
    {
        if (!IsPurchaseItemShow(cost))
        {
            return HardCoinBuyButtonShowState.ShowNone;
        }

        if (IsAndroidMainChannel)
        {
            return MainChannelStyleButtonState;
        }

        if (androidPayMode == AndroidPayMode.Null)
        {
            return MainChannelStyleButtonState;
        }

        if (androidPayMode == AndroidPayMode.QuickPay)
        {
            return HardCoinBuyButtonShowState.ShowChannelBtn;
        }

        if (OnlineParams.IsChannelPayEnabled == false)
        {
            return MainChannelStyleButtonState;
        }

        // channel enabled
        if (cost <= androidMainChannelPayLimit)
        {
            return HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn;
        }
        else
        {
            return HardCoinBuyButtonShowState.ShowChannelBtn;
        }
    }

    public static bool IsSubChannelPurchaseContainsCarriers(float cost)
    {
        // Returns true for every cost, so on Android isStartPackActive comes down to
        // startPackBuyCount being 0.
        return true;
    }

    /// <summary>
    /// 开启条件：DataManager.Instance.startPackBuyCount == 0
    /// </summary>
    public static bool isStartPackActive
    {
        get
        {
            if (!IsAndroidPlatform)
            {
                return (DataManager.Instance.startPackBuyCount == 0);
            }

            if (DataManager.Instance.startPackBuyCount != 0)
            {
                return false;
            }

            int cost = CNShopDataManager.Instance.GetPackageItemWithName(PackName.StartPack).packageCost;

            bool isContainsCarriers = CNUIShowHelper.IsSubChannelPurchaseContainsCarriers(cost);

            return isContainsCarriers;
        }
    }

    public static bool isStartPackAutoShowEnable
    {
        get
        {
            // Auto-show needs all of these: the pack is active, the online switch is on, it has
            // not been shown yet, the first boss level is finished and energy is unlocked.
            if (!isStartPackActive)
            {
                return false;
            }

            if (!OnlineParams.GetBool(OnlineKeys.Start_Pack_Show))
            {
                return false;
            }

            if (DataManager.Instance.DidShowStartPackOnce == false &&
                    DataManager.Instance.IsFirstBossLevelFinished == true &&
                    DataManager.Instance.IsEnergyUnlocked == true)
            {
                return true;
            }

            return false;
        }
    }

    public static bool isWeiXinChannel
    {
        get
        {
            if (!IsAndroidPlatform) { return false; }

            // An empty key gives false; otherwise the test is an exact, case-sensitive match with
            // WEIXIN_CHANNEL_CODE.
            if (Yodo1SDK.ChannelCodeKey == string.Empty) { return false; }
            return (Yodo1SDK.ChannelCodeKey == WEIXIN_CHANNEL_CODE);
        }
    }

    public static string WEIXIN_CHANNEL_CODE = "TXWX";
}
