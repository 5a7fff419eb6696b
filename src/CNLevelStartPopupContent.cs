/*
 * Builds the level-start popup. Init resets pre-booster selections, reads the level's data and the
 * user's progress, fills the star row, the requirement row and a row of pre-booster buttons with
 * price tags, and starts looping star animations. Pre-booster buttons are drawn at random from
 * DataManager settings, up to a count unlocked by level, and the row is padded with empty slots to
 * three. Tapping a pre-booster toggles its amount against the soft-coin balance and refreshes the
 * tags and dashboard. Play checks the entry cost and then starts the level, chains a boss booster
 * popup or opens a purchase screen. Closing clears all selections.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using I2.Loc;
using TMPro;

/// <summary>
/// 主内容逻辑: 点击主界面发生，弹出开始动作界面
/// </summary>
public class CNLevelStartPopupContent : PopupContent
{
	enum PurchaseStatus
	{
		Purchased, // 成功购买
		WaitingForServer, // 等待服务器确认购买
		NotEnoughCoin, // 铜钱不足
		Error // 错误
	}
	
	DataManager dataManager;
	GameAPI gameAPI;
    AssetManager assetManager;

	int level;
    string levelSetName;

	bool popupOpenedByUser; // 打开弹框方式: Event: true, Auto: false
    
    //消耗体力值
    int energyCostEnterStage;

    LevelMode levelMode;
    GameMode gameMode;

	[Header("Linked Objects")]
    public GameObject[] stars;
    public GameObject[] starContainers;
    [Space(5)]
    public LevelStartShowcase showcase;
    public Transform reqContainer;
    public Transform boosterContainer;
    public TextMeshPro boosterLabel;
    public PlayButtonWithEnergy btnPlay;
    public StandardButton btnScreenRecoding;

    [Header("Prefabs")]
    public GameObject reqItemPrefab;
    public GameObject reqTextPrefab;
    public GameObject boosterBtnPrefab;
	public GameObject boosterBtnBgPrefab;
    public GameObject tagPrefab;
	public Tip tip;

    [Header("Sprites")]
    public Sprite reqSpriteBamboo;
    public Sprite reqSpriteBlade;


    static PreBoosterType[] preBoosterDisplayOrder = new[]
    {
        PreBoosterType.Bomb,
        PreBoosterType.Thunderbolt,
        PreBoosterType.PowerSlash,
    };

    static PreBoosterType[] specialPreBoosterDisplayOrder = new[]
    {
        PreBoosterType.ExtraSlash,
        PreBoosterType.ExtraBamboo
    };

    // UI
    List<PreBoosterButton> preBoosterButtons = new List<PreBoosterButton>();
    /// <summary>
    /// Holds one tag per entry of preBoosterButtons, in the same order, because RefreshTagText
    /// pairs tags and buttons by index.
    /// </summary>
    List<Tip> preTagTipList = new List<Tip>();
    /// <summary>
    /// This is the slot total the row is padded to with None buttons. SetPreBoosters only adds
    /// empty slots up to this number and never removes buttons.
    /// </summary>
    int maxPreBoosterCount = 3;
    /// <summary>
    /// Only the BoosterType overload of AddPreBoosterButton reads this flag. There it lets a
    /// soft-coin special cost switch the button to soft-coin display.
    /// </summary>
    bool useSpecialOfferForPreBoosters = true;
    public TextMeshPro btnRecordingLable;
    // 初始化
    
    public CNLevelStartPopupContent()
    {
    }

    /// <summary>
    /// Both references are set here, so Init depends on Awake having already run on this component.
    /// </summary>
    void Awake()
    {
        assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
        dataManager = DataManager.Instance;
    }

	public void Init(string aLevelSetName, LevelMode aLevelMode, int aLevel, bool openByUser)
    {
        // The selections and the recording flag are reset first, so amounts left over from an
        // earlier popup do not count toward this level's cost.
        dataManager.isUseScreenRecording = false;
        dataManager.ClearAllPreBoosterAmount();

        gameAPI = GameAPI.Instance;
        levelSetName = aLevelSetName;
        levelMode = aLevelMode;
		level = aLevel;
        energyCostEnterStage = dataManager.levelStartEnergyCost;

		LevelData levelData = dataManager.GetLevelData(levelSetName, level);
		// levelData supplies the game mode, the requirements and the showcase. levelProgress is
		// used only for its star count.
		LevelProgressData levelProgress = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);
        gameMode = levelData.settings.gameMode;
		
		popupOpenedByUser = openByUser;

        popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
        boosterLabel.text = LocalizationManager.GetTermTranslation("LEVEL_START/SELECT_BOOSTER");
        btnPlay.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY");
        btnPlay.energyCost = energyCostEnterStage.ToString();
        showcase.Init(levelData, assetManager);

		SetLevelStars(levelProgress.stars);
        SetRequirements(levelData);
        SetPreBoosters(levelData);

        PlayStarIdleAnimation();

		LogUIEvents("Open");
        btnRecordingLable.text = LocalizationManager.GetTermTranslation("PREBOOSTER/RECORD_VIDEO");

        //默认关闭视频录制
        btnScreenRecoding.gameObject.SetActive(false);
        btnRecordingLable.gameObject.SetActive(false);
        
        //DP记录可选道具
        DPlusData.Instance.playGameVO.EmptyPlayGameBoosterBuyArg();
    }

    /// <summary>
    /// Stars are only switched on, never off. A count of 2 activates stars[0] and stars[1].
    /// </summary>
    void SetLevelStars(int count)
    {
        for (int i = 0; i < count; i++)
        {
            stars[i].SetActive(true);
        }
    }

    void SetRequirements(LevelData levelData)
    {
        var settings = levelData.settings;
        var reqItems = new List<LevelStartReqItem>();
        
        // 竹子要求
        if (settings.gameMode == GameMode.Normal)
        {
            // 竹子百分比转义为要求百分比
            float bamPercent = (1f - settings.GetTargetPercent(dataManager.currentLevelMode)) * 100f;
            // For example, a target percent of 0.25 gives (1 − 0.25) × 100 = 75, which is rounded
            // and shown as "75" in the localized text.
            var item = AddRequirementItem(reqSpriteBamboo, string.Format(LocalizationManager.GetTermTranslation("LEVEL_START/X_PERCENT_BAMBOO"), Mathf.RoundToInt(bamPercent).ToString()));
            reqItems.Add(item);
        }

        // 刀数要求
		if (dataManager.currentLevelMode == LevelMode.Ninja)
        {
            int slashCount = settings.targetSlashCount;
            if (slashCount > 0)
            {
                // The blade requirement appears only in Ninja mode and only when the level sets a
                // positive slash count. The leading size tag puts a small spacer before the
                // number.
                var item = AddRequirementItem(reqSpriteBlade, "<size=-1.5> </size>" + slashCount.ToString());
                reqItems.Add(item);
            }
        }
        
        // 所有要求的摆放定位
        int reqCount = reqItems.Count;

        // Items are laid out as a centered row. The total width is the sum of item widths plus 0.2
        // per gap, the cursor starts at minus half of that, and each item is placed at its own
        // center. Two items 1.0 wide give a total of 2.2, so their centers fall at −0.6 and 0.6.
        if (reqCount > 0)
        {
            Vector3 tempPos = Vector3.zero;

            if (reqCount == 1)
            {
                reqItems[0].transform.localPosition = tempPos;
            }
            else
            {
                float marginBetween = 0.2f;
                float spritesTotalWidth = 0f;

                float[] reqWidth = new float[reqCount];
                for (int i = 0; i < reqCount; i++)
                {
                    float width = reqItems[i].GetSize().x;

                    reqWidth[i] = width;
                    spritesTotalWidth += width;
                }

                spritesTotalWidth += (reqCount - 1) * marginBetween;

                tempPos.x = -spritesTotalWidth * 0.5f;

                for (int i = 0; i < reqCount; i++)
                {
                    float halfWidth = reqWidth[i] * 0.5f;
                    tempPos.x += halfWidth;

                    if (i > 0)
                    {
                        tempPos.x += marginBetween;
                    }

                    reqItems[i].transform.localPosition = tempPos;

                    tempPos.x += halfWidth;
                }
            }
        }
        else
        {
            // When there are no icon requirements, only a boss level gets a text line; other
            // levels leave the container empty.
            if (settings.gameMode == GameMode.Boss)
            {
                var reqText = Instantiate(reqTextPrefab);
                reqText.transform.parent = reqContainer;
                reqText.transform.localPosition = Vector3.zero;

                var reqTextMesh = reqText.GetComponent<TextMeshPro>();
                reqTextMesh.text = LocalizationManager.GetTermTranslation("LEVEL_START/BEAT_THE_BOSS");
            }
        }
    }

    /// <summary>
    /// The item is parented here but not positioned. SetRequirements places it once all items exist
    /// and their widths are known.
    /// </summary>
    LevelStartReqItem AddRequirementItem(Sprite sprite, string text)
    {
        var reqItemObject = Instantiate(reqItemPrefab);
        reqItemObject.transform.parent = reqContainer;

        LevelStartReqItem item = reqItemObject.GetComponent<LevelStartReqItem>();
        item.Init(sprite, text);

        return item;
    }

    void SetPreBoosters(LevelData levelData)
    {
        var settings = levelData.settings;

        // 计算可随机到的砝码数量，等级3，等级2-可能到2个，等级1-可能到1个
        int prebooster = 0;
        // The slot count comes from the unlock thresholds. If boosterSlotUnlockLevel[1] is 10 and
        // [2] is 20, level 5 gets 1 slot, level 15 gets 2 and level 25 gets 3.
        if (level < dataManager.boosterSlotUnlockLevel[1])
            prebooster = 1;
        else if (level < dataManager.boosterSlotUnlockLevel[2])
            prebooster = 2;
        else
            prebooster = 3;

        int currentCount = 0;
        for (int i = 0; i < dataManager.preBoostSettings.Length; i++)
        {
            if (dataManager.currentLevelMode == LevelMode.Adventure)
            {
                // In Adventure mode, ExtraBamboo is never offered on boss levels. The continue
                // also skips the count check below, and the skipped entry still counts in Length −
                // i.
                if (dataManager.preBoostSettings[i].boosterType == PreBoosterType.ExtraBamboo &&
                    levelData.settings.gameMode == GameMode.Boss)
                {
                    continue;
                }
                float random = 0f;
                // random stays 0 when the settings still ahead (Length − i) are no more than the
                // slots still to fill, so any entry with a chance above 0 is then taken outright.
                // With 4 settings and 2 slots and nothing picked yet, at i = 2 the test 2 > 2 is
                // false and both remaining entries are forced in.
                if (dataManager.preBoostSettings.Length - i > prebooster - currentCount)
                    random = UnityEngine.Random.value * 100f;

                if (random < dataManager.preBoostSettings[i].chance)
                {
                    AddPreBoosterButton(dataManager.preBoostSettings[i].boosterType);

                    currentCount += 1;
                }
            }  
            else
            {
                // Other modes use the chanceNijia field in place of chance, with the same forcing
                // rule.
                float random = 0f;
                if (dataManager.preBoostSettings.Length - i > prebooster - currentCount)
                    random = UnityEngine.Random.value * 100f;
                if (random < dataManager.preBoostSettings[i].chanceNijia)
                {
                    AddPreBoosterButton(dataManager.preBoostSettings[i].boosterType);

                    currentCount += 1;
                }
            }
            
            // The loop stops once the unlocked slot count is reached, so later settings are never
            // rolled.
            if (currentCount == prebooster)
            {
                break;
            }
        }

        // Pads the row with PreBoosterType.None buttons until it reaches maxPreBoosterCount. A
        // None button gets no count and no click wiring.
        for (int i = preBoosterButtons.Count; i < maxPreBoosterCount; i++)
        {
            AddPreBoosterButton(PreBoosterType.None);
        }
        

        Vector3 tempPos = new Vector3(0f, -1f, -0.2f);
        int count = preBoosterButtons.Count;

        // Buttons are centered with the same algorithm as the requirement row but with a 0.4 gap.
        // Three buttons 1.0 wide give a total of 3.8 and centers at −1.4, 0 and 1.4.
        if (count == 1)
        {
            preBoosterButtons[0].transform.localPosition = tempPos;
        }
        else if (count > 1)
        {
            float marginBetween = 0.4f;
            float spritesTotalWidth = 0f;

            float[] reqWidth = new float[count];
            for (int i = 0; i < count; i++)
            {
                float width = preBoosterButtons[i].size.x;

                reqWidth[i] = width;
                spritesTotalWidth += width;
            }

            spritesTotalWidth += (count - 1) * marginBetween;

            tempPos.x = -spritesTotalWidth * 0.5f;

            for (int i = 0; i < count; i++)
            {
                float halfWidth = reqWidth[i] * 0.5f;
                tempPos.x += halfWidth;

                if (i > 0)
                {
                    tempPos.x += marginBetween;
                }

                preBoosterButtons[i].transform.localPosition = tempPos;

                tempPos.x += halfWidth;
            }
        }

        // Each button gets a tag at its x, at y −1.9 and z −0.1, parented to the booster
        // container. Tags are added in button order so that index i matches button i.
        for (int i = 0; i < count; i++)
        {
            var pos = preBoosterButtons[i].transform.localPosition;
            pos.z = -0.1f;

            var go = GameObject.Instantiate(tagPrefab);
            go.transform.parent = boosterContainer;

            Vector3 newPos = preBoosterButtons[i].transform.localPosition;
            pos.y = -1.9f;
            go.transform.localPosition = pos;

            var t = go.GetComponent<Tip>();
            preTagTipList.Add(t);
        }

        // Fills the newly created tags with their first text.
        RefreshTagText();
    }

    /// <summary>
    /// Sums amount × cost over every button's pre-booster, and buttons whose type has no PreBooster
    /// entry add nothing. Two boosters at amount 1 and cost 100 give 200.
    /// </summary>
    float GetPreBoosterCost()
    {
        float totalCost = 0;
        for (int i = 0; i < preBoosterButtons.Count; i++)
        {
            PreBooster item = dataManager.GetPreBooster(preBoosterButtons[i].preBoosterType);
            if (item != null)
                totalCost += item.amount * item.settings.cost;
        }
        return totalCost;
    }

    /// <summary>
    /// A button with no PreBooster entry gets a tag showing the unlock level stored for that slot
    /// index. An unselected booster shows its cost, or its original cost in red when adding it
    /// would exceed softCoin. A selected booster shows the END_BUY text.
    /// </summary>
    void RefreshTagText()
    {
        float totalCost = GetPreBoosterCost();
        for (int i = 0; i < preTagTipList.Count; i++)
        {
            var item = dataManager.GetPreBooster(preBoosterButtons[i].preBoosterType);
            if (item != null)
            {
                if (item.amount <= 0)
                {
                    // Affordability counts the coins already committed by other selections. With
                    // 250 coins, 200 committed and a cost of 100, the sum 300 exceeds 250, so the
                    // red price is shown.
                    if (totalCost + item.settings.cost <= dataManager.softCoin)
                        ChangeTip(preTagTipList[i], "@YinYang@ " + item.settings.cost);
                    else
                        ChangeTip(preTagTipList[i], "@YinYang@ <#ff0000>" + item.settings.costOriginal + "</color>");
                }
                else
                {
                    ChangeTip(preTagTipList[i], LocalizationManager.GetTermTranslation("PREBOOSTER/END_BUY"));
                }
            }
            else
            {
                ChangeTip(preTagTipList[i], string.Format(LocalizationManager.GetTermTranslation("PREBOOSTER/UNLOCK_YET"), dataManager.boosterSlotUnlockLevel[i]));
            }
        }
    }

    /// <summary>
    /// The tip is rebuilt only when its text changes, so a refresh that leaves a tag's text the
    /// same does not hide and recreate it.
    /// </summary>
    void ChangeTip(Tip t, string str)
    {
        if (str != t.tipString)
        {
            t.HideTip();
            t.TipCreate(str);
        }
    }

    /// <summary>
    /// Sets up a button for an in-game booster, taking its count from the in-game item. Soft-coin
    /// display is turned on only when the item's special cost is in soft coin. Positioning is left
    /// to SetPreBoosters, as in the other overload.
    /// </summary>
    PreBoosterButton AddPreBoosterButton(BoosterType type)
    {
        var boosterBtnObject = Instantiate(boosterBtnPrefab);
        boosterBtnObject.transform.parent = boosterContainer;
        boosterBtnObject.transform.localPosition = new Vector3(0f, -0.8f, -0.1f);

        PreBoosterButton preBoosterBtn = boosterBtnObject.GetComponent<PreBoosterButton>();
        preBoosterBtn.SetBoosterType(type);
    
        if (type != BoosterType.None)
        {
            InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

            if (useSpecialOfferForPreBoosters && item.settings.specialCost.coinType == CoinType.Soft)
            {
                preBoosterBtn.UseSoftCoin(true);
            }

            preBoosterBtn.count = item.count;

            preBoosterBtn.useBroadcast = true;
            preBoosterBtn.useSpecificalMethod = true;
            preBoosterBtn.receiverGameObject = this.gameObject;
            preBoosterBtn.upMethodName = "OnPreBoosterButtonUp";
        }
        preBoosterButtons.Add(preBoosterBtn);

        return preBoosterBtn;
    }

    /// <summary>
    /// A non-empty button starts from the PreBooster's current amount. It sends its release to
    /// OnPreBoosterButtonUp on this object by method name, so that method's name must match the
    /// string.
    /// </summary>
    PreBoosterButton AddPreBoosterButton(PreBoosterType type)
    {
        var boosterBtnObject = Instantiate(boosterBtnPrefab);
        boosterBtnObject.transform.parent = boosterContainer;
        boosterBtnObject.transform.localPosition = new Vector3(0f, -0.8f, -0.1f);

        PreBoosterButton preBoosterBtn = boosterBtnObject.GetComponent<PreBoosterButton>();
        preBoosterBtn.SetBoosterType(type);

        if (type != PreBoosterType.None)
        {
            // The PreBooster lookup uses the enum value's name as its key.
            PreBooster preBooster = dataManager.GetPreBooster(type.ToString());

            preBoosterBtn.UseSoftCoin(false);

            preBoosterBtn.count = preBooster.amount;

            preBoosterBtn.useBroadcast = true;
            preBoosterBtn.useSpecificalMethod = true;
            preBoosterBtn.receiverGameObject = this.gameObject;
            preBoosterBtn.upMethodName = "OnPreBoosterButtonUp";
        }
        preBoosterButtons.Add(preBoosterBtn);

        return preBoosterBtn;
    }

	/// <summary>
	/// Keeps a visible button's count in step with inventory changes. Items that are not boosters,
	/// and boosters without a button in this popup, are ignored.
	/// </summary>
	void OnInGameItemChanged(InGameItem item)
	{
		BoosterType boosterType = InGameItemKeys.GetBoosterType(item.settings.key);

		if (boosterType == BoosterType.None)
		{
			return;
		}

		PreBoosterButton button = GetPreBoosterButton(boosterType);

		if (button == null)
		{
			// 该道具不是预激活道具
			return;
		}

		button.SetCount(item.count);
	}

	/// <summary>
	/// Returns the first button whose booster type matches, or null when none does.
	/// </summary>
	PreBoosterButton GetPreBoosterButton(BoosterType type)
	{
		foreach (PreBoosterButton boosterButton in preBoosterButtons)
		{
            if (boosterButton.boosterType == type)
            {
					return boosterButton;
            }
		}

		return null;
	}

    /// <summary>
    /// Every star loop lasts 7.2 s; for star 0 that is 2 + 0.3 + 0.2 + 0.3 + 4.4. Because the
    /// cycles are equal, the staggered start delays keep the stars pulsing 0.2 s apart on every
    /// cycle.
    /// </summary>
    void PlayStarIdleAnimation()
    {
        PlayStarIdleAnimation(0, 2f, 4.4f);
        PlayStarIdleAnimation(1, 2.2f, 4.2f);
        PlayStarIdleAnimation(2, 2.4f, 4f);
    }
    
    /// <summary>
    /// Builds an endless sequence. It waits startDelay, grows to 110% of the scale read at call
    /// time over 0.3 s, holds for 0.2 s, shrinks back over 0.3 s, waits endDelay, then restarts
    /// from the beginning.
    /// </summary>
    void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay)
    {
		GameObject containerObj = starContainers[starIndex];
		Transform containerTrans = containerObj.transform;
		Vector3 baseScale = containerTrans.localScale;
		
		Tweener scalingUp = HOTween.To(containerTrans, 0.3f, new TweenParms().Prop("localScale", baseScale * 1.1f).Ease(EaseType.EaseInOutSine));
		Tweener scalingDown = HOTween.To(containerTrans, 0.3f, new TweenParms().Prop("localScale", baseScale).Ease(EaseType.EaseInOutSine));
		
		Sequence loopingSequence = new Sequence(new SequenceParms());
		
		loopingSequence.AppendInterval(startDelay);
		loopingSequence.Append(scalingUp);
		loopingSequence.AppendInterval(0.2f);
		loopingSequence.Append(scalingDown);
		loopingSequence.AppendInterval(endDelay);
		
		loopingSequence.loops = -1;
		loopingSequence.loopType = LoopType.Restart;
		
		loopingSequence.Play();
    }

	void On_ButtonUp(Button button)
	{
		if (button == null) return;

		string buttonName = button.buttonName;
        
		if (buttonName == "PlayCostEnergy")
        {
            // Any pending screen recording is discarded before entry is checked.
            UReplayKit.Discard();

            InGameItem energyItem = dataManager.energyItem;
            
            // There are three outcomes: entry is allowed, there is not enough energy, or some
            // other cause, which opens the shop's Prop tab.
            EnterLevelCause checkEnterLevelCause = dataManager.IsCouldSufferEnterGameCost();
            if (checkEnterLevelCause == EnterLevelCause.IsCanSufferCost)
            {
                //设置复活大按钮的可选次数
                InitRewardRevieveMaxIndex();

                // A boss level chains a boss booster popup as the next popup and closes this one
                // without starting the level. Other modes load the game scene directly.
                if (gameMode == GameMode.Boss)
                {
					Popup next = PopupManager.CreateBossBoosterPopup(levelSetName, level, popup);
					popup.SetNextPopup(next, true);
                    popup.Close(false, true);
                }
                else
                {
                    // 开始关卡
                    SceneController.LoadGame(level, -1);
                }
            }
            else if (checkEnterLevelCause == EnterLevelCause.NoEnoughEnergy)
            {
				// When energy runs short, this shows the energy purchase popup, records that it
				// was shown and requests an interstitial for that placement. This popup stays
				// open.
				Popup purchasePopup = PopupManager.CreateEnergyBuyBigPopup("LevelStart", true);
                purchasePopup.Show(true, true);

	            DPlusEventManager.Instance.AddApplicationEnergyShow();

                KTManager.Instance.ShowInterstitial(KTManager.ShowInterstitialPlace.NoEnoughEnergy);

            }
	        else
	        {
		        Popup next = PopupManager.ShowCNShopTab(CNShopTab.Prop);
		        next.Show(true, true);
			}
            
            // Logged for every Play press, whatever the outcome.
            LogUIEvents("Play");
        }
        else if (buttonName == "ScreenRecoding")
        {
            // Only the flag and the check icon are toggled here. The button itself starts hidden,
            // as set in Init.
            dataManager.isUseScreenRecording = !dataManager.isUseScreenRecording;
            btnScreenRecoding.icon.SetActive(dataManager.isUseScreenRecording);
        }

	}

	// 设置复活大按钮的可选次数
	void InitRewardRevieveMaxIndex()
	{
		DataManager.Instance.rewardRevieveMaxIndex = DataManager.Instance.adSettings.rewardRevieveMax;
	}

    /// <summary>
    /// Toggles a pre-booster. An owned amount is decreased by one. Otherwise one is added if the
    /// total selected cost plus this cost fits within softCoin, and if it does not fit, the
    /// soft-coin purchase popup opens and calls ReFreshPopup when it closes. The button then shows
    /// the amount, and tracking marks the booster as chosen only when the amount ends at exactly 1.
    /// </summary>
    void OnPreBoosterButtonUp(PreBoosterButton button)
    {
		PreBooster item = dataManager.GetPreBooster(button.preBoosterType);

        if (item.amount > 0)
        {
            item.amount -= 1;
        }
        else
        {
            if (GetPreBoosterCost() + item.settings.cost <= dataManager.softCoin)
            {
                item.amount += 1;
            }
            else
            {
                var popup = PopupManager.CreateCNSoftCoinBuyPopup();
                popup.Show(true, true);
                popup.SetCloseCallBack(gameObject, "ReFreshPopup");
            }
        }

        button.count = item.amount;


		DPlusEventStartBoosterBuySettingData (button.preBoosterType, item.amount == 1 ? true : false);
        ReFreshPopup();
    }

    /// <summary>
    /// Re-renders the tags, stores the full selected cost in tempSoftCoinCount, then asks the
    /// dashboard to update its soft-coin display.
    /// </summary>
    void ReFreshPopup()
    {
        RefreshTagText();
        dataManager.tempSoftCoinCount = dataManager.PreBoosterAllCost();
        Dashboard.Instance.UpdateSoftCoin();
    }

    void LogUIEvents(string eventName)
    {
        // The level number is padded to four digits. Closing a user-opened Adventure level 7 logs
        // "UI:LevelStart:Adventure:Level0007:Close:ByUser".
        AnalyticsManager.LogEvent("UI:LevelStart:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName + ":" + (popupOpenedByUser ? "ByUser" : "ByGame"));
    }
    
    public override void OnButtonStatusChanged(bool enabled)
	{
        foreach (PreBoosterButton button in preBoosterButtons)
        {
            button.isActive = enabled;
        }

		btnPlay.isActive = enabled;
	}
	
	public override void OnCloseButtonPressed()
	{
        // Closing discards every pre-booster selection before the dashboard refresh, so no amount
        // chosen here survives the close.
        dataManager.ClearAllPreBoosterAmount();
        Dashboard.Instance.UpdateSoftCoin();

        base.OnCloseButtonPressed();

        LogUIEvents("Close");
	}

	void OnEnable()
	{
        // The subscription lasts only while the component is enabled. OnDisable and OnDestroy both
        // unsubscribe, and removing a handler that is no longer attached does nothing in C#.
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
	}
	
	void OnDisable()
	{
		UnregisterEvents();
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
	}

	void UnregisterEvents()
	{
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
	}

    /// <summary>
    /// Maps the booster type to its tracking flag. Types without a case, such as None, change
    /// nothing.
    /// </summary>
    private void DPlusEventStartBoosterBuySettingData(PreBoosterType type, bool buttonBoosterChoosed)
    {
        switch (type)
        {
            case PreBoosterType.Bomb:
                DPlusData.Instance.playGameVO.booster_bomb = buttonBoosterChoosed;
                break;
            case PreBoosterType.PowerSlash:
                DPlusData.Instance.playGameVO.booster_powerslash = buttonBoosterChoosed;
                break;
            case PreBoosterType.Shield:
                DPlusData.Instance.playGameVO.booster_sheild = buttonBoosterChoosed;
                break;
            case PreBoosterType.Thunderbolt:
                DPlusData.Instance.playGameVO.booster_thunderbolt = buttonBoosterChoosed;
                break;
            case PreBoosterType.ExtraSlash:
                DPlusData.Instance.playGameVO.booster_slash = buttonBoosterChoosed;
                break;
            case PreBoosterType.ExtraBamboo:
                DPlusData.Instance.playGameVO.booster_bamboo = buttonBoosterChoosed;
                break;
        }
    }
}
