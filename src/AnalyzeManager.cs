/*
 * Sends custom analytics events through Yodo1SDK.CustomEvent, with optional limits stored in
 * PlayerPrefs. One path caps how many times an event id is ever sent. Another sends an event at
 * most once per rolling 24 hours. The purchase paths map a product id or pack name to an event
 * name, then add a suffix chosen by the pay type and the purchase stage, and send nothing for
 * unmapped ids. All members are static, and the only state is a cached DataManager reference and
 * PlayerPrefs entries keyed by the event id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AnalyzeManager
{
    static DataManager m_dataManager;
    /// <summary>
    /// Fetches DataManager.Instance on first access and keeps the reference, fetching again only
    /// while the cached value is null.
    /// </summary>
    public static DataManager dataManager
    {
        get
        {
            if (m_dataManager == null)
            {
                m_dataManager = DataManager.Instance;
            }
            return m_dataManager;
        }
    }

    /// <summary>
    /// Sends eventId at most limitTimes times across launches, counting sends in PlayerPrefs under
    /// the event id itself, where a missing key reads as 0. Example: limitTimes 3 sends on the
    /// first three calls (counter 0, 1, 2) and then stops. limitTimes 0 never sends. The default
    /// -1, or any negative value, sends on every call with no counting.
    /// </summary>
    public static void SendAnalyzeWithLimitTimes(string eventId, int limitTimes = -1)
    {
        if (limitTimes > -1)
        {
            int itemCount = PlayerPrefs.GetInt(eventId);
            if (itemCount < limitTimes)
            {
                Yodo1SDK.CustomEvent(eventId, null);

                itemCount += 1;
                // The counter is written and saved only after a send, so skipped calls leave it
                // unchanged.
                PlayerPrefs.SetInt(eventId, itemCount);
                PlayerPrefs.Save();
            }
        }
        else
        {
            Yodo1SDK.CustomEvent(eventId, null);
        }
    }

    /// <summary>
    /// Sends at most once per rolling 24 hours, not per calendar day, keeping the last send time as
    /// a seconds string under the event id. An empty or missing value is treated as 0, so the first
    /// call always sends. Example: last send at 1000 and now 80000 gives a limit of 87400, so the
    /// call returns without sending.
    /// </summary>
    public static void SendAnalyzeWithEachDay(string eventId, Dictionary<string, string> data)
    {
        long nowLoginTimestampSeconds = Ixtefen.Utils.GetTimeStampInSeconds(DateTime.Now);
        string eventLastLogTimestampSecondsText = PlayerPrefs.GetString(eventId);
        if (string.IsNullOrEmpty(eventLastLogTimestampSecondsText))
        {
            eventLastLogTimestampSecondsText = "0";
        }
        // long.Parse throws if the stored text is not a whole number.
        long eventLastLogTimestampSeconds = long.Parse(eventLastLogTimestampSecondsText);
        long timestampOneDayLimit = eventLastLogTimestampSeconds + 86400L;
        if (nowLoginTimestampSeconds < timestampOneDayLimit)
        {
            return;
        }

        // The new timestamp is stored before the event is sent, and the save at the end persists
        // it.
        PlayerPrefs.SetString(eventId, nowLoginTimestampSeconds.ToString());
        Yodo1SDK.CustomEvent(eventId, data);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reports a purchase event as the product's event name plus ".DD" for carrier payment, or
    /// ".Third" for every other PayType. Unmapped product ids give null, and then nothing is sent.
    /// </summary>
    public static void SendAnalyzeForPurchase(PayType status, string productId)
    {
        UnityEngine.Debug.Log("productId: " + productId);
        string analyzeString = GetAnalyzePurchaseString(productId);
        if (string.IsNullOrEmpty(analyzeString))
        {
            return;
        }

        if (status == PayType.carriers)
        {
            analyzeString += ".DD";
        }
        else
        {
            analyzeString += ".Third";
        }

        Yodo1SDK.CustomEvent(analyzeString, null);
    }

    /// <summary>
    /// Uses the same mapping as SendAnalyzeForPurchase with a ".Touch" stage marker added. Example:
    /// hard_coin_pack_1 paid by carrier becomes the prefix plus "Coin60.Touch.DD".
    /// </summary>
    public static void SendAnalyzeBeforePurchase(PayType status, string productId)
    {
        UnityEngine.Debug.Log("productId: " + productId);
        string analyzeString = GetAnalyzePurchaseString(productId);
        if (string.IsNullOrEmpty(analyzeString))
        {
            return;
        }

        if (status == PayType.carriers)
        {
            analyzeString += ".Touch.DD";
        }
        else
        {
            analyzeString += ".Touch.Third";
        }

        Yodo1SDK.CustomEvent(analyzeString, null);
    }
    /// <summary>
    /// Uses the same mapping with a ".Complete" stage marker, so one product yields a separate
    /// event name at this stage.
    /// </summary>
    public static void SendAnalyzePurchaseComplete(PayType status, string productId)
    {
        UnityEngine.Debug.Log("productId: " + productId);
        string analyzeString = GetAnalyzePurchaseString(productId);
        if (string.IsNullOrEmpty(analyzeString))
        {
            return;
        }

        if (status == PayType.carriers)
        {
            analyzeString += ".Complete.DD";
        }
        else
        {
            analyzeString += ".Complete.Third";
        }

        Yodo1SDK.CustomEvent(analyzeString, null);
    }

    /// <summary>
    /// Maps a store product id to the shared prefix plus an event label. The match is exact and
    /// case-sensitive, and any other id, including null, returns null so the callers skip sending.
    /// </summary>
    static string GetAnalyzePurchaseString(string productId)
    {
        string analyzeString = "com.valdedor.islash.";
        switch (productId)
        {
            case "quick_item_shield":
                analyzeString += "Shield";
                break;
            case "quick_item_bomb":
                analyzeString += "Bomb";
                break;
            case "quick_item_thunderbolt":
                analyzeString += "Thunderbolt";
                break;
            case "quick_item_dragonbreath":
                analyzeString += "Dragonrbeath";
                break;
            case "quick_item_powerslash":
                analyzeString += "PowerSlash";
                break;
            case "quick_item_saveme":
                analyzeString += "Revive";
                break;
            case "energy_refill_full":
                analyzeString += "FullEnergy";
                break;
            case "hard_coin_pack_1":
                analyzeString += "Coin60";
                break;
            case "hard_coin_pack_2":
                analyzeString += "Coin128";
                break;
            case "hard_coin_pack_3":
                analyzeString += "Coin328";
                break;
            case "hard_coin_pack_4":
                analyzeString += "Coin768";
                break;
            case "hard_coin_pack_5":
                analyzeString += "Coin1688";
                break;
            case "hard_coin_pack_6":
                analyzeString += "Coin4888";
                break;
            case "energy_infinite_buff":
                analyzeString += "UnlimitedEnergy";
                break;
            case "gift_pack_saveme":
                analyzeString += "SaveMePacket";
                break;
            case "gift_pack_start":
                analyzeString += "StartPack";
                break;
            case "gift_pack_limit_1":
                analyzeString += "YinYangPacket";
                break;
            case "gift_pack_limit_2":
                analyzeString += "EnergyPacket";
                break;
            case "gift_pack_limit_3":
                analyzeString += "ItemPacket";
                break;
            default:
                return null;
        }

        return analyzeString;
    }

    /// <summary>
    /// Reports a pack purchase, adding ".DD" for carrier payment and ".Third" otherwise. Pack names
    /// without a label send nothing.
    /// </summary>
    public static void SendPackageAnalyzeForPurchase(PayType status, PackName packName, bool isLevel)
    {
        UnityEngine.Debug.Log(packName);
        string analyzeString = GetPackageAnalyzePurchaseString(packName, isLevel);
        if (string.IsNullOrEmpty(analyzeString))
        {
            return;
        }

        if (status == PayType.carriers)
        {
            analyzeString += ".DD";
        }
        else
        {
            analyzeString += ".Third";
        }

        Yodo1SDK.CustomEvent(analyzeString, null);
    }

    /// <summary>
    /// isLevel true picks the _level labels and false picks the _store labels. Each branch maps the
    /// same five PackName values, and any other value returns null.
    /// </summary>
    static string GetPackageAnalyzePurchaseString(PackName productId, bool isLevel)
    {
        string analyzeString = "com.valdedor.islash.";
        if(!isLevel){
            switch (productId)
            {
                case (PackName.StartPack):
                    analyzeString += "Newpackage_store";
                    break;
                case (PackName.LimitPack1):
                    analyzeString += "YYpackage_store";
                    break;
                case (PackName.LimitPack2):
                    analyzeString += "EnergyPackage_store";
                    break;
                case (PackName.LimitPack3):
                    analyzeString += "PropPackage_store";
                    break;
                case (PackName.SaveMePack):
                    analyzeString += "SaveMePacket_store";
                    break;
                default:
                    return null;
            }
        }
        else
        {
            switch (productId)
            {
                case (PackName.StartPack):
                    analyzeString += "Newpackage_level";
                    break;
                case (PackName.LimitPack1):
                    analyzeString += "YYpackage_level";
                    break;
                case (PackName.LimitPack2):
                    analyzeString += "EnergyPackage_level";
                    break;
                case (PackName.LimitPack3):
                    analyzeString += "PropPackage_level";
                    break;
                case (PackName.SaveMePack):
                    analyzeString += "SaveMePacket_level";
                    break;
                default:
                    return null;
            }
        }

        return analyzeString;
    }
}
