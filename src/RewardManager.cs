/*
 * Holds reward definitions parsed from XML and turns them into grants for the player. SetRewards
 * loads general rewards, routines and popup and friend-count settings, while SetLevelRewards and
 * SetTimedLevelRewards add per-level-set lists keyed by set name. The Get*Reward methods look up a
 * raw definition and build a concrete reward, choosing a weighted random good when the definition
 * asks for one. CollectReward then applies that reward through DataManager, marks it collected and
 * saves. Timed rewards also have per-user status records in dataManager.userData, which
 * UpdateTimedLevelRewards and CheckExpiredTimedLevelRewards move between New, Running, Unlocked
 * and Expired as levels and time pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class RewardManager
{
    public static readonly string facebookConnectRewardsKey = "facebook_connect";
    public static readonly string facebookFriendsRewardsKey = "facebook_friends";

    /// <summary>
    /// Every read and write of user state goes through this instance's userData; the reference is
    /// set once in the constructor.
    /// </summary>
    DataManager dataManager;
    /// <summary>
    /// Null until SetRewards runs, so FindRawRewardData and GetReward throw NullReferenceException
    /// if called before it.
    /// </summary>
    List<RewardData> rewards;
    /// <summary>
    /// Maps a level-set name to its reward list; created by the first SetLevelRewards, and lookups
    /// treat a still-null dictionary as empty.
    /// </summary>
    Dictionary<string, List<RewardData>> levelRewards;
    Dictionary<string, List<TimedRewardData>> timedLevelRewards;
    List<RewardData> routines;

    /// <summary>
    /// These counts come from the settings/levelRewards section; each keeps its previous value (0
    /// at first) when its entry is absent.
    /// </summary>
    int _levelRewardPopupSlashCountForSlashTheBox;
    public int levelRewardPopupSlashCountForSlashTheBox { get { return _levelRewardPopupSlashCountForSlashTheBox; } }
    int _levelRewardPopupSlashCountForHelperButton;
    public int levelRewardPopupSlashCountForHelperButton { get { return _levelRewardPopupSlashCountForHelperButton; } }
    int _levelRewardPopupTouchCountForHelperButton;
    public int levelRewardPopupTouchCountForHelperButton { get { return _levelRewardPopupTouchCountForHelperButton; } }
    int _levelRewardPopupHelperButtonShowCountForPermenant;
    public int levelRewardPopupHelperButtonShowCountForPermenant { get { return _levelRewardPopupHelperButtonShowCountForPermenant; } }
    int _friendCountToUnlockFriendReward;
    public int friendCountToUnlockFriendReward { get { return _friendCountToUnlockFriendReward; } }

    public RewardManager(DataManager dataManager)
    {
        this.dataManager = dataManager;
    }

    /// <summary>
    /// Expects nodes named rewards, routines and settings; any other name is ignored. rewards and
    /// routines are recreated at the start, so a second call replaces them rather than appending.
    /// Each reward and routine node needs an id attribute, because GetNamedItem returns null for a
    /// missing one and .Value then throws; int.Parse throws FormatException on a non-numeric
    /// setting.
    /// </summary>
    public void SetRewards(XmlNodeList rewardsNode)
    {
        rewards = new List<RewardData>();
        routines = new List<RewardData>();

        foreach (XmlNode reward in rewardsNode)
        {
            string rewardsName = reward.Name;
            switch (rewardsName)
            {
                case "rewards":
                    foreach (XmlNode singleReward in reward.ChildNodes)
                    {                        
                        rewards.Add(new RewardData(singleReward.Attributes.GetNamedItem("id").Value, singleReward.ChildNodes));
                    }
                    break;
                case "routines":
                    foreach (XmlNode singleRoutines in reward.ChildNodes)
                    {
                        string newRoutineId = singleRoutines.Attributes.GetNamedItem("id").Value;
                        routines.Add(new RewardData(newRoutineId, singleRoutines.ChildNodes));
                    }
                    break;
                // Unknown setting names at either nesting level are skipped without error.
                case "settings":
                    foreach (XmlNode settings in reward.ChildNodes)
                    {
                        string settingsName = settings.Name;
                        switch (settingsName)
                        {
                            case "levelRewards":
                                foreach (XmlNode levelRewards in settings.ChildNodes)
                                {
                                    string levelRewardsName = levelRewards.Name;
                                    switch (levelRewardsName)
                                    {
                                        case "slashCountForSlashTheBox":
                                            _levelRewardPopupSlashCountForSlashTheBox = int.Parse(levelRewards.InnerText);
                                            break;
                                        case "slashCountForHelperButton":
                                            _levelRewardPopupSlashCountForHelperButton = int.Parse(levelRewards.InnerText);
                                            break;
                                        case "touchCountWithoutSlashForHelperButton":
                                            _levelRewardPopupTouchCountForHelperButton = int.Parse(levelRewards.InnerText);
                                            break;
                                        case "helperButtonShowCountForPermenant":
                                            _levelRewardPopupHelperButtonShowCountForPermenant = int.Parse(levelRewards.InnerText);
                                            break;
                                    }
                                }
                                break;

                            case "facebookFriends":
                                foreach (XmlNode setting in settings.ChildNodes)
                                {
                                    string settingName = setting.Name;
                                    switch (settingName)
                                    {
                                        case "friendCountToUnlock":
                                            _friendCountToUnlockFriendReward = int.Parse(setting.InnerText);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces the whole list stored under levelSetName. A null or empty name, or a null or empty
    /// node list, returns early and leaves any existing entry for that set untouched;
    /// RemoveLevelRewards is the way to clear one.
    /// </summary>
    public void SetLevelRewards(string levelSetName, XmlNodeList rewardsNode)
    {
        if (string.IsNullOrEmpty(levelSetName) || rewardsNode == null || rewardsNode.Count == 0)
            return;
        // Create the level rewards dictionary if needed
        if (levelRewards == null)
            levelRewards = new Dictionary<string, List<RewardData>>();
        // Read
        List<RewardData> rewards = new List<RewardData>();
        foreach (XmlNode reward in rewardsNode)
        {
            string rewardId = reward.Attributes.GetNamedItem("id").Value;
            rewards.Add(new RewardData(rewardId, reward.ChildNodes));
        }
        // Add to dictionary
        levelRewards[levelSetName] = rewards;
    }

    public void RemoveLevelRewards(string levelSetName)
    {
        if (levelRewards != null && levelRewards.ContainsKey(levelSetName))
            levelRewards.Remove(levelSetName);
    }

    /// <summary>
    /// Each node needs id, level, triggerLevel, levelMode and dur attributes; a missing one throws
    /// on .Value and a non-numeric one throws from Parse, and because the dictionary is assigned
    /// last, any earlier list for this set stays in place.
    /// </summary>
    public void SetTimedLevelRewards(string levelSetName, XmlNodeList rewardsNode)
    {
        if (string.IsNullOrEmpty(levelSetName) || rewardsNode == null || rewardsNode.Count == 0)
            return;
        // Create the level rewards dictionary if needed
        if (timedLevelRewards == null)
            timedLevelRewards = new Dictionary<string, List<TimedRewardData>>();
        
        List<TimedRewardData> rewards = new List<TimedRewardData>();
        foreach (XmlNode reward in rewardsNode)
        {
            string rewardId = reward.Attributes.GetNamedItem("id").Value;
            int level = int.Parse(reward.Attributes.GetNamedItem("level").Value);
            int triggerLevel = int.Parse(reward.Attributes.GetNamedItem("triggerLevel").Value);
            // Only the exact text Casual maps to Casual; any other value, including lowercase
            // casual, becomes Arcade.
            LevelMode levelMode = reward.Attributes.GetNamedItem("levelMode").Value == "Casual" ? LevelMode.Casual : LevelMode.Arcade;
            // dur is later added to a start time taken from Ixtefen.Utils.GetGMTInSeconds, so it
            // is in the same units as that clock.
            long duration = long.Parse(reward.Attributes.GetNamedItem("dur").Value);
            rewards.Add(new TimedRewardData(rewardId, level, levelMode, triggerLevel, duration, reward.ChildNodes));
        }
        // Add to dictionary
        timedLevelRewards[levelSetName] = rewards;
    }

    public void RemoveTimedLevelRewards(string levelSetName)
    {
        if (timedLevelRewards != null && timedLevelRewards.ContainsKey(levelSetName))
            timedLevelRewards.Remove(levelSetName);
    }

    /// <summary>
    /// Refreshes expired statuses, then checks every reward of the set whose mode matches and that
    /// is still available. A reward on the unlocked level becomes Unlocked if it already has a
    /// status; one on an earlier level becomes Expired. A reward on a later level within
    /// totalLevelCount, whose triggerLevel has been finished and which has no status yet, gets a
    /// new status. User data is saved once at the end if anything changed.
    /// </summary>
    public void UpdateTimedLevelRewards(string levelSetName, LevelMode levelMode, int lastFinishedLevel, int unlockedLevel, int totalLevelCount)
    {
        if (timedLevelRewards == null)
            return;
        // A lastFinishedLevel or unlockedLevel of 0 or less skips all work, including the expiry
        // check.
        if (!string.IsNullOrEmpty(levelSetName) && timedLevelRewards.ContainsKey(levelSetName) && lastFinishedLevel > 0 && unlockedLevel > 0)
        {
            CheckExpiredTimedLevelRewards();
            bool changed = false;
            foreach (TimedRewardData rewardData in timedLevelRewards[levelSetName])
            {
                string id = rewardData.id;
                if (rewardData.levelMode == levelMode && IsTimedRewardAvailableForCollect(id))
                {
                    int level = rewardData.level;
                    int triggerLevel = rewardData.triggerLevel;
                    if (level <= unlockedLevel)
                    {
                        TimedRewardStatusData.TimedRewardStatus status = TimedRewardStatusData.TimedRewardStatus.NotSetted;
                        // A reward on the unlocked level that has no status record yet is left
                        // unchanged by this call.
                        if (level == unlockedLevel)
                        {
                            TimedRewardStatusData timedStatus = GetTimedRewardStatus(id);
                            if (timedStatus != null && timedStatus.status != TimedRewardStatusData.TimedRewardStatus.Unlocked)
                            {
                                status = TimedRewardStatusData.TimedRewardStatus.Unlocked;
                                changed = true;
                            }
                        }
                        else
                        {
                            // The player has unlocked past this reward's level, for example level
                            // 5 with unlockedLevel 7, so the reward is expired even if its timer
                            // has not run out.
                            status = TimedRewardStatusData.TimedRewardStatus.Expired;
                            changed = true;
                        }
                        // changed is never reset inside the loop, so only rewards whose status
                        // was actually set here are written.
                        if (changed && status != TimedRewardStatusData.TimedRewardStatus.NotSetted)
                            ChangeTimedRewardStatus(id, status, false);
                    }
                    else if (level <= totalLevelCount && level > unlockedLevel && triggerLevel <= lastFinishedLevel && GetTimedRewardStatus(id) == null)
                    {
                        TimedRewardStatusData.TimedRewardStatus status = TimedRewardStatusData.TimedRewardStatus.New;
                        long startTime = 0;
                        // When the trigger level is the one just finished, the status is stored as
                        // New with start time 0. The map then adds the gift and starts its timer.
                        if (rewardData.triggerLevel != lastFinishedLevel)
                        {
                            // With triggerLevel 8, finishing level 8 gives New with start time 0.
                            // If the reward is first seen after finishing level 9, the levels
                            // differ, so it starts Running from the current time.
                            status = TimedRewardStatusData.TimedRewardStatus.Running;
                            startTime = Ixtefen.Utils.GetGMTInSeconds();
                        }
                        AddTimedRewardStatus(id, status, startTime, false);
                        changed = true;
                    }
                }
            }
            if (changed)
                dataManager.userData.Save();
        }
    }

    /// <summary>
    /// True when user data does not mark the reward collected and it has either no timed status or
    /// any status other than Collected or Expired.
    /// </summary>
    bool IsTimedRewardAvailableForCollect(string rewardId)
    {
        if (!IsRewardCollected(rewardId))
        {
            TimedRewardStatusData timedStatus = GetTimedRewardStatus(rewardId);
            if (timedStatus != null)
            {
                TimedRewardStatusData.TimedRewardStatus status = timedStatus.status;
                if (status == TimedRewardStatusData.TimedRewardStatus.Collected ||
                    status == TimedRewardStatusData.TimedRewardStatus.Expired)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks every stored timed status. Ids that no loaded timed level set defines are collected
    /// and removed after the scan. Running statuses whose startTime plus the reward's duration is
    /// before now become Expired, keeping their start time. Nothing happens while timedLevelRewards
    /// is still null, so statuses are not pruned before any timed set is loaded.
    /// </summary>
    void CheckExpiredTimedLevelRewards()
    {
        long nowTime = Ixtefen.Utils.GetGMTInSeconds();
        UserData userData = dataManager.userData;
        List<string> staleRewardIds = null;
        List<TimedRewardStatusData> timedStatusList = userData.timedRewardsStatus;
        if (timedStatusList != null && timedLevelRewards != null)
        {
            bool changed = false;
            for (int i = 0; i < timedStatusList.Count; i++)
            {
                TimedRewardStatusData timedStatus = timedStatusList[i];

                // The id is searched across all loaded sets, so after RemoveTimedLevelRewards
                // drops a set, its rewards' statuses are deleted on the next check.
                TimedRewardData rawTimeData = FindRawTimedLevelRewardData(timedStatus.id);
                if (rawTimeData == null)
                {
                    if (staleRewardIds == null)
                        staleRewardIds = new List<string>();
                    staleRewardIds.Add(timedStatus.id);
                    changed = true;
                    continue;
                }
                if (timedStatus.status == TimedRewardStatusData.TimedRewardStatus.Running)
                {
                    // Example: startTime 1000 with duration 3600 stays Running through now 4600
                    // and expires from 4601 on.
                    if (timedStatus.startTime + rawTimeData.duration < nowTime)
                    {
                        ChangeTimedRewardStatus(timedStatus.id, TimedRewardStatusData.TimedRewardStatus.Expired, timedStatus.startTime, false);
                        changed = true;
                    }
                }
            }
            // Removal runs only after the indexed scan has finished, each call with save false,
            // and is covered by the single Save below.
            if (staleRewardIds != null)
            {
                foreach (string id in staleRewardIds)
                    dataManager.userData.RemoveTimedLevelRewardStatus(id, false);
            }
            if (changed)
                userData.Save();
        }
    }

    TimedRewardStatusData GetTimedRewardStatus(string rewardId)
    {
        return dataManager.userData.GetTimedRewardStatus(rewardId);
    }

    /// <summary>
    /// Reading this property first runs the expiry check, which may change and save user data, so
    /// every read can have side effects.
    /// </summary>
    public List<TimedRewardStatusData> timedRewardsStatus
    {
        get
        {
            CheckExpiredTimedLevelRewards();
            return dataManager.userData.timedRewardsStatus;
        }
    }

    public void AddTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
    {
        dataManager.userData.AddTimedRewardStatus(rewardId, status, startTime, save);
        SendTimedRewardStatusToGameSpark(rewardId, status, startTime);
    }

    /// <summary>
    /// Keeps the start time already stored for the reward, or uses 0 when it has no status yet.
    /// </summary>
    public void ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, bool save = true)
    {
        TimedRewardStatusData timedStatus = dataManager.userData.GetTimedRewardStatus(rewardId);
        long startTime = timedStatus != null ? timedStatus.startTime : 0;
        ChangeTimedRewardStatus(rewardId, status, startTime, save);
    }

    public void ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
    {
        dataManager.userData.ChangeTimedRewardStatus(rewardId, status, startTime, save);
        SendTimedRewardStatusToGameSpark(rewardId, status, startTime);
    }

    void SendTimedRewardStatusToGameSpark(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime)
    {
        // Get the reward prefix and parameter
        string prefix;
        int parameter;
        GetRewardPrefixAndParamater(rewardId, out prefix, out parameter);
    }

    /// <summary>
    /// A goods key counts only if it is the energy key or maps to a BoosterType other than None;
    /// every other key is dropped when rewards are built.
    /// </summary>
    bool isVGoodValid(string key)
    {
        return key == InGameItemKeys.GetEnergyKey() || Booster.GetType(key) != BoosterType.None;
    }

    public RewardData FindRawRewardData(string id)
    {
        // Find the reward in the list
        foreach (RewardData reward in rewards)
            if (reward.id == id) 
                return reward;
        return null;
    }

    /// <summary>
    /// Searches every level set; if an id appears in more than one set, the list the dictionary
    /// enumerates first wins.
    /// </summary>
    public RewardData FindRawLevelRewardData(string rewardId)
    {
        // Find the reward in the dictionaries
        if (levelRewards != null)
        {
            foreach (List<RewardData> rewards in levelRewards.Values)
                foreach (RewardData reward in rewards)
                    if (reward.id == rewardId)
                        return reward;
        }
        return null;
    }

    public TimedRewardData FindRawTimedLevelRewardData(string levelSetName, string rewardId)
    {
        if (timedLevelRewards == null || string.IsNullOrEmpty(levelSetName) || !timedLevelRewards.ContainsKey(levelSetName))
            return null;
        foreach (TimedRewardData reward in timedLevelRewards[levelSetName])
            if (reward.id == rewardId)
                return reward;
        return null;
    }

    public TimedRewardData FindRawTimedLevelRewardData(string rewardId)
    {
        // Find the reward in the dictionaries
        if (timedLevelRewards != null)
        {
            foreach (List<TimedRewardData> rewards in timedLevelRewards.Values)
                foreach (TimedRewardData reward in rewards)
                    if (reward.id == rewardId)
                        return reward;
        }
        return null;
    }

    /// <summary>
    /// Splits an id into a leading prefix and its trailing digits by scanning back from the end
    /// until a non-digit is found. Example: gift12 stops at index 3, giving prefix gift and
    /// parameter 12. gift has no trailing digits, so the whole id is the prefix and the parameter
    /// is 0. a12 stops at index 0 and gives a null prefix and 0. An all-digit 123 runs down to -1
    /// and gives an empty prefix with parameter 123. A digit run too large for int makes int.Parse
    /// throw OverflowException.
    /// </summary>
    public static void GetRewardPrefixAndParamater(string id, out string prefix, out int parameter)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int i;
            int numIndex;
            int idLength = id.Length;
            for (i = idLength - 1; i >= 0; i--)
                if (!int.TryParse(id.Substring(i, 1), out numIndex))
                    break;
            if (i >= idLength - 1)
            {
                // full string is prefix
                prefix = id;
                parameter = 0;
            }
            else if (i == 0)
            {
                // no prefix
                prefix = null;
                parameter = 0;
            }
            else
            {
                prefix = id.Substring(0, i + 1);
                parameter = int.Parse(id.Substring(i + 1, id.Length - i - 1));
            }
        }
        else
        {
            prefix = null;
            parameter = 0;
        }
    }

    /// <summary>
    /// Coins are copied unchanged. Goods are filtered through isVGoodValid, or, when isVGoodsRandom
    /// is set, a single key is chosen by GetRandomGoodsForUser and given its configured count.
    /// Returns true only if a coin amount is positive or a good remains. vGoods stays null when the
    /// raw reward has no goods, and it may be empty when no candidate qualifies.
    /// </summary>
    bool GetRewardGoods(RewardData rawData, out int hardCoin, out int softCoin, out Dictionary<string, int> vGoods)
    {
        hardCoin = 0;
        softCoin = 0;
        vGoods = null;
        if (rawData == null)
            return false;
        // Get the raw data
        Dictionary<string, int> goods = rawData.vGoods;
        if (goods != null && goods.Count > 0)
        {
            vGoods = new Dictionary<string, int>(goods.Count);
            if (rawData.isVGoodsRandom)
            {
                List<string> validGoodsList = new List<string>();
                // An AllBoosters entry widens the pool to every BoosterType except None, and its
                // value becomes the count for whichever booster is picked; the other entries are
                // not candidates in this case.
                if (goods.ContainsKey("AllBoosters"))
                {
                    var items = Enum.GetValues(typeof(BoosterType));
                    foreach (BoosterType booster in items)
                        if (booster != BoosterType.None)
                            validGoodsList.Add(InGameItemKeys.GetBoosterKey(booster));
                }
                else
                {
                    foreach (KeyValuePair<string, int> good in goods)
                    {
                        string key = good.Key;
                        if (isVGoodValid(key))
                            validGoodsList.Add(key);
                    }
                }
                if (validGoodsList.Count > 0)
                {
                    string randomKey = GetRandomGoodsForUser(validGoodsList);
                    if (!string.IsNullOrEmpty(randomKey))
                    {
                        int randomValue = goods.ContainsKey("AllBoosters") ? goods["AllBoosters"] : goods[randomKey];
                        vGoods.Add(randomKey, randomValue);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, int> good in goods)
                {
                    string key = good.Key;
                    if (isVGoodValid(key))
                        vGoods.Add(key, good.Value);
                }
            }
        }

        hardCoin = rawData.hardCoin;
        softCoin = rawData.softCoin;
        
        // Return true if the item has any goods
        if ((hardCoin > 0 || softCoin > 0 || (vGoods != null && vGoods.Count > 0)))
            return true;
        return false;
    }

    /// <summary>
    /// Builds a new reward from the definition each time, so random goods can differ between calls.
    /// Returns null when the id is unknown or the built reward would give nothing.
    /// </summary>
    public RewardData GetReward(string rewardId)
    {
        // Find the raw data
        RewardData rawData = FindRawRewardData(rewardId);
        if (rawData != null)
            return CreateRewardDataFromRawData(rawData);
        return null;
    }

    public RewardData GetLevelReward(string rewardId)
    {
        // Find the raw data
        RewardData rawData = FindRawLevelRewardData(rewardId);
        if (rawData != null)
            return CreateRewardDataFromRawData(rawData);
        return null;
    }

    public RewardData GetTimedLevelReward(string rewardId)
    {
        // Find the raw data
        RewardData rawData = FindRawTimedLevelRewardData(rewardId);
        if (rawData != null)
            return CreateRewardDataFromRawData(rawData);
        return null;
    }

    RewardData CreateRewardDataFromRawData(RewardData rawData)
    {
        int hardCoin, softCoin;
        Dictionary<string, int> vGoods;
        bool hasGoods = GetRewardGoods(rawData, out hardCoin, out softCoin, out vGoods);
        if (hasGoods)
            return new RewardData(rawData.id, hardCoin, softCoin, vGoods, false);
        return null;
    }

    /// <summary>
    /// Returns false without changing anything for a null reward, one already collected, or an id
    /// whose prefix comes out null. Otherwise it adds coins and goods, marks any timed status
    /// Collected, records the id as collected, saves once and passes the grant to
    /// GameAPI.Instance.ProcessGift.
    /// </summary>
    public bool CollectReward(RewardData rewardData, string reasonInfo)
    {
        if (rewardData == null)
            return false;
        string rewardId = rewardData.id;

        UserData userData = dataManager.userData;
        if (userData.IsRewardCollected(rewardId))
            return false;

        // Get the reward prefix and parameter
        string prefix;
        int parameter;
        GetRewardPrefixAndParamater(rewardId, out prefix, out parameter);
        if (prefix == null)
            return false;

        int hardCoin = rewardData.hardCoin;
        int softCoin = rewardData.softCoin;
        Dictionary<string, int> vGoods = rewardData.vGoods;

        if (hardCoin > 0)
        {
            Yodo1SDK.EventReward(hardCoin, "Reward", 1);
            // The grant calls here pass false, as the other writes in this method do, and
            // userData.Save runs once after all of them.
            dataManager.SetHardCoin(dataManager.hardCoin + hardCoin, false);
            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.HardCoin, hardCoin, AnalyticsManager.ResourceItemType.Gift, reasonInfo);
        }
        if (softCoin > 0)
        {
            dataManager.SetSoftCoin(dataManager.softCoin + softCoin, false);
            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SoftCoin, softCoin, AnalyticsManager.ResourceItemType.Gift, reasonInfo);
        }
        if (vGoods != null)
        {
            foreach (KeyValuePair<string, int> goods in vGoods)
            {
                string itemKey = goods.Key;
                int itemCount = goods.Value;
                // Booster-type keys add a positive count to the existing item's current count.
                // EnergyPack keys go to GetEngeryPack, and keys of neither kind are skipped.
                if (DataManager.isEnumHas(itemKey, typeof(BoosterType)))
                {
                    if (itemCount > 0)
                    {
                        InGameItem item = dataManager.GetInGameItem(itemKey);
                        if (item != null)
                        {
                            dataManager.ChangeInGameItemCount(item, item.count + itemCount, false);
                            if(itemKey == InGameItemKeys.GetEnergyKey())
                                AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.Energy, itemCount, AnalyticsManager.ResourceItemType.Gift, reasonInfo);
                        }
                    }    
                }            
                else if (DataManager.isEnumHas(itemKey, typeof(EnergyPack)))
                    dataManager.GetEngeryPack((EnergyPack)DataManager.StringToEnum(itemKey, typeof(EnergyPack)), itemCount);
            }
        }

        // Only ids found in a loaded timed level set have their timed status moved to Collected.
        TimedRewardData timedRewardData = FindRawTimedLevelRewardData(rewardId);
        if (timedRewardData != null)
            ChangeTimedRewardStatus(rewardId, TimedRewardStatusData.TimedRewardStatus.Collected, false);

        // Mark as collected for the user
        userData.CollectReward(rewardId, false, false);
        userData.Save();

        // Process the GameSparks Gift
        GameAPI.Instance.ProcessGift(prefix, parameter, hardCoin, softCoin, vGoods, null);

        return true;
    }

    public int levelRewardPopupHelperButtonShowCount
    {
        get
        {
            return dataManager.userData.levelRewardPopupHelperButtonShowCount;
        }
    }

    public bool SetLevelRewardPopupHelperButtonShowCount(int count, bool save = true)
    {
        return dataManager.userData.SetLevelRewardPopupHelperButtonShowCount(count, save);
    }

    public bool IsRewardCollected(string rewardId)
    {
        return dataManager.userData.IsRewardCollected(rewardId);
    }

    #region Game Utility Functions

    /// <summary>
    /// Weights candidates by the player's current stock. Energy gets 25, but only while below its
    /// maxAmount. An unlocked booster gets 100 minus 10 per item held, never below 1, so 3 held
    /// gives 70 and 10 or more gives 1. Locked boosters, energy at its cap and keys with no item
    /// are left out, and if none remain the result is null.
    /// </summary>
    string GetRandomGoodsForUser(List<string> vGoods)
    {
        // This reads DataManager.Instance rather than the manager passed to the constructor.
        DataManager dataManager = DataManager.Instance;
        Dictionary<string, int> validItems = new Dictionary<string, int>(5);

        // Get the valid items
        foreach (string key in vGoods)
        {
            if (key == InGameItemKeys.GetEnergyKey())
            {
                InGameItem energy = dataManager.energyItem;
                if (energy.count < energy.settings.maxAmount)
                    validItems.Add(key, 25);
            }
            else
            {
                BoosterType booster = Booster.GetType(key);
                if (booster != BoosterType.None && dataManager.IsBoosterUnlocked(booster))
                {
                    InGameItem item = dataManager.GetInGameItem(key);
                    if (item != null)
                        validItems.Add(key, Mathf.Max(100 - item.count * 10, 1));
                }
            }
        }

        return GetRandomGoodsByWeight(validItems);
    }
    /// <summary>
    /// Picks a key by walking cumulative weights against a number from Random.Range(0, total),
    /// whose integer form excludes total. Example: weights 25 and 90 give a total of 115; a draw
    /// from 0 to 25 returns the first key and a draw from 26 to 114 the second. Dictionary
    /// enumeration order decides which key counts as first.
    /// </summary>
    string GetRandomGoodsByWeight(Dictionary<string, int> weights)
    {
        if (weights == null || weights.Count == 0)
            return null;
        
        int total = 0;
        foreach (int weight in weights.Values)
            total += weight;
        int randomNumber = UnityEngine.Random.Range(0, total);
        
        int tempTotal = 0;
        foreach (KeyValuePair<string, int> wieghtedItem in weights)
        {
            tempTotal += wieghtedItem.Value;
            if (tempTotal >= randomNumber)
                return wieghtedItem.Key;
        }

        return null;
    }

    #endregion
}
