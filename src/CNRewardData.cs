/*
 * Builds a reward whose coin counts and goods come from the level reward table in DataManager
 * whenever an entry matches the reward id. GetRewardSettingWithId finds that entry by id. The coin
 * getters read fixed keys from its rewards dictionary, and GetOtherVGoods turns every other key
 * into a goods name through rewardTypeDic.
 */
using System.Collections.Generic;

public class CNRewardData : RewardData
{
    public CNRewardData(string id, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false) : base(id, hardCoin, softCoin, vGoods, randomVGoods)
    {
        this.id = id;
        this.hardCoin = hardCoin;
        this.softCoin = softCoin;
        this.vGoods = vGoods;
        this.isVGoodsRandom = randomVGoods;
    }

    /// <summary>
    /// Starts from the given reward's values. Only when a table entry with the same id exists are
    /// the coins and goods replaced from it and random goods turned off; otherwise the copied
    /// values stay.
    /// </summary>
    public CNRewardData(RewardData rewardData) : base(rewardData.id, rewardData.hardCoin, rewardData.softCoin, rewardData.vGoods, rewardData.isVGoodsRandom)
    {
        this.id = rewardData.id;
        if(GetRewardSettingWithId(id) != null)
        {
            this.hardCoin = GetHardCoinCount();
            this.softCoin = GetSoftCoinCount();
            this.vGoods = GetOtherVGoods();
            this.isVGoodsRandom = false;
        }
    }

    //Hard coins
    public int GetHardCoinCount()
    {
        LevelRewardSettings levelReward = GetRewardSettingWithId(id);
        int coin = 0;
        // The value under key "9" is taken as the hard coin amount; if the entry has no such key,
        // TryGetValue leaves coin at 0.
        levelReward.rewards.TryGetValue("9", out coin);
        return coin;
    }

    //Soft coins
    public int GetSoftCoinCount()
    {
        LevelRewardSettings levelReward = GetRewardSettingWithId(id);
        int coin = 0;
        levelReward.rewards.TryGetValue("10", out coin);
        return coin;
    }

    public Dictionary<string, int> GetOtherVGoods()
    {
        LevelRewardSettings levelReward = GetRewardSettingWithId(id);
        Dictionary<string, int> vGoods = new Dictionary<string, int>();
        if( levelReward == null)
        {
            UnityEngine.Debug.LogError("Unity>>>>>>>GetRewardIsError,NO ID IN REWARDLIST. ID:" + id);
        }
        else
        {
            foreach (var item in levelReward.rewards)
            {
                // Keys "9" and "10" are the coin amounts, so they are skipped. Each other key is
                // parsed as an integer id and stored under its type name; e.g. key "3" with value
                // 5 becomes an entry named by rewardTypeDic[3] with value 5.
                if(item.Key != "9" && item.Key != "10")
                {
                    vGoods.Add("" + GetRewardTypeWithId(int.Parse(item.Key)), item.Value);
                }
            }
        }
        return vGoods;
    }

    public string GetRewardTypeWithId(int id)
    {
        string rewardType = null;
        DataManager.Instance.rewardTypeDic.TryGetValue(id, out rewardType);
        // An id with no type name maps to the literal "error".
        return rewardType != null ? rewardType : "error";
    }

    public LevelRewardSettings GetRewardSettingWithId(string id)
    {
        LevelRewardSettings[] LevelRewards = DataManager.Instance.LevelRewardSettings;
        for (int i = 0; i < LevelRewards.Length; i++)
        {
            // Returns the first entry whose id matches by ordinal comparison, or null if none
            // does.
            if (string.Equals(LevelRewards[i].id, id))
            {
                return LevelRewards[i];
            }
        }
        return null;
    }
}
