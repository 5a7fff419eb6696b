/*
 * Central static factory for popups. SetController must run before any Create method, because each
 * one asks the stored controller to build a popup by a string key. It then casts the popup's
 * content to the type that key is expected to hold, initialises it and returns the popup unshown,
 * so callers decide when to call Show. A few factories attach extra bottom popups: the level start
 * popup may get a randomly chosen gift pack offer, and the big energy buy popup gets the energy
 * pack strip when the player owns packs. Visibility events track the most recently shown popup for
 * isTopPopup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// the factory of all popup.
/// </summary>
public static class PopupManager
{
    /// <summary>
    /// Last popup that raised the visible event; null before any is shown and after that popup
    /// hides.
    /// </summary>
    private static Popup activedPopup;

    /// <summary>
    /// Null until SetController runs; every Create method dereferences it.
    /// </summary>
    private static PopupController popupController = null;

    public static void SetController(PopupController controller)
    {
        popupController = controller;
        // From here on, every popup shown or hidden updates activedPopup through the two handlers
        // near the end of this class.
        EventManager.OnPopupVisible += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
    }

	public static Popup CreateHardCoinBuyPopup(string refererInfo, int neededCoin = 0) 
	{
		// The key decides which content is built; the cast right after throws InvalidCastException
		// if that content is of another type. The same pattern repeats in the factories below.
		Popup popup = popupController.CreatePopup("Hard Coin Buy");
		CNHardCoinBuyContent content = (CNHardCoinBuyContent)popup.content;
		content.Init(refererInfo, neededCoin);
		return popup;
	}

    public static Popup CreateSoftCoinBuyPopup(string refererInfo, int neededCoun = 0)
    {
        Popup popup = popupController.CreatePopup("Soft Coin Buy");
        // neededCoun is forwarded to the content unchanged and defaults to 0.
        SoftCoinBuyPopupContent content = (SoftCoinBuyPopupContent)popup.content;
        content.Init(refererInfo, neededCoun);

        return popup;
    }
		
		public static Popup CreateBoosterBuyPopup(BoosterType boosterType, bool isPreBooster, bool useSpecialCost=false, bool useCurrecy=false)
		{
			// useSpecialCost and useCurrecy both default to false and go straight to the content's
			// Init.
			Popup popup = popupController.CreatePopup("Booster Buy");
			CNBoosterBuyPopupContent content = (CNBoosterBuyPopupContent)popup.content;
			content.Init(boosterType, isPreBooster, useSpecialCost, useCurrecy);

			return popup;
		}
		
		public static Popup CreateBoosterUnlockPopup(BoosterType boosterType)
		{
			Popup popup = popupController.CreatePopup("Booster Unlock");
			BoosterUnlockPopupContent content = (BoosterUnlockPopupContent)popup.content;
			content.Init(boosterType);
			
			return popup;
		}

		public static Popup CreateOutOfEnergyPopup(string refererInfo) 
		{
			// The three overloads build the same "Energy Buy" popup and differ only in which
			// InitOutOfEnergy variant they call with the referer data given.
			Popup popup = popupController.CreatePopup("Energy Buy");
			EnergyBuyPopupContent content = (EnergyBuyPopupContent)popup.content;
			content.InitOutOfEnergy(refererInfo);
			return popup;
		}

		public static Popup CreateOutOfEnergyPopup(GameController gameController, string refererInfo) 
        {
		    Popup popup = popupController.CreatePopup("Energy Buy");
			EnergyBuyPopupContent content = (EnergyBuyPopupContent)popup.content;
			content.InitOutOfEnergy(gameController, refererInfo, false);
	        return popup;
        }

        public static Popup CreateOutOfEnergyPopup(Popup refererPopup, string refererInfo, GameController gameController)
        {
            Popup popup = popupController.CreatePopup("Energy Buy");
            EnergyBuyPopupContent content = (EnergyBuyPopupContent)popup.content;
            content.InitOutOfEnergy(refererPopup, refererInfo, gameController);
            return popup;
        }

		public static Popup CreateEnergyBuyBigPopup(string refererInfo, bool isLevel = false) 
        {
            Debug.LogWarning("aaaaaaaa" + isLevel);
            // Uses the Android variant key, and its content receives false as the second Init
            // argument.
            Popup popup = popupController.CreatePopup("Energy Buy Big Android");
			CNEnergyBuyBigPopupContentAndroid content = (CNEnergyBuyBigPopupContentAndroid)popup.content;
			content.Init(refererInfo, false, isLevel);

            // The energy pack strip is attached before the popup is returned, so it is in place
            // when the caller shows it.
            AddEnergyPackBottomPopup(popup);

	        return popup;
        }

		public static Popup CreateExtraSlashBuyPopup(GameController gameController) 
		{
			Popup popup = popupController.CreatePopup("Extra Slash Buy");
			ExtraSlashBuyContent content = (ExtraSlashBuyContent)popup.content;
			content.Init(gameController);
			
			return popup;
		}

		public static Popup CreateItemBuyInfoPopup()
		{
			// Returned without any Init; the caller fills it, as
			// CNGiftPackBottomPopup.PurchaseCompleted does with AddItem before Show.
			return popupController.CreatePopup("Item Buy Info");
		}

		public static Popup CreateLevelStartPopup(string levelSetName, LevelMode levelMode, int level, bool openByUser) 
		{
			Popup popup = popupController.CreatePopup("Level Start");
			CNLevelStartPopupContent content = (CNLevelStartPopupContent)popup.content;
			content.Init(levelSetName, levelMode, level, openByUser);

            // Attaching the gift pack offer is decided at random on each call.
            AddGiftPackPushPopup(popup);

			return popup;
		}

		public static Popup CreateBossBoosterPopup(string levelSetName, int level, Popup levelStartPopup)
		{
			Popup popup = popupController.CreatePopup("Level Boss");
			BossBoosterPopupContent content = (BossBoosterPopupContent)popup.content;
			// The level start popup passed in is handed to the boss content, linking the two.
			content.Init(levelSetName, level, levelStartPopup);
			return popup;
		}

		public static Popup CreateBossBoosterHelperPopup(GameController gameController)
		{
			Popup popup = popupController.CreatePopup("Boss Booster Helper");
			BossBoosterHelperPopupContent content = (BossBoosterHelperPopupContent)popup.content;
			content.Init(gameController);
			return popup;
		}

        public static Popup CreatePausePopup(int level, GameController gameController) 
		{
			Popup popup = popupController.CreatePopup("Pause");
			CNPausePopupContent content = (CNPausePopupContent)popup.content;
			content.Init(level, gameController);

			return popup;
		}
		
		public static Popup CreateQuitLevelPopup(GameController gameController, Action<bool> reStartCallBack = null) 
		{
			Popup popup = popupController.CreatePopup("Quit Level");
			CNQuitLevelPopupContent content = (CNQuitLevelPopupContent)popup.content;
			// reStartCallBack may be null, its default, and is handed to the content unchanged.
			content.Init(gameController, reStartCallBack);

			return popup;
		}
		
		public static Popup CreateLevelCompletePopup(GameController gameController, NewScoreKeeper scoreKeeper, LevelProgressData oldLevelStatus = null) 
		{
			Popup popup = popupController.CreatePopup("Level Complete");
			CNLevelCompletePopupContent content = (CNLevelCompletePopupContent)popup.content;
			// oldLevelStatus defaults to null and is passed on unchanged.
			content.Init(gameController, scoreKeeper, oldLevelStatus);
			
			return popup;
		}
		
		public static Popup CreateSaveMePopup(GameController gameController, SaveMe.SaveMeOfferReason offerReason) 
		{
			Popup popup = popupController.CreatePopup("Save Me");
			CNSaveMeContent content = (CNSaveMeContent)popup.content;
            content.Init(gameController, offerReason);
			
			return popup;
		}

        public static Popup CreateSaveMePopupAndroid(GameController gameController, SaveMe.SaveMeOfferReason offerReason)
        {
            // The Android save-me variant uses its own key and content type but the same Init
            // arguments as CreateSaveMePopup.
            Popup popup = popupController.CreatePopup("CN Save Me Content Android");
            CNSaveMeContentAndroid content = (CNSaveMeContentAndroid)popup.content;
            content.Init(gameController, offerReason);

            return popup;
        }

		public static Popup CreateLevelModeRequiretments(string levelSetName, LevelMode levelMode) 
		{
			Popup popup = popupController.CreatePopup("Level Mode Req");
			LevelModeReqContent content = (LevelModeReqContent)popup.content;
			content.Init(levelSetName, levelMode);
			return popup;
		}
		
		public static Popup CreateLevelModeUnlocked(MapMenu mapMenu, LevelMode levelMode)
		{
			Popup popup = popupController.CreatePopup("Level Mode Unlocked");
			LevelModeUnlockedContent content = (LevelModeUnlockedContent)popup.content;
			content.Init(mapMenu, levelMode);
			
			return popup;
		}
		
		public static Popup CreateError()
		{
			Popup popup = popupController.CreatePopup("Error");
			ErrorPopupContent content = (ErrorPopupContent)popup.content;
			content.Init();
			
			return popup;
		}
		
		public static Popup CreateMessages()
		{
			Popup popup = popupController.CreatePopup("Messages");
			MessagesContent content = (MessagesContent)popup.content;
			content.Init();
			
			return popup;
		}
		
		public static Popup CreateRoadblock(String roadblockId, LevelMode levelMode)
		{
			Popup popup = popupController.CreatePopup("Roadblock");
			CNRoadblockContent content = (CNRoadblockContent)popup.content;
			content.Init(roadblockId, levelMode);
			
			return popup;
		}

		public static Popup CreateSettings(string refererInfo) 
		{
            // The analytics event fires on every creation, even if the caller never shows the
            // popup.
            Yodo1SDK.CustomEvent("CDKey_Popup_Show", null);
			Popup popup = popupController.CreatePopup("SettingsAndroid");
			SettingsPopupContent content = (SettingsPopupContent)popup.content;

			content.Init(refererInfo);
			
			return popup;
		}

		public static Popup CreateAppUpdate(bool isMajorUpdate) 
		{
			Popup popup = popupController.CreatePopup("App Update");
			AppUpdatePopupContent content = (AppUpdatePopupContent)popup.content;

			content.Init(isMajorUpdate);
			
			return popup;
		}

        public static Popup CreateTextInfo(string popupTitle, string textTitle, string text, string buttonText, bool isCloseButtonVisible = true)
        {
            Popup popup = popupController.CreatePopup("Text Info");
            TextInfoPopupContent content = (TextInfoPopupContent)popup.content;
            content.Init(popupTitle, textTitle, text, buttonText, isCloseButtonVisible);
            
            return popup;
        }

        public static Popup CreateUserDataSaveFailed()
        {
            Popup popup = popupController.CreatePopup("User Data Save Failed");
            UserDataSaveFailedPopupContent content = (UserDataSaveFailedPopupContent)popup.content;
            content.Init();

            return popup;
        }
		
		public static Popup CreateLevelReward(RewardData rewardData)
		{
            return null;
		}
		
		public static Popup CreateAbout()
		{
			Popup popup = popupController.CreatePopup("About");
			CNAboutContent content = (CNAboutContent)popup.content;
			content.Init();
			
			return popup;
		}
		
		public static Popup CreateCollectReward(RewardData rewardData, CollectRewardContent.OnCollect onCollect)
		{
			Popup popup = popupController.CreatePopup("Collect Reward");
			CollectRewardContent content = (CollectRewardContent)popup.content;
			content.Init(rewardData, onCollect);
			return popup;
		}

        public static Popup CreateStorePopup(string refererInfo, string selectedTab = null)
        {
            // selectedTab defaults to null and is passed to the content unchanged.
            Popup popup = popupController.CreatePopup("Store");
            StoreContent content = (StoreContent)popup.content;
            content.Init(refererInfo, selectedTab);

            return popup;
        }

        public static Popup CreateCNMixturePurchasePopupContent(Action<PayType> callBack)
        {
            Popup popup = popupController.CreatePopup("CN Mixture Purchase Popup Content");
            CNMixturePurchasePopupContent content = (CNMixturePurchasePopupContent)popup.content;
            content.Init(callBack);
            // The close handler is added to this content instance only and forwards the close to
            // EventManager.
            content.onCNMixturePurchasePopupClose += onCNMixturePurchasePopupClose;

            return popup;
        }

        public static Popup CreateWeiXinNotice()
        {
            Popup popup = popupController.CreatePopup("WeiXin Notice");
            CNAndroidWeiXinNoticeContent content = (CNAndroidWeiXinNoticeContent)popup.content;
            content.Init();

            return popup;
        }

        private static void onCNMixturePurchasePopupClose() 
        {
            // Raised with true on every close of a mixture purchase popup created by this class.
            EventManager.ShopSubContentCoinChannelBuy(true);
        }

        public static Popup CreateCNSoftCoinBuyPopup()
        {
            Popup popup = popupController.CreatePopup("CN Soft Coin Buy Content");
            CNSoftCoinBuyPopupContent content = (CNSoftCoinBuyPopupContent)popup.content;
            content.Init();

            return popup;
        }

        private static void AddLeaderboardPopup(Popup popup, int level)
        {
        }

        /// <summary>
        /// True only for the popup that most recently became visible and has not hidden since.
        /// </summary>
        public static bool isTopPopup(Popup pop) { return pop == activedPopup; }

        private static void OnPopupVisible(Popup pop) { activedPopup = pop; }

        private static void OnPopupInvisible(Popup pop)
        {
            // Clears only if the hidden popup is still the tracked one, so hiding an older popup
            // leaves a newer tracked popup in place.
            if (activedPopup == pop) { activedPopup = null; }
        }

        private static void AddGiftPackPushPopup(Popup popup)
        {
            DataManager dataManager = DataManager.Instance;
            // No offer is pushed until energy is unlocked.
            if (!dataManager.IsEnergyUnlocked) { return; }

            // get a random number(0 ~ 100)
            // 50 % show gift pack push popup
            bool isShowGiftPack = false;
            float randomNumber = 0f;
            // The float Range includes both ends, and the strict comparisons below leave out
            // exactly 0 and everything from 50 up, so about half the calls show the offer; a roll
            // of 42.7 shows it, 63.1 does not.
            randomNumber = UnityEngine.Random.Range(0.0f, 100.0f);
            if(randomNumber > 0.0f && randomNumber < 50.0f)
            {
                isShowGiftPack = true;
            }
            if(!isShowGiftPack)
            {
                return;
            }

            PackName packName = GetBottomPushPackName();
            // The controller builds the gift pack bottom popup for the chosen pack, and it is
            // attached under the given popup.
            popup.AddBottomPopup(popupController.CreateGiftPackBottomPopup(packName));
        }

        private static PackName GetBottomPushPackName()
        {
            PackName packName = PackName.LimitPack1;
            float randomNumber = 0f;

            // An active start pack always wins over the random choice.
            if(CNUIShowHelper.isStartPackActive)
            {
                packName = PackName.StartPack;
            }
            else
            {
                randomNumber = UnityEngine.Random.Range(0.0f, 100.0f);
                // About 70% of rolls pick a limit pack, 20% (70 to under 90) the super value pack,
                // and the rest, including a roll of exactly 0, the luxury pack; a roll of 75 gives
                // SuperValuePack.
                if (randomNumber > 0.0f && randomNumber < 70.0f)
                {
                    packName = GetLimitGiftPackName();
                }
                else if (randomNumber >= 70.0f && randomNumber < 90.0f)
                {
                    packName = PackName.SuperValuePack;
                }
                else
                {
                    packName = PackName.LuxuryPack;
                }
            }
            return packName;
        }

        private static PackName GetLimitGiftPackName()
        {
            PackName packName = PackName.LimitPack1;
            List<PackName> enablePackList = new List<PackName>();
            PackName[] limitPackArray = { PackName.LimitPack1, PackName.LimitPack2, PackName.LimitPack3 };
            foreach (PackName name in limitPackArray)
            {
                // Only limit packs that the shop data reports as enabled become candidates.
                if (CNShopDataManager.Instance.IsGiftPackEnable(name))
                {
                    enablePackList.Add(name);
                }
            }

            if (enablePackList.Count > 0)
            {
                int randomIndex = 0;
                if (enablePackList.Count > 0)
                {
                    // The int overload excludes its upper bound, so with two enabled packs the
                    // index is 0 or 1 with equal odds.
                    randomIndex = UnityEngine.Random.Range(0, enablePackList.Count);
                }
                packName = enablePackList[randomIndex];
            }
            else
            {
                // With no enabled limit pack this logs an error and still returns LimitPack1, the
                // default set above.
                UnityEngine.Debug.LogError("There is no enable limit gift pack!!!");
            }

            return packName;
        }

        public static Popup CreateShop(string referInfo)
        {
            Popup popup = popupController.CreatePopup("Shop");
            CNShopContent content = (CNShopContent)popup.content;
            content.Init(referInfo);

            return popup;
        }

        public static Popup ShowCNShopTab(CNShopTab tab)
        {
            // Hard coins have their own buy popup; every other tab opens the full shop narrowed to
            // that tab.
            if (tab == CNShopTab.HardCoin)
            {
                return CreateHardCoinBuyPopup("NormalCallCNShopContent-HARDCOIN");
            }
            else
            {
                Popup popup = CreateShop("NormalCallCNShopContent");
                // The as cast yields null instead of throwing, so an unexpected content type only
                // skips the tab restriction.
                CNShopContent content = popup.content as CNShopContent;
                if (content != null)
                {
                    // The tab is passed as its integer enum value.
                    content.ShowOnlyTab((int)tab);
                }
                return popup;
            }
        }
		
		public static Popup CreateShopPackagePopup(SubContentPackageItemVO vo, GameController gc = null)
		{
			Popup popup = popupController.CreatePopup("Shop Gift Pack");
            CNShopPackagePopupContent content = (CNShopPackagePopupContent)popup.content;
            // gc defaults to null and is passed to the content unchanged.
            content.Init(vo, gc);
		
			return popup;
		}
		
		public static Popup CreateShopPropPopup(SubContentPropItemVO itemVO)
		{
			Popup popup = popupController.CreatePopup("Prop Buy");
			CNShopPropPopupContent content = (CNShopPropPopupContent)popup.content;
            // CNEnergyPackBottomPopup uses this and then subscribes to the content's close event
            // before showing it.
            content.Init(itemVO);
		
			return popup;
		}

        public static Popup CreatLevelFailedPopup(GameController controller)
        {
            Popup popup = popupController.CreatePopup("Level Failed");
            CNLevelFailedPopupContent content = (CNLevelFailedPopupContent)popup.content;
            content.Init(controller);

            return popup;
        }

        public static Popup CreateVideoAdRewardPopup(int rewardNum)
        {
            Popup popup = popupController.CreatePopup("Video Ad Reward");
            CNVideoAdRewardContent content = (CNVideoAdRewardContent)popup.content;
            content.Init(rewardNum);

            return popup;
        }

        public static Popup CreateCNError()
        {
            Popup popup = popupController.CreatePopup("Error");
            CNErrorPopupContent content = (CNErrorPopupContent)popup.content;
            content.Init();

            return popup;
        }

        public static Popup CreateHelp()
        {
            Popup popup = popupController.CreatePopup("Help");
            CNHelpContent content = (CNHelpContent)popup.content;
            content.Init();

            return popup;
        }

        public static Popup CreateContactUs()
        {
            Popup popup = popupController.CreatePopup("Contact Us");
            CNContactUsContent content = (CNContactUsContent)popup.content;
            content.Init();

            return popup;
        }

        public static Popup CreateCDKeyReward(string key)
        {
            Popup popup = popupController.CreatePopup("CN CDKey Reward");
            CDKeyRewardContent content = (CDKeyRewardContent)popup.content;
            content.Init(key);

            return popup;
        }

        private static void AddEnergyPackBottomPopup(Popup popup)
        {
            DataManager dataManager = DataManager.Instance;
            // The strip is added only when the player owns at least one large, mid or small energy
            // pack.
            int totalEnergyPackCount = dataManager.energyPackLargeCount + dataManager.energyPackMidCount + dataManager.energyPackSmallCount;
            if(totalEnergyPackCount > 0)
            {
                // Doubling the show height moves the main popup up to leave room for the strip,
                // e.g. 1.5 becomes 3; it doubles again if applied to the same popup twice.
                popup.popupShowPositionY = popup.popupShowPositionY * 2.0f;
                // The strip comes from CNPopupController for this popup and is shown at once, then
                // registered as one of its bottom popups.
                CNEnergyPackBottomPopup energyPackButtonPopup = CNPopupController.GetEnergyPackButtonPopup(popup);
                energyPackButtonPopup.Show(true);

                popup.AddBottomPopup(energyPackButtonPopup);
            }
        }

        public static Popup CreateCloudDataInfo(Action<string> callback)
        {
            Popup popup = popupController.CreatePopup("CloudDataInfo");
            CNCloudDataInfoPopupContent content = (CNCloudDataInfoPopupContent)popup.content;
            content.Init(callback);

            return popup;
        }

        public static Popup CreateCNShareFriendContent()
        {
            Popup popup = popupController.CreatePopup("CNShareFriendContent");
            var content = (CNShareFriendContent)popup.content;
            content.Init();

            return popup;
        }
}
