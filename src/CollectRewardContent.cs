/*
 * Shows a single reward bundle with one icon and badge, and on Collect grants it through
 * RewardManager under the source MapChest, then closes. When the grant succeeds, the OnCollect
 * delegate given to Init receives the reward's id. Analytics events for opening and collecting
 * carry that id, or an empty id when no reward was given.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectRewardContent : PopupContent {
    
    // Cached objects
    DataManager         dataManager;
    RewardManager       rewardManager;
    
    RewardData          rewardData;
    /// <summary>
    /// Callback run with the reward id after a successful collect. It may be null.
    /// </summary>
    public delegate void OnCollect( string rewardId );
    OnCollect           onCollect;


    // Linked objects
    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public ItemBuyPopupIcon rewardIcon;
    public StandardButton buttonCollect;

    public void Init(RewardData aRewardData, OnCollect onCollectFunc) {
        rewardData      = aRewardData;
        onCollect       = onCollectFunc;
        
        // Cache data        
        dataManager     = DataManager.Instance;
        rewardManager   = dataManager.rewardManager;

        // Update UI
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE"));
        buttonCollect.text      = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");

        ShowReward(rewardData);

        LogEvent("Open");
    }
    
    /// <summary>
    /// Each part of the reward that is present overwrites the icon and badge, so the last one wins:
    /// virtual goods beat soft coin, which beats hard coin. For 50 hard coins plus 100 soft coins,
    /// the soft coin icon shows with a badge of 100 while the text lists both.
    /// </summary>
    private void ShowReward(RewardData aRewardData) {
        descLabel.text      = string.Empty;

		if (aRewardData == null) {
			return;
		}

        AssetManager    assetManager    = FindObjectOfType(typeof(AssetManager)) as AssetManager;

        int     hardCoin    = aRewardData.hardCoin;
        int     softCoin    = aRewardData.softCoin;
        Dictionary<string, int> vGoods  = aRewardData.vGoods;

        rewardIcon.gameObject.SetActive(true);
        descLabel.gameObject.SetActive(true);

        if (hardCoin > 0) {
            descLabel.text          += string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoin);
            rewardIcon.SetIcon(assetManager.GetSprite("Hard Coin Item Icon"), 1f);
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, hardCoin));
        }

        if (softCoin > 0) {
            // Parts are joined with a comma only when earlier text exists.
            if (!string.IsNullOrEmpty(descLabel.text)) {
                descLabel.text      += ",";
            }

            descLabel.text          += string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), softCoin);
            rewardIcon.SetIcon(assetManager.GetSprite("Soft Coin Item Icon"), 1f);
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, softCoin));
        }

        if (vGoods != null && vGoods.Count > 0) {
            string      firstInGameItemUsedAsIcon      = string.Empty;
            int         firstInGameItemAmount          = 0;
            string      vGoodsString        = string.Empty;

            if (!string.IsNullOrEmpty(descLabel.text)) {
                Debug.LogWarning(descLabel.text);
                vGoodsString += ",";
            }

            int i = 0;
            foreach (var entry in vGoods) {
                string inGameItem = entry.Key;
                int inGameItemAmount = vGoods[inGameItem];

                // Store first entry icon and amount
                if (i == 0) {
                    // The first entry enumerated supplies the icon and the badge amount.
                    firstInGameItemUsedAsIcon   = inGameItem;
                    firstInGameItemAmount       = inGameItemAmount;
                }

                string localizedItemName = VGoodLocalizedName(inGameItem);
                // Items with no localized name add nothing to the text but can still supply the
                // icon.
                if (localizedItemName != null) {
                    if (i != 0) {
                        vGoodsString     += ", ";
                    }

                    vGoodsString         += localizedItemName;
                }

                i++;
            }

            descLabel.text  += vGoodsString;

            // The sprite name is the item key plus " Item Icon", so Bomb looks up Bomb Item Icon.
            rewardIcon.SetIcon(assetManager.GetSprite(firstInGameItemUsedAsIcon + " Item Icon"), 1f);
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, firstInGameItemAmount));
        }

        descLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Energy pack names are tried first, then booster names, and anything else returns null.
    /// </summary>
    string VGoodLocalizedName(string inGameItemKey) {
        if (DataManager.isEnumHas(inGameItemKey, typeof(EnergyPack))) {
            return dataManager.GetLocalizedNameEngeryPack((EnergyPack)DataManager.StringToEnum(inGameItemKey, typeof(EnergyPack)));
        } else {
            BoosterType type = Booster.GetType(inGameItemKey);
            if (type != BoosterType.None) {
                return Booster.GetLocalizedName(type);
            }
        }

        return null;
    }

    private void CollectRewards() {
        
        // onCollect runs only when RewardManager reports success.
        bool success = rewardManager.CollectReward(rewardData,"MapChest");
        
        if (success && onCollect != null) {
            onCollect(rewardData.id);
        }
        LogEvent("RewardCollected");
    }
    
    void LogEvent(string eventName) {
        // A missing reward logs with an empty id, as in Reward:Chest:Open: with a trailing colon.
        AnalyticsManager.LogEvent("Reward:Chest:" + eventName + ":" + (rewardData != null? rewardData.id : string.Empty));
    }

    void On_ButtonUp(Button button) {
        string btnName = button.buttonName;
        switch (btnName) {
            case "Collect":
                CollectRewards();
                // The popup closes after Collect whether or not the grant succeeded.
                popup.Close();
            break;
        }
    }
}
