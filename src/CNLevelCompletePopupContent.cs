/*
 * Shows the level-complete popup and plays its result animations. Init records the result, queues
 * the score-breakdown rows, works out coin and energy rewards, saves progress and reports the win.
 * OnEnterScreen then starts two chains at once: a score count-up and a star coroutine. The score
 * chain runs each row, then shows the total, then counts coins, then counts energy. The four
 * is...Playing flags track which phase is running. FinishAnimations reads them to snap every phase
 * to its final state when a button is pressed, and TryToLeavePage runs it before any leave action.
 * Several HOTween callbacks are given as method-name strings, so renaming those methods means
 * updating the strings too.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using I2.Loc;
using TMPro;

public class CNLevelCompletePopupContent : PopupContent
{
    /// <summary>
    /// One breakdown row: the title stays on screen while its score is added to the running count.
    /// </summary>
    class ScoreAnimItem
    {
        public string title;
        public int score;

        public ScoreAnimItem(string aTitle, int aScore)
        {
            title = aTitle;
            score = aScore;
        }
    }

    const float scoreTitleAnimTime = 0.1f;
    const float scoreAnimTime = 0.5f;

    //***** Linked Objects *****//

    [Header("Sounds")]
    public AudioClip[] soundStars;

    /// <summary>
    /// The stars, starBgs, starParticles and soundStars arrays are used in parallel by star index,
    /// from 0 to totalStar - 1. The idle animation always touches starBgs 0, 1 and 2, so that array
    /// needs at least three entries.
    /// </summary>
    [Header("Linked Objects")]
    public GameObject[] stars;
    public GameObject[] starBgs;
   
    public ParticleSystem[] starParticles;
    /// <summary>
    /// Its sprite is picked in Init by level mode and star count.
    /// </summary>
    public SpriteRenderer masterSpriteRenderer;

    /// <summary>
    /// The score animation writes these two labels step by step, and FinishAnimations overwrites
    /// them with the total.
    /// </summary>
    public TextMeshPro scoreTitleLabel;
    public TextMeshPro scoreLabel;
    public TextMeshPro rewardTitleLabel;
    public TextMeshPro rewardLabel;
    /// <summary>
    /// This transform must carry a Renderer, because SetReward reads its bounds; the same holds for
    /// rewardEnergyIcon in SetRewardEnergy.
    /// </summary>
    public Transform rewardIcon;
    public TextMeshPro rewardEnergyLabel;
    public Transform rewardEnergyIcon;
    
    /// <summary>
    /// ShareOpen, ShareCannel and OnButtonStatusChanged switch these three buttons together.
    /// </summary>
    public StandardButton btnRestart;
    public StandardButton btnNext;
    public StandardButton btnShare;

    public GameObject share; // 分享的遮罩
    /// <summary>
    /// These labels are filled only when Share is pressed.
    /// </summary>
    public TextMeshPro shareScoreLabel;
    public TextMeshPro shareLevelLabel;
    public TextMeshPro resultDetailLabel;
    public SpriteRenderer sharePicture;

    /// <summary>
    /// Each row is filled once by ShowResultDetails.
    /// </summary>
    public CNCompleteScoreLabel labelBomboo;
    public CNCompleteScoreLabel labelSlash;
    public CNCompleteScoreLabel labelTime;
    public CNCompleteScoreLabel labelCombo;

    //***** Member variables ******//

    //-------- 新手教程玩家第一次通关时弹出 -------//
    [Header("Tuorial Settings")]
    public StandardButton firstPopupButton;

    /// <summary>
    /// These fields are set in Init, which must run before OnEnterScreen or any button handler uses
    /// them.
    /// </summary>
    private GameController gameController;
    private DataManager dataManager;
    private SoundManager soundManager;
    /// <summary>
    /// Chooses the star animation's duration, start scale, spin and particle count.
    /// </summary>
    private QualityManager.QualityLevel qualityLevel;

    // Level stats and score

    private int level;

    /// <summary>
    /// Init fills this list in display order, and PlayScoreAnim reads it by scoreAnimStep.
    /// </summary>
    System.Collections.Generic.List<ScoreAnimItem> scoreAnimSteps = new System.Collections.Generic.List<ScoreAnimItem>();
    /// <summary>
    /// These totals are fixed in Init and are the final values that FinishAnimations snaps to.
    /// </summary>
    int totalScore;
    int totalStar;
    int totalRewards;
    int totalEnergyRewards;

    //---------------------- Animation ------------------//
    [System.NonSerialized]
    public int scoreAnimScore = 0;
    /// <summary>
    /// Index of the breakdown row currently being counted.
    /// </summary>
    int scoreAnimStep = 0;

    /// <summary>
    /// HOTween tweens this field by its name string in PlayRewardAnimation, so the field name must
    /// match that Prop string. energyAnimReward, starAnimRotation and scoreAnimScore work the same
    /// way.
    /// </summary>
    [System.NonSerialized]
    public int rewardAnimReward = 0;

    [System.NonSerialized]
    public int energyAnimReward = 0;

    [System.NonSerialized]
    public float starAnimRotation = 0;

    /// <summary>
    /// Each flag is true while its phase runs. FinishAnimations clears them as it forces each phase
    /// to finish.
    /// </summary>
    bool isStarAnimPlaying = false;
    bool isScoreAnimPlaying = false;
    bool isRewardAnimPlaying = false;
    bool isEnRewardAnimationPlaying = false;

    //---------------------- Level Rewards ------------------//
    RewardData levelRewardDataToShow = null;

    //---------------------- Path Infomation ------------------//
    int playingStarAnimIndex = -1;

    //*********** Initialization ***********//

    #region ************************ Initialization *********************

    /**
     * @param oldLevelStatus
     * 	   Replay old status
     */
    public void Init(GameController controller, NewScoreKeeper scoreKeeper, LevelProgressData oldLevelStatus = null)
    {
        // The managers are cached first because the later steps in Init use them.
        gameController = controller;
        soundManager = controller.soundManager;
        dataManager = DataManager.Instance;
        qualityLevel = QualityManager.qualitySettings.gameQuality;

        string levelSetName = gameController.levelSetName;
        LevelMode levelMode = gameController.levelMode;
        level = gameController.level;

        // The AssetManager found here is used only to look up the master sprite below.
        AssetManager assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
        LevelSettings levelSettings = dataManager.GetLevelData(levelSetName, level).settings;
        LevelStats stats = gameController.levelStats;
        NewScoreKeeper.NewScore score = scoreKeeper.score;

        popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
        rewardTitleLabel.text = LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/REWARDS");

        btnNext.text = LocalizationManager.GetTermTranslation("BUTTON/NEXT").ToUpper();

        // Scores 

        AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/SLASH"), score.sliceScore);
       
        // The slash row is queued unless it is negative, while each of the other four rows is
        // queued only when positive, so the list holds at most five rows.
        if (score.bonusCatchScore > 0)
            AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/BONUS_CATCH"), score.bonusCatchScore);

        if (score.comboScore > 0)
            AddScoreAnimation(string.Format(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/X_COMBO"), stats.maxCombo), score.comboScore);

        if (score.lastSliceScore > 0)
            AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/LAST_SLASH"), score.lastSliceScore);

        if (score.extraMoveScore > 0)
            AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/EXTRA_SLASH"), score.extraMoveScore);

        // Stars

        foreach (GameObject obj in stars) obj.SetActive(false); // Hide all stars

        // Update user data

        totalScore = score.totalScore;
        // Both totals must be set before the reward maths, UpdateRestarButton and the analytics
        // calls below.
        totalStar  = scoreKeeper.numStars;
        
        // When the caller passes no status, the saved progress is read here, before LevelComplete
        // overwrites it on the line further down.
        if (oldLevelStatus == null) oldLevelStatus = dataManager.userData.LevelProgress(levelSetName, levelMode, level);

        // Coins are paid only for stars beyond the saved count. For example, with 1 star saved and
        // 3 earned, newStars is 2 and the reward is levelCompleteReward × 2; replaying for 2 stars
        // when 3 are saved gives 0.
        int newStars = totalStar - oldLevelStatus.stars;
        totalRewards = newStars > 0 ? GetRewardAmount(newStars) : 0; // If user restart with less stars, not count coins
        Debug.Log(totalStar + " " + oldLevelStatus.stars + " " + totalRewards);
        // Energy depends on the full star count, not on the newly earned stars.
        totalEnergyRewards = GetRewardEnergyAmount(totalStar);

        // Both reward labels start at 0 so the later count-ups begin from an empty display.
        SetReward(0);
        SetRewardEnergy(0);

        // In Ninja mode the sprite name is "Master Success N", and in other modes "Ninja Success
        // N". For example, 2 stars in Ninja mode gives "Master Success 2".
        string masterName = (levelMode == LevelMode.Ninja) ? "Master Success " + totalStar : "Ninja Success " + totalStar;
        masterSpriteRenderer.sprite = assetManager.GetSprite(masterName);

        // Saves score, stars and coins; this must come after oldLevelStatus has been read.
        dataManager.LevelComplete(levelSetName, levelMode, level, totalScore, totalStar, totalRewards);

        gameController.musicManager.Play("Level Complete", -1f, 0f);

        AchievementManager.LevelCompleted(level, gameController);
        AnalyticsManager.LevelCompleted(levelSetName, levelMode, level, totalScore);

        // The share mask and share button both start hidden.
        share.SetActive(false);
        btnShare.gameObject.SetActive(false);

        // Runs after totalStar is set, because it reads it.
        UpdateRestarButton();

        // 显示统计
        ShowResultDetails(score.sliceScore, score.lastSliceScore, score.bonusCatchScore, score.comboScore);

        // The texture is picked from DataManager.Instance.currentLevelMode, not from the
        // controller's levelMode used above.
        Texture2D shareTexture = null;
        if (DataManager.Instance.currentLevelMode == LevelMode.Ninja)
        {
            shareTexture = Resources.Load("share760") as Texture2D;
        }
        else
        {
            shareTexture = Resources.Load("shareMaster760") as Texture2D;
        }

        // Cuts a 760 × 760 pixel rect from the texture's lower-left corner with a centred pivot.
        // At 150 pixels per unit the sprite is about 5.07 units wide.
        sharePicture.sprite = Sprite.Create(shareTexture, new Rect(0, 0, 760, 760), new Vector2(0.5f, 0.5f), 150);

        // 确定是否是玩家第一次通关新手教程
        bool shouldShowFirstPopupButton = !DataManager.Instance.isKeyPlayerFirstPassLevel1Check && CNUIShowHelper.isStartPackActive;
        // The button appears only while the first-pass-check flag is unset and the start pack is
        // active.
        firstPopupButton.gameObject.SetActive(shouldShowFirstPopupButton);

        Yodo1SDK.CustomEvent("Clear_Open", null);

        // Called last so the win report sees the final totalScore and totalStar.
        DPEventFinishWinSetting();
    }
    #endregion

     /// <summary>
     /// 显示统计
     /// </summary>
     /// <param name="slashScore">破竹分数</param>
     /// <param name="percentScore">完成度分数</param>
     /// <param name="timeScore">时间分数</param>
    private void ShowResultDetails(int slashScore, int percentScore, int timeScore, int comboScore)
    {
        // Each row takes a localization key and a value. As Init calls it, the BAMBOO row gets the
        // last-slice score and the TIME row gets the bonus-catch score.
        labelSlash.Init("LEVEL_COMPLETE/SLASH", slashScore);
        labelBomboo.Init("LEVEL_COMPLETE/BAMBOO", percentScore);
        labelTime.Init("LEVEL_COMPLETE/TIME", timeScore);
        labelCombo.Init("LEVEL_COMPLETE/COMBO", comboScore);
    }

    //*********** Animation ***********//


    void AddScoreAnimation (string title, int score)
    {
        // Negative scores are dropped, but a zero score is still queued as a row.
        if (score < 0) return;

        scoreAnimSteps.Add(new ScoreAnimItem(title, score)); // When we want to add bonus score animation
    }

    void PlayScoreAnimation ()
    {
        // Resets the running count and starts at row 0. The star coroutine is started alongside
        // this in OnEnterScreen.
        isScoreAnimPlaying = true;
        scoreAnimScore = 0;
        PlayScoreAnim(0);
    }

    void PlayScoreAnimNextStep ()
    {
        // Named as a string callback in OnScoreAnimationDidFinish.
        PlayScoreAnim(scoreAnimStep + 1);
    }

    void PlayScoreAnim (int step)
    {
        // Row 0 starts counting at once, while each later row first fades its title in and counts
        // when the fade completes. When the index runs past the list, the step resets and the
        // finish path moves on to the total.
        if (scoreAnimSteps.Count > step)
        {
            scoreAnimStep = step;
            scoreTitleLabel.text = scoreAnimSteps[step].title;

            if (step > 0)
                FadeScoreTitle(0, 1, "ShowScoreAnimation");
            else
                ShowScoreAnimation();
        }
        else
        {
            scoreAnimStep = 0;
            OnScoreAnimationDidFinish();
        }
    }

    void FadeScoreTitle (float from, float to, string onCompleteFunction)
    {
        // Sets the alpha to from at once, then tweens it to to over 0.15 s and calls
        // onCompleteFunction by name. On a fade-in the title also scales down from 1.3×.
        Color color = scoreTitleLabel.color;
        color.a = from; scoreTitleLabel.color = color;
        Color newColor = color; newColor.a = to;

        HOTween.To(scoreTitleLabel, 0.15f, new TweenParms()
            .Prop("color", newColor).OnComplete(gameObject, onCompleteFunction));

        if (from < to)
        {
            HOTween.From(scoreTitleLabel.transform, 0.15f,
              new TweenParms()
                .Prop("localScale", new Vector3(1.3f, 1.3f, 1)));
        }
    }

    void ShowScoreAnimation ()
    {
        // Counts on from the running total. For example, a running total of 1,200 plus a 300 combo
        // row tweens 1,200 to 1,500.
        int scoreAdd = scoreAnimSteps[scoreAnimStep].score;
        int from = scoreAnimScore, to = scoreAnimScore + scoreAdd;

        ShowScoreAnimation(from, to);
    }

    void ShowScoreAnimation (int from, int to)
    {
        // Writes the start value to the label before the 0.75 s tween starts, so the first frame
        // is already correct.
        scoreAnimScore = from;
        OnScreAnimationUpdate();

        HOTween.To(this, 0.75f, 
            new TweenParms()
              .Prop("scoreAnimScore", to)
              .OnUpdate(OnScreAnimationUpdate)
              .OnComplete(gameObject, "OnScoreAnimationDidFinish"));
    }

    void OnScreAnimationUpdate()
    {
        // "n0" formats with group separators and no decimals for the current culture, for example
        // 12345 as "12,345" in en-US.
        scoreLabel.text = scoreAnimScore.ToString("n0");
    }

    void OnScoreAnimationDidFinish ()
    {
        // After each count the title fades out. If more rows remain, the next row plays; otherwise
        // the total title is shown.
        FadeScoreTitle(1, 0, scoreAnimSteps.Count > (scoreAnimStep + 1) ? "PlayScoreAnimNextStep" : "ShowScoreTotalTitle");
    }

    void ShowScoreTotalTitle ()
    {
        // Shows the stored totalScore rather than the running count, so the total always matches
        // what was saved.
        scoreTitleLabel.text = GetScoreTotalTitle();
        scoreLabel.text = totalScore.ToString("n0");
        // The coin count starts once the total title has faded in, and the score phase counts as
        // finished from this point.
        FadeScoreTitle(0, 1, "PlayRewardAnimation");

        isScoreAnimPlaying = false;
    }

    string GetScoreTotalTitle()
    {
        return LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TOTAL");
    }

    // Stars

    IEnumerator PlayScoreStarAnimation ()
    {
        // Starts at the same time as the score chain. The delay is forced to zero, so the first
        // star appears right away.
        isStarAnimPlaying = true;
        float totalScoreAnimTime = scoreAnimSteps.Count * 0.7f;
        float delay = totalScoreAnimTime - 1.75f; // Hardcoded delay for star 3
        delay = 0; // Deprecated Delay First
        if (delay > 0) yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

        // Each star starts the next 0.65 s later in unscaled time.
        if (totalStar > 0) StartCoroutine(ShowScoreStar(0, 0.65f)); // Else lets continue after delay
    }

    IEnumerator ShowScoreStar (int index, float delay)
    {
        if (!isStarAnimPlaying) // When an animation is skipped by user
            yield break;

        // Remembers which star is in flight until its finish callback resets it to -1.
        playingStarAnimIndex = index;

        stars[index].SetActive(true);

        Transform t = stars[index].transform;
        Transform bgT = starBgs[index].transform;

        float animTime = 0;
        Vector3 startScale;
        // On High quality a star flies in over 0.3 s from 7× scale; otherwise it takes 0.2 s from
        // 2.5×.
        if (qualityLevel == QualityManager.QualityLevel.High)
        {
            animTime = 0.3f;
            startScale = new Vector3(7f, 7f, 1f);
        }
        else
        {
            animTime = 0.2f;
            startScale = new Vector3(2.5f, 2.5f, 1f);

        }

        // animate star to center

        Vector3 pos = t.localPosition;
        // A From tween: the star starts one unit lower in z and eases back to where it was.
        pos.z--;
        HOTween.From(t, animTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine));

        // scale

        t.localScale = startScale;
        // Shrinks the star to its background's scale, then passes the index to
        // OnScoreStarAnimDidFinish.
        HOTween.To(t, animTime, new TweenParms()
            .Prop("localScale", bgT.localScale)
            .Ease(EaseType.EaseOutSine)
            .OnComplete(OnScoreStarAnimDidFinish, index)
            );

        // Spins from 2000 degrees (70 on lower quality) down to the background's z angle. The
        // update callback writes each value to the star's rotation.
        starAnimRotation = (qualityLevel == QualityManager.QualityLevel.High ? 2000 : 70);
        HOTween.To(this, animTime, new TweenParms()
            .Prop("starAnimRotation", bgT.localRotation.eulerAngles.z)
            .Ease(EaseType.EaseInOutSine)
            .OnUpdate(OnScoreStarRotationAnimUpdate, t));

        // Also starts the star at a random 4000 to 5000 degrees and tweens its rotation to the
        // background's rotation.
        t.localRotation = Quaternion.Euler(0, 0, Random.Range(4000f, 5000f));
        HOTween.To(t, animTime, new TweenParms()
            .Prop("localRotation", bgT.localRotation)
            .Ease(EaseType.EaseInOutSine));

        // The star fades in from transparent over half the fly-in time.
        SpriteRenderer r = stars[index].GetComponent<SpriteRenderer>();
        HOTween.From(r, animTime * 0.5f, new TweenParms()
            .Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseOutSine));

        // Chains the next star while any remain. With totalStar 3, stars 0, 1 and 2 play.
        if (index < (totalStar-1))
        {
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
            StartCoroutine(ShowScoreStar(index + 1, delay));
        }
    }

    /// <summary>
    /// parms[0] is the star transform passed to OnUpdate in ShowScoreStar.
    /// </summary>
    void OnScoreStarRotationAnimUpdate(TweenEvent data)
    {
        ((Transform)((object[])data.parms)[0]).localRotation = Quaternion.Euler(0, 0, starAnimRotation);
    }
  
    void OnScoreStarAnimDidFinish (TweenEvent data)
    { 
        // parms[0] is the index passed to OnComplete in ShowScoreStar.
        int index = (int)((object[])data.parms)[0];

        // Emits 150 particles on High quality and 50 otherwise.
        starParticles[index].gameObject.SetActive(true);
        starParticles[index].Emit(qualityLevel == QualityManager.QualityLevel.High ? 150 : 50);

        // Reparenting the star to its background makes it follow the background's idle pulse.
        stars[index].transform.parent = starBgs[index].transform;
        popup.Shake(0.075f, 0.35f, 0);
        soundManager.Play(soundStars[index], 1);

        playingStarAnimIndex = -1;

        // Only the last earned star ends the star phase and starts the idle pulses.
        if (index == (totalStar-1))
        {
            isStarAnimPlaying = false;
            PlayStarIdleAnimation(); // When total animation finish, play star idle animation
        }
    }

    void PlayStarIdleAnimation ()
    {
        // Every cycle lasts 6.2 s, for example 2.0 + 0.3 + 0.2 + 0.3 + 3.4, so the three
        // backgrounds stay 0.2 s apart on every loop.
        PlayStarIdleAnimation(0, 2.0f, 3.4f);
        PlayStarIdleAnimation(1, 2.2f, 3.2f);
        PlayStarIdleAnimation(2, 2.4f, 3.0f);
    }

    void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay)
    {
        Transform t = starBgs[starIndex].transform;
        // Scales up by 3 percent and back to the scale captured here.
        Vector3 originalScale = t.localScale;

        Tweener s1 = HOTween.To(t, 0.3f, new TweenParms()
            .Prop("localScale", originalScale * 1.03f).Ease(EaseType.EaseInOutSine));

        Tweener s2 = HOTween.To(t, 0.3f, new TweenParms()
            .Prop("localScale", originalScale).Ease(EaseType.EaseInOutSine));

        Sequence seq = new Sequence(new SequenceParms());
        seq.AppendInterval(startDelay);
        seq.Append(s1);
        seq.AppendInterval(0.2f);
        seq.Append(s2);
        seq.AppendInterval(endDelay);
        // A loops value of -1 repeats the sequence without end, restarting from the start delay
        // each time.
        seq.loops = -1;
        seq.loopType = LoopType.Restart;
        seq.Play();
    }

    // Rewards

    void PlayRewardAnimation ()
    {
        // With no coins, the coin count is skipped and the energy count starts at once.
        isRewardAnimPlaying = true;
        if (totalRewards <= 0)
        {
            OnRewardAnimationDidFinish();
            return;
        }

        // Counts from 0 to totalRewards over 0.3 s.
        HOTween.To(this, 0.3f, new TweenParms()
            .Prop("rewardAnimReward", totalRewards)
            .OnUpdate(OnRewardAnimationUpdate)
            .OnComplete(gameObject, "OnRewardAnimationDidFinish"));
    }

    void OnRewardAnimationUpdate ()
    {
        SetReward(rewardAnimReward);
    }

    void OnRewardAnimationDidFinish ()
    {
        // The energy count always runs, even when its target is 0.
        isRewardAnimPlaying = false;
        isEnRewardAnimationPlaying = true;
        HOTween.To(this, 0.3f, new TweenParms()
            .Prop("energyAnimReward", totalEnergyRewards)
            .OnUpdate(OnEnergyAnimationUpdate)
            .OnComplete(gameObject, "OnAllAnimationDidFinish"));
    }

    void OnEnergyAnimationUpdate()
    {
        SetRewardEnergy(energyAnimReward);
    }

    void OnAllAnimationDidFinish()
    {
        isEnRewardAnimationPlaying = false;
    }

    /// <summary>
    /// Called with 0 from Init, on every count update, and with the final amount from
    /// FinishAnimations.
    /// </summary>
    void SetReward(int coinCount)
    {
        // layout
        rewardLabel.text = coinCount.ToString();
        float space = 5f / 100f;
        float labelWidth = Ixtefen.Utils.GetTextWidth(rewardLabel, true);
        float iconSize = rewardIcon.GetComponent<Renderer>().bounds.size.x;
        float totalWidth = labelWidth + iconSize + space;
    }

    void SetRewardEnergy(int energyCount)
    {
        // layout
        rewardEnergyLabel.text = energyCount.ToString();
        float space = 5f / 100f;
        float labelWidth = Ixtefen.Utils.GetTextWidth(rewardEnergyLabel, true);
        float iconSize = rewardEnergyIcon.GetComponent<Renderer>().bounds.size.x;
        float totalWidth = labelWidth + iconSize + space;
    }

    int GetRewardAmount(int starCount)
    {
        // Coins per star times the star count. For example, if levelCompleteReward is 10, then 2
        // new stars give 20.
        return dataManager.basicSettings.levelCompleteReward * starCount;
    }

    int GetRewardEnergyAmount(int totalStars = 0)
    {
        int[] levelCompleteEnergyArray = dataManager.levelCompleteEnergyReward;
        // The star count indexes the energy table, and any count outside it gives 0. For example,
        // a length-4 table covers 0 to 3 stars.
        if(totalStars < levelCompleteEnergyArray.Length && totalStars >= 0)
        {
            return levelCompleteEnergyArray[totalStars];
        }
        return 0;
    }

    /// <summary>
    /// 强制结束动画。
    /// </summary>
    /// <returns><c>true</c>, if animations was stopped, <c>false</c> otherwise.</returns>
    bool FinishAnimations()
    {
        // A phase forced to finish also forces every later phase, because each phase's normal
        // completion is what would start the next. Returns true if anything was cut short, and
        // callers then wait 0.5 s before leaving.
        bool starAnimForceToFinish = false, scoreAnimForceToFinish = false, rewardForceToFinish = false, enRewardForceToFinish = false;

        if (isStarAnimPlaying)
        {
            // Puts each earned star into its background slot at zero position, unit scale and no
            // rotation, fully opaque.
            for ( int i =0; i < totalStar; i++ )
            {

                Transform t = stars[i].transform;
                Transform bgT = starBgs[i].transform;
                SpriteRenderer r = stars[i].GetComponent<SpriteRenderer>();

                HOTween.Kill(t);
                HOTween.Kill(r);

                t.parent = bgT.transform;
                t.localPosition = Vector3.zero;
                t.localScale = Vector3.one;
                t.localRotation = Quaternion.identity;

                r.color = Color.white;
                t.gameObject.SetActive(true);
            }

            if (playingStarAnimIndex > 0) soundManager.Play(soundStars[playingStarAnimIndex], 1);

            isStarAnimPlaying = false;
            starAnimForceToFinish = true;
        }

        if (starAnimForceToFinish || isScoreAnimPlaying)
        {
           
            // Stops the title fades, restores full alpha and scale, and shows the total.
            HOTween.Kill(scoreTitleLabel);
            HOTween.Kill(scoreTitleLabel.transform);
            Color c = scoreTitleLabel.color;
            c.a = 1;
            scoreTitleLabel.color = c;
            scoreTitleLabel.transform.localScale = Vector3.one;
            scoreTitleLabel.text = GetScoreTotalTitle();
            scoreLabel.text = totalScore.ToString("n0");
            isScoreAnimPlaying = false;
            scoreAnimForceToFinish = true;
        }

        if (starAnimForceToFinish || scoreAnimForceToFinish || isRewardAnimPlaying)
        {
            isRewardAnimPlaying = false;
            rewardForceToFinish = true;
            SetReward(totalRewards);
        }

        if (starAnimForceToFinish || scoreAnimForceToFinish || rewardForceToFinish || isEnRewardAnimationPlaying)
        {
            isEnRewardAnimationPlaying = false;
            enRewardForceToFinish = true;
            SetRewardEnergy(totalEnergyRewards);
        }

        if (starAnimForceToFinish || scoreAnimForceToFinish || rewardForceToFinish || enRewardForceToFinish )
        {
            // Stops the counters and the star spin that are tweened on this component itself.
            HOTween.Kill(this);
            return true;
        }
        return false;
    }

    IEnumerator ShowLevelRewardsPopup(float delay)
    {
        // Waits in unscaled time, so it works while the game is paused.
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
        ShowLevelRewardsPopup();
    }

    void ShowLevelRewardsPopup()
    {
    }
    //*********** Button Events ***********//

    #region ************************ Button Events *********************

    void On_ButtonUp(Button button)
    {
        // A null button is ignored.
        if (button == null) return;

        bool animationForceToFinish;
        // This also forces any running animation to finish, and refuses the action while a rewards
        // popup is pending.
        if (!TryToLeavePage(out animationForceToFinish)) return; // Ignore button events at this case

        string name = button.buttonName;
        if (name == "Restart")
        {
            Yodo1SDK.CustomEvent("Clear_Click_Restart", null);

            // Waits 0.5 s when animations were just forced to finish; otherwise it goes at once.
            StartCoroutine(RestartGame(animationForceToFinish ? 0.5f : 0));

            LogEvent("Restart");
            //大数据-开始游戏
            DPlusEventManager.Instance.DPPlayGameEventSubmitTrack();
            sharePicture.sprite = null;
        }
        else if (name == "Share")
        {
            Yodo1SDK.CustomEvent("Clear_Share", null);

            // 分享遮罩
            share.SetActive(true);
            // Fills the mask's labels, takes a screenshot and shares its path with text formatted
            // from level and score.
            shareScoreLabel.text = totalScore.ToString();
            shareLevelLabel.text = level.ToString();
            // 生成截图
            string picturePath = ShareCamera.Instance.StartCapture();
            string shareText = string.Format(LocalizationManager.GetTermTranslation("MESSAGES/SHARE"), level, totalScore);
            Yodo1U3dShareInfo shareInfo = Yodo1SDK.GetShareInfo(picturePath, shareText);
            Yodo1SDK.Share(ShareCallBack, shareInfo);
        }
        else if (name == "ShareClose")
        {
            // Hides the mask and re-enables the three buttons.
            ShareCannel();
        }
        else if (name == "Next")
        {
            // Does what PressedNextLevel does, and also submits the play-game tracking event.
            StartCoroutine(GotoTheNextLevel(animationForceToFinish ? 0.5f : 0));
            Yodo1SDK.CustomEvent("Clear_Click_Next", null);
            //大数据-开始游戏
            DPlusEventManager.Instance.DPPlayGameEventSubmitTrack();

            // Q - Tutorial event
            if (level == 1) AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NextLevel", 1);
            LogEvent("Next");
            
            sharePicture.sprite = null;
        }
        else if (name == "FirstPopupButton")
        {
            // 显示 start pack
            if (DataManager.Instance.isPlayerFirstPassLevel1) ShowStartPack();

            // 不再显示 FirstPopupButton
            firstPopupButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On failure the mask closes and the buttons come back; on success the mask stays and the
    /// buttons are locked. Either way the result is passed to AppleReviewManager.
    /// </summary>
    void ShareCallBack(bool isSuccess)
    {
        if (!isSuccess)
        {
            Yodo1SDK.CustomEvent("Clear_Share_Faild", null);
            ShareCannel();
        }
        else
        {
            Yodo1SDK.CustomEvent("Clear_Share_Success", null);
            ShareOpen();
        }
        AppleReviewManager.ShowSharePopup(isSuccess);
    }

    void ShareOpen()
    {
        btnRestart.isActive = false;
        btnNext.isActive = false;
        btnShare.isActive = false;
        share.SetActive(true);
    }

    void ShareCannel()
    {
        btnRestart.isActive = true;
        btnNext.isActive = true;
        btnShare.isActive = true;
        share.SetActive(false);
    }

    // Button actions

    IEnumerator RestartGame (float delay)
    {
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
        // Returns to the map on the same level, records it as the retry level, and then closes the
        // popup.
        gameController.GoBackToMap(level, true, false);
        dataManager.userRetryLevel = level;
        
        popup.Close(true, true);
    }

    void PressedNextLevel(bool isAnmationFinished = false)
    {
        // Used by the back button. It matches the Next branch but without the play-game tracking
        // event.
        StartCoroutine(GotoTheNextLevel(isAnmationFinished ? 0.5f : 0));
        Yodo1SDK.CustomEvent("Clear_Click_Next", null);
        // Q - Tutorial event
        if (level == 1) AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NextLevel", 1);

        LogEvent("Next");

        sharePicture.sprite = null;
    }

    IEnumerator GotoTheNextLevel (float delay)
    {
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

        // Clamped to the set's level count. For example, level 40 of 40 stays 40.
        int nextLevel = Mathf.Min(level + 1, dataManager.GetTotalLevelCount(gameController.levelSetName));

        dataManager.userNextLevel = nextLevel;

        gameController.GoBackToMap(nextLevel, true, true);
    }

    #endregion

    #region ************************ Analytics *********************

    void LogEvent (string eventName)
    {
        // Events are prefixed, for example as "UI:LevelComplete:Next".
        AnalyticsManager.LogEvent("UI:LevelComplete:" + eventName);
    }

    #endregion

    //*********** PopupContent overriding ***********//

    #region ************************ PopupContent ********************

    public override void OnButtonStatusChanged (bool enabled)
    {
        btnRestart.isActive = enabled;
        btnNext.isActive = enabled;
        btnShare.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        bool animationForceToFinish;
        if (!TryToLeavePage(out animationForceToFinish)) return;

        // Returns to the map without a target level.
        gameController.GoBackToMap(false);
        DPlusEventManager.Instance.DPPlayGameEventSubmitTrack();
        LogEvent("Close");
    }

    bool TryToLeavePage (out bool animationForceToFinish)
    {
        // Runs every time, so any attempt to leave first snaps the screen to its final state.
        animationForceToFinish = FinishAnimations();
        // While rewards are waiting, the rewards popup is shown instead of leaving, 0.25 s later
        // if animations were just cut short.
        if (levelRewardDataToShow != null)
        { // 已通过第一次弹出进入此代码
            if (animationForceToFinish)
                StartCoroutine(ShowLevelRewardsPopup(0.25f));
            else ShowLevelRewardsPopup();

            return false;
        }

        return true;
    }

    public override void OnEnterScreen()
    {
        // Both chains start together here, after the popup's open action.
        base.OnEnterScreen();

        // Actually its a part of Initialization but this triggered by a timer function we can trigger this at the end of Open action
        // Therefore moved this here for make things look better
         
        PlayScoreAnimation();
        StartCoroutine(PlayScoreStarAnimation()); // Star animations are depend on score animation.
    }
      
    public override void OnWillExitScreen()
    {
        base.OnWillExitScreen();
        // Stops the counters on this component. Star transforms and renderers are stopped only if
        // the star phase is still running.
        HOTween.Kill(this); // Reset animations that might affect low priority exiting animation

        if (isStarAnimPlaying)
        {
            foreach (GameObject obj in stars)
            {
                HOTween.Kill(obj.transform);
                HOTween.Kill(obj.GetComponent<Renderer>());
            }

            isStarAnimPlaying = false;
        }
    }

    public override void OnPhysicalBackButtonPressed ()
    {
        base.OnPhysicalBackButtonPressed();
        // Back behaves like Next, with no extra delay.
        PressedNextLevel(false);
    }

    #endregion

    #region ************************** Tutorial Modification **********************
    void UpdateRestarButton()
    {
        // With three or more stars the Restart button is hidden and Next moves to local x = 1.1.
        if (totalStar >= 3)
        {
            btnRestart.gameObject.SetActive(false);
            Vector3 position = btnNext.transform.localPosition;
            position.x = 1.1f;
            btnNext.transform.localPosition = position;
        }
    }
    #endregion

    #region 新手教程流程

    void ShowStartPack()
    {
        // Does nothing unless the start pack is active.
        if (!CNUIShowHelper.isStartPackActive) return;

        // Always offers the first shop package.
        SubContentPackageItemVO packageItem = CNShopDataManager.Instance.GetPackageItemWithIndex(0);

        // Logs an error when a currency-priced package fails the IsPurchaseItemShow check.
        if (packageItem.packageCoinType == CoinType.Currency
            && !CNUIShowHelper.IsPurchaseItemShow(packageItem.packageCost))
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");

        Popup popup = PopupManager.CreateShopPackagePopup(packageItem, null);
        ((CNShopPackagePopupContent)popup.content).onShopPackageBuySuccess += onShopPackageBuySuccess;

        // The buy-success handler counts each purchase.
        popup.Show(true, true);
    }

    void onShopPackageBuySuccess()
    {
        // Raised by the shop package popup after a purchase.
        DataManager.Instance.startPackBuyCount += 1;
    }
    #endregion

    #region ------------------- 大数据相关 ------------------
    private void DPEventFinishWinSetting()
    {
        // Records the win result, then the score and star arguments, which are read from the
        // totals Init has already set.
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.result, DPGamePlayResult.win);
        DPEventFinishWinArgSetting();
    }

    private void DPEventFinishWinArgSetting()
    {
        DPlusEventManager.Instance.DPEventFinishSoftCoinArgSetting();
        DPlusData.Instance.playGameVO.get_score = totalScore;
        DPlusData.Instance.playGameVO.get_star = totalStar;
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.get_score, DPlusData.Instance.playGameVO.get_score);
        DPlusEventManager.onSaveTrack(DPlusData.playGame, DPEvent.get_star, DPlusData.Instance.playGameVO.get_star);
    }
    #endregion
}
