/*
 * Serves as a global publish/subscribe hub: every event and the onPopupOpendOnMap action are
 * static, so any code can add handlers, and any code raises an event by calling its matching
 * static method. Each raising method checks the event for null and then invokes it, so raising an
 * event with no subscribers does nothing. Handlers run synchronously on the caller's thread, in
 * subscription order. A static event keeps its subscribers referenced until they unsubscribe, as
 * MusicManager does in OnDisable and OnDestroy. The class holds no instance state.
 */
using UnityEngine;
using System;
using iSlash;
using System.Xml.Serialization;
using Holoville.HOTween;

using Ixtefen;

/// <summary>
/// Global event manager which handles event dispatching and listening.
/// </summary>
public class EventManager : MonoBehaviour
{
	/// <summary>
	/// This is a public static field rather than an event, so any code can assign it with =, which
	/// drops all existing handlers, or invoke it directly. OnPopupOpenedOnMap is its raiser.
	/// </summary>
	public static System.Action<Popup> onPopupOpendOnMap;

	#region 游戏事件.
	/// <summary>
	/// Most notifications below share this empty signature; they pass no data, so handlers read any
	/// state they need from elsewhere.
	/// </summary>
	public delegate void SimpleAction();
	public static event SimpleAction OnGameReady;
	public static event SimpleAction OnGameStart;
	public static event SimpleAction OnGameReset;
	public static event SimpleAction OnGameLateReset;
	public static event SimpleAction OnGameOver;
	public static event SimpleAction OnLevelComplete;
	/// <summary>
	/// Handlers learn which level set, mode and level index was unlocked; NewLevelUnlocked forwards
	/// the three values unchanged.
	/// </summary>
	public delegate void NewLevelUnlockAction(string levelSetName, LevelMode levelMode, int level);
	public static event NewLevelUnlockAction OnNewLevelUnlocked;
	public static event SimpleAction OnGamePause;
	public static event SimpleAction OnGameResume;
	public static event SimpleAction OnPlayerCollided;
	public static event SimpleAction OnExplodableStarCountChanged;
	public static event SimpleAction OnIronObjectCountChanged;
	/// <summary>
	/// The slice percentage is computed by the caller; nothing here checks its range.
	/// </summary>
	public delegate void ShapeSliceAction(float slicePercentage);
	/// <summary>
	/// 每次划砍，通过订阅处理动态的星数。
	/// </summary>
	public static event ShapeSliceAction OnShapeSliced;
	public delegate void BonusAction(Bonus bonus);
	public static event BonusAction OnBonusThrowed;
	public static event BonusAction OnBonusUsed;
	public delegate void BoosterAction(BoosterType boosterType);
	public static event BoosterAction OnBoosterUsed;
	public delegate void ShieldAction(int count);
	public static event ShieldAction OnShieldCountChanged;
	public delegate void DragonBreathBoosterAction(iSlash.Direction windDirection);
	public static event DragonBreathBoosterAction OnDragonBreathPowerUpUsed;
	public static event SimpleAction OnCloudEnterScreen;
	public static event SimpleAction OnCloudExitScreen;
	public static event SimpleAction OnBossSmokeStart;
	public static event SimpleAction OnBossSmokeEnd;
	public static event SimpleAction OnPowerComboStart;
	public static event SimpleAction OnPowerComboEnd;
	/// <summary>
	/// Passes the obstacle itself with its new fire state, so one subscriber can track many
	/// obstacles.
	/// </summary>
	public delegate void ObstacleFireStatusAction(BaseObstacle obstacle, bool fireStatus);
	public static event ObstacleFireStatusAction OnObstacleFireStatusChanged;
	public static event SimpleAction OnHardCoinCountChanged;
	public static event SimpleAction OnSoftCoinCountChanged;
	public delegate void InGameItemAction(InGameItem item);
	public static event InGameItemAction OnInGameItemChanged;
	#endregion

	#region 弹窗事件.
	/// <summary>
	/// The goods array is passed by reference, so a handler that changes it changes what later
	/// handlers receive.
	/// </summary>
	public delegate void VGoodsChangeAction(string[] vGoods);
	public static event VGoodsChangeAction OnVGoodsChanged;
	public delegate void PopupAction(Popup popup);
	public static event PopupAction OnPopupVisible;
	public static event PopupAction OnPopupInvisible;
	public static event SimpleAction OnPopupLayerVisible;
	public static event SimpleAction OnPopupLayerInvisible;
	/// <summary>
	/// Fade values are passed through as given; FadeToBlack and FadeToWhite default delay to 0 so
	/// that callers may omit it.
	/// </summary>
	public delegate void FadeToBlackAction(float amount, float time, float delay);
	public static event FadeToBlackAction OnFadeToBlack;
	public delegate void FadeToWhiteAction(float time, float delay);
	public static event FadeToWhiteAction OnFadeToWhite;
	#endregion

	#region 音乐事件.
	public delegate void AudioAction(bool enabled);
	public static event AudioAction OnMusicStatusChanged;
	public static event AudioAction OnSoundStatusChanged;
	#endregion

	#region 教程事件
	public delegate void TutorialEventAction(string tutorialName);
	public static event TutorialEventAction OnTutorialStart;
	public static event TutorialEventAction OnTutorialComplete;
	public delegate void TutorialActionAction(TutorialAction action);
	public static event TutorialActionAction OnTutorialActionReady;
	public static event TutorialActionAction OnTutorialActionStart;
	public static event TutorialActionAction OnTutorialActionEnd;
	#endregion

	#region 用户游戏数据事件.
	public delegate void EnergyReceivedAction(int count);
	public static event EnergyReceivedAction OnEnergyReceivedFromFriend;
	public delegate void RoadblockAction(LevelMode levelMode, string roadblockId);
	public static event RoadblockAction OnRoadblockUnlocked;
	public static event RoadblockAction OnRoadblockFriendPassReceived;
	/// <summary>
	/// Pairs a player id with that player's data, unlike OnUserDataChanged, which carries only the
	/// data.
	/// </summary>
	public delegate void UserChangeAction(string playerId, UserData userData);
	public static event UserChangeAction OnUserChanged;
	public delegate void UserDataAction(UserData userData);
	public static event UserDataAction OnUserDataChanged;
	public static event SimpleAction OnUserDataSaved;
	public static event SimpleAction OnUserDataSaveFailed;
	public delegate void LevelDataAction(string levelSetName, LevelMode levelMode, UserData userData);
	public static event LevelDataAction OnUserLevelStatusChanged;
	public static event SimpleAction OnAnyOfUserLevelStatusChanged;
	public static event SimpleAction OnUserRewardsChanged;
	public static event SimpleAction OnUserSegmentChanged;
	public static event SimpleAction OnFriendListForFriendRewardUpdated;
	#endregion

	/// <summary>
	/// Timer events pass the Timer instance, so one handler can tell timers apart.
	/// </summary>
	public delegate void TimerStatusAction(Timer timer, bool status);
	public static event TimerStatusAction OnTimerStatusChanged;
	public delegate void TimerIsUpAction(Timer timer);
	public static event TimerIsUpAction OnTimerIsUp;
	public delegate void AppVersionAction();
	public static event AppVersionAction OnAppUpdateRequired;
	public static event AppVersionAction OnAppUpdateRecommended;
	/// <summary>
	/// GameDataAction and AppVersionAction have the same empty signature as SimpleAction but are
	/// distinct delegate types. The same handler method fits any of them, but a SimpleAction
	/// variable cannot be assigned to these events.
	/// </summary>
	public delegate void GameDataAction();

	#region 游戏设置和数据.
	public static event GameDataAction OnNewLevelDataReady;
	public static event GameDataAction OnNewGameSettingsReady;
	public static event GameDataAction OnLevelDataChanged;
	public static event GameDataAction OnGameSettingsChanged;
	/// <summary>
	/// Handlers get the whole quality settings object rather than a level index.
	/// </summary>
	public delegate void QualitySettingsAction(QualityManager.QualityLevelSettings settings);
	public static event QualitySettingsAction OnQualitySettingsChanged;
	#endregion

	public delegate void SceneAction(string sceneName);
	public static event SceneAction OnSceneChanged;
	public static event SimpleAction OnLanguageChanged;
	public static event SimpleAction OnSpecialEventsUserDataUpdated;
	public static event SimpleAction OnSpecialEventsChanged;
	public delegate void SpecialEventAssetAction(string eventName);
	public static event SpecialEventAssetAction OnSpecialEventAssetChanged;
	public static event SimpleAction OnSpecialOffersChanged;
	public static event SimpleAction OnNewsDataUpdated;
	/// <summary>
	/// Login and logout carry no user data, so handlers read the account state from elsewhere.
	/// </summary>
	public delegate void WeiXinAccountManagerSetting();
	public static event WeiXinAccountManagerSetting OnUserLogin;
	public static event WeiXinAccountManagerSetting OnUserLogout;

	#region event actions..
	/// <summary>
	/// These events use delegate types declared further down; C# allows a member to use a type
	/// declared later in the same class.
	/// </summary>
	public static event AndroidButtonAction OnPhysicalBackButtonPressed;
	public static event HideScrollLevelAction OnShopSubContentCoinChannelBuy;
	public static event InfiniteEnergyChangeAction OnUserWithInfiniteEnergy;
	public static event SimpleAction OnGameLastChance;
	public static event SimpleAction OnLevelEnd;
	#endregion

	public static event ItemRecommendAction OnItemRecommend;
	public static event SimpleAction OnSliceCollidedWithIron;
	public static event SameIronCollect OnSameIronCollect;
	public delegate void AndroidButtonAction();

	/// <summary>
	/// Both delegates take one bool named showIndex; its meaning is set by the callers and
	/// subscribers, not here.
	/// </summary>
	public delegate void HideScrollLevelAction(bool showIndex);
	public delegate void InfiniteEnergyChangeAction(bool showIndex);
	public static event SimpleAction OnTipHide;
	public delegate void ItemRecommendAction(BoosterType boosterType);
	public delegate void SameIronCollect(int times);
	public static event SimpleAction OnLevelModeButtonUp;

	#region 时间事件.
	/// <summary>
	/// Level and day numbers are forwarded unchanged by LevelLoadStart and ANewDay.
	/// </summary>
	public delegate void LevelLoad(int level);
	public static event LevelLoad OnLevelLoad;
	public delegate void NewDay(int day);
	public static event NewDay OnNewDay;
	public delegate void NewWeek();
	public static event NewWeek OnNewWeek;
	#endregion

	/// <summary>
	/// 所有游戏事件的分发。
	/// </summary>
	public static void GameReady()
	{
		// Every raiser below follows this pattern of invoking the event only when it is non-null,
		// because invoking a null event throws NullReferenceException.
		if (OnGameReady != null)
			OnGameReady();
	}

	public static void GameStart()
	{
		if (OnGameStart != null)
			OnGameStart();
	}

	/// <summary>
	/// GameLateReset and GameReset are separate raisers, and neither calls the other, so a caller
	/// that wants both sets their order itself.
	/// </summary>
	public static void GameLateReset()
	{
		if (OnGameLateReset != null)
			OnGameLateReset();
	}

	public static void GameReset()
	{
		if (OnGameReset != null)
			OnGameReset();
	}

	public static void GameOver()
	{
		if (OnGameOver != null)
			OnGameOver();
	}

	public static void PlayerCollided()
	{
		if (OnPlayerCollided != null)
			OnPlayerCollided();
	}

	public static void LevelComplete()
	{
		if (OnLevelComplete != null)
			OnLevelComplete();
	}

	/// <summary>
	/// Arguments reach handlers in the declared order: level set name, mode, then level.
	/// </summary>
	public static void NewLevelUnlocked(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnNewLevelUnlocked != null)
			OnNewLevelUnlocked(levelSetName, levelMode, level);
	}

	/// <summary>
	/// Raises OnGamePause, and GameResumed raises OnGameResume; the raiser names differ from the
	/// event names.
	/// </summary>
	public static void GamePaused()
	{
		if (OnGamePause != null)
			OnGamePause();
	}

	public static void GameResumed()
	{
		if (OnGameResume != null)
			OnGameResume();
	}

	public static void ExplodableStarCountChanged()
	{
		if (OnExplodableStarCountChanged != null)
			OnExplodableStarCountChanged();
	}

	public static void IronObjectCountChanged()
	{
		if (OnIronObjectCountChanged != null)
			OnIronObjectCountChanged();
	}

	/// <summary>
	/// Passes the same percentage to each subscriber in turn.
	/// </summary>
	public static void ShapeSliced(float slicePercentage)
	{
		if (OnShapeSliced != null)
			OnShapeSliced(slicePercentage);
	}

	public static void BonusThrowed(Bonus bonus)
	{
		if (OnBonusThrowed != null)
			OnBonusThrowed(bonus);
	}

	public static void BonusUsed(Bonus bonus)
	{
		if (OnBonusUsed != null)
			OnBonusUsed(bonus);
	}

	public static void BoosterUsed(BoosterType boosterType)
	{
		if (OnBoosterUsed != null)
			OnBoosterUsed(boosterType);
	}

	public static void ShieldCountChanged(int count)
	{
		if (OnShieldCountChanged != null)
			OnShieldCountChanged(count);
	}

	public static void DragonBreathPowerUpUsed(iSlash.Direction windDirection)
	{
		if (OnDragonBreathPowerUpUsed != null)
			OnDragonBreathPowerUpUsed(windDirection);
	}

	public static void CloudEnterScreen()
	{
		if (OnCloudEnterScreen != null)
			OnCloudEnterScreen();
	}

	public static void CloudExitScreen()
	{
		if (OnCloudExitScreen != null)
			OnCloudExitScreen();
	}

	public static void BossSmokeStart()
	{
		if (OnBossSmokeStart != null)
			OnBossSmokeStart();
	}

	public static void BossSmokeEnd()
	{
		if (OnBossSmokeEnd != null)
			OnBossSmokeEnd();
	}

	public static void PowerComboStart()
	{
		if (OnPowerComboStart != null)
			OnPowerComboStart();
	}

	public static void PowerComboEnd()
	{
		if (OnPowerComboEnd != null)
			OnPowerComboEnd();
	}

	public static void ObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus)
	{
		if (OnObstacleFireStatusChanged != null)
			OnObstacleFireStatusChanged(obstacle, fireStatus);
	}

	public static void HardCoinCountChanged()
	{
		if (OnHardCoinCountChanged != null)
			OnHardCoinCountChanged();
	}

	public static void SoftCoinCountChanged()
	{
		if (OnSoftCoinCountChanged != null)
			OnSoftCoinCountChanged();
	}

	/// <summary>
	/// Passes the changed item itself, so one handler can serve every item.
	/// </summary>
	public static void InGameItemChanged(InGameItem item)
	{
		if (OnInGameItemChanged != null)
			OnInGameItemChanged(item);
	}

	/// <summary>
	/// 弹窗操作的分发。
	/// </summary>
	public static void VGoodsChanged(string[] vGoods)
	{
		if (OnVGoodsChanged != null)
			OnVGoodsChanged(vGoods);
	}

	public static void PopupVisible(Popup popup)
	{
		if (OnPopupVisible != null)
			OnPopupVisible(popup);
	}

	public static void PopupInvisible(Popup popup)
	{
		if (OnPopupInvisible != null)
			OnPopupInvisible(popup);
	}

	public static void PopupLayerVisible()
	{
		if (OnPopupLayerVisible != null)
			OnPopupLayerVisible();
	}

	public static void PopupLayerInvisible()
	{
		if (OnPopupLayerInvisible != null)
			OnPopupLayerInvisible();
	}

	/// <summary>
	/// delay defaults to 0, so FadeToBlack(1f, 0.5f) reaches handlers as (1, 0.5, 0).
	/// </summary>
	public static void FadeToBlack(float amount, float time, float delay=0f)
	{
		if (OnFadeToBlack != null)
			OnFadeToBlack(amount, time, delay);
	}

	/// <summary>
	/// With the default delay, FadeToWhite(0.3f) reaches handlers as (0.3, 0).
	/// </summary>
	public static void FadeToWhite(float time, float delay=0f)
	{
		if (OnFadeToWhite != null)
			OnFadeToWhite(time, delay);
	}

	/// <summary>
	/// 音乐操作的分发。
	/// </summary>
	public static void MusicStatusChanged(bool enabled)
	{
		// MusicManager subscribes here: it plays or stops its current track from this flag and
		// then stores the flag.
		if (OnMusicStatusChanged != null)
			OnMusicStatusChanged(enabled);
	}

	public static void SoundStatusChanged(bool enabled)
	{
		if (OnSoundStatusChanged != null)
			OnSoundStatusChanged(enabled);
	}

	#region 教程动作的封装.
	/// <summary>
	/// The tutorial raisers forward the tutorial name or the action object unchanged.
	/// </summary>
	public static void TutorialStart(string tutorialName)
	{
		if (OnTutorialStart != null)
			OnTutorialStart(tutorialName);
	}

	public static void TutorialComplete(string tutorialName)
	{
		if (OnTutorialComplete != null)
			OnTutorialComplete(tutorialName);
	}

	public static void TutorialActionReady(TutorialAction action)
	{
		if (OnTutorialActionReady != null)
			OnTutorialActionReady(action);
	}

	public static void TutorialActionStart(TutorialAction action)
	{
		if (OnTutorialActionStart != null)
			OnTutorialActionStart(action);
	}

	public static void TutorialActionEnd(TutorialAction action)
	{
		if (OnTutorialActionEnd != null)
			OnTutorialActionEnd(action);
	}
	#endregion

	#region 用户游戏数据动作的封装.
	public static void EnergyReceivedFromFriend(int count)
	{
		if (OnEnergyReceivedFromFriend != null)
			OnEnergyReceivedFromFriend(count);
	}

	public static void RoadblockUnlocked(LevelMode levelMode, string roadblockId)
	{
		if (OnRoadblockUnlocked != null)
			OnRoadblockUnlocked(levelMode, roadblockId);
	}

	public static void RoadblockFriendPassReceived(LevelMode levelMode, string roadblockId)
	{
		if (OnRoadblockFriendPassReceived != null)
			OnRoadblockFriendPassReceived(levelMode, roadblockId);
	}

	/// <summary>
	/// If a handler throws, the exception reaches the caller and handlers later in the list do not
	/// run; this holds for every raiser here.
	/// </summary>
	public static void UserChanged(string playerId, UserData userData)
	{
		if (OnUserChanged != null)
			OnUserChanged(playerId, userData);
	}

	public static void UserDataChanged(UserData userData)
	{
		if (OnUserDataChanged != null)
			OnUserDataChanged(userData);
	}

	public static void UserDataSaved()
	{
		if (OnUserDataSaved != null)
			OnUserDataSaved();
	}

	public static void UserDataSaveFailed()
	{
		if (OnUserDataSaveFailed != null)
			OnUserDataSaveFailed();
	}

	public static void UserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
	{
		if (OnUserLevelStatusChanged != null)
			OnUserLevelStatusChanged(levelSetName, levelMode, userData);
	}

	public static void AnyOfUserLevelStatusChanged()
	{
		if (OnAnyOfUserLevelStatusChanged != null)
			OnAnyOfUserLevelStatusChanged();
	}

	public static void UserRewardsChanged()
	{
		if (OnUserRewardsChanged != null)
			OnUserRewardsChanged();
	}

	public static void UserSegmentChanged()
	{
		if (OnUserSegmentChanged != null)
			OnUserSegmentChanged();
	}

	public static void FriendListForFriendRewardUpdated()
	{
		if (OnFriendListForFriendRewardUpdated != null)
			OnFriendListForFriendRewardUpdated();
	}
	#endregion

	#region 游戏时间相关事件的分发.
	/// <summary>
	/// ANewDay raises OnNewDay and ANewWeek raises OnNewWeek; nothing here links them, so raising a
	/// new week does not also raise a new day.
	/// </summary>
	public static void ANewDay(int day)
	{
		if (OnNewDay != null)
			OnNewDay(day);
	}

	public static void ANewWeek()
	{
		if (OnNewWeek != null)
			OnNewWeek();
	}

	public static void TimerStatusChanged(Timer timer, bool status)
	{
		if (OnTimerStatusChanged != null)
			OnTimerStatusChanged(timer, status);
	}

	public static void TimerIsUp(Timer timer)
	{
		if (OnTimerIsUp != null)
			OnTimerIsUp(timer);
	}
	#endregion

	/// <summary>
	/// Required and recommended updates are separate events, and each raiser fires only its own.
	/// </summary>
	public static void AppUpdateRequired()
	{
		if (OnAppUpdateRequired != null)
			OnAppUpdateRequired();
	}

	public static void AppUpdateRecommended()
	{
		if (OnAppUpdateRecommended != null)
			OnAppUpdateRecommended();
	}

	public static void GameLastChance()
	{
		if (OnGameLastChance != null)
			OnGameLastChance();
	}

	public static void LevelEnd()
	{
		if (OnLevelEnd != null)
			OnLevelEnd();
	}

	public static void ItemRecommend(BoosterType boosterType)
	{
		if (OnItemRecommend != null)
			OnItemRecommend(boosterType);
	}

	public static void SliceCollidedWithIron()
	{
		if (OnSliceCollidedWithIron != null)
			OnSliceCollidedWithIron();
	}

	/// <summary>
	/// Raises OnSameIronCollect with the count as given.
	/// </summary>
	public static void GetSameIronCollect(int times)
	{
		if (OnSameIronCollect != null)
			OnSameIronCollect(times);
	}

	public static void LevelModeButtonUp()
	{
		if (OnLevelModeButtonUp != null)
			OnLevelModeButtonUp();
	}

	public static void TipHide()
	{
		if (OnTipHide != null)
			OnTipHide();
	}

	/// <summary>
	/// NewLevelDataReady and NewGameSettingsReady are separate from LevelDataChanged and
	/// GameSettingsChanged; the callers decide which of them fires and when.
	/// </summary>
	public static void NewLevelDataReady()
	{
		if (OnNewLevelDataReady != null)
			OnNewLevelDataReady();
	}

	public static void NewGameSettingsReady()
	{
		if (OnNewGameSettingsReady != null)
			OnNewGameSettingsReady();
	}

	public static void LevelDataChanged()
	{
		if (OnLevelDataChanged != null)
			OnLevelDataChanged();
	}

	public static void GameSettingsChanged()
	{
		if (OnGameSettingsChanged != null)
			OnGameSettingsChanged();
	}

	public static void QualitySettingsChanged(QualityManager.QualityLevelSettings settings)
	{
		if (OnQualitySettingsChanged != null)
			OnQualitySettingsChanged(settings);
	}

	/// <summary>
	/// Forwards the scene name as given; nothing checks that it is non-null or non-empty.
	/// </summary>
	public static void SceneChanged(string sceneName)
	{
		if (OnSceneChanged != null)
			OnSceneChanged(sceneName);
	}

	/// <summary>
	/// Raises OnLevelLoad; the raiser's name adds Start to the event's name.
	/// </summary>
	public static void LevelLoadStart(int level)
	{
		if (OnLevelLoad != null)
			OnLevelLoad(level);
	}

	public static void LanguageChanged()
	{
		if (OnLanguageChanged != null)
			OnLanguageChanged();
	}

	public static void SpecialEventsUserDataUpdated()
	{
		if (OnSpecialEventsUserDataUpdated != null)
			OnSpecialEventsUserDataUpdated();
	}

	public static void SpecialEventsChanged()
	{
		if (OnSpecialEventsChanged != null)
			OnSpecialEventsChanged();
	}

	public static void SpecialEventAssetChanged(string eventName)
	{
		if (OnSpecialEventAssetChanged != null)
			OnSpecialEventAssetChanged(eventName);
	}

	public static void SpecialOffersChanged()
	{
		if (OnSpecialOffersChanged != null)
			OnSpecialOffersChanged();
	}

	public static void NewsDataUpdated()
	{
		if (OnNewsDataUpdated != null)
			OnNewsDataUpdated();
	}

	#region Android button event..
	/// <summary>
	/// Raises OnPhysicalBackButtonPressed, whose delegate type AndroidButtonAction takes no
	/// arguments.
	/// </summary>
	public static void PhysicalBackButtonPressed()
	{
		if (OnPhysicalBackButtonPressed != null)
			OnPhysicalBackButtonPressed();
	}
	#endregion

	/// <summary>
	/// Named like a handler, but it raises the onPopupOpendOnMap field; because that field is not
	/// an event, it can also be invoked without this method.
	/// </summary>
	public static void OnPopupOpenedOnMap(Popup popup)
	{
		if(onPopupOpendOnMap != null)
			onPopupOpendOnMap(popup);
	}

	/// <summary>
	/// WeiXinAccountUserLogin raises OnUserLogin and WeiXinAccountUserLogout raises OnUserLogout,
	/// both with no arguments.
	/// </summary>
	public static void WeiXinAccountUserLogin()
	{
		if(OnUserLogin != null)
			OnUserLogin();
	}

	public static void WeiXinAccountUserLogout()
	{
		if(OnUserLogout != null)
			OnUserLogout();
	}

	/// <summary>
	/// Forwards showIndex to OnShopSubContentCoinChannelBuy, which is declared with
	/// HideScrollLevelAction.
	/// </summary>
	public static void ShopSubContentCoinChannelBuy(bool showIndex)
	{
		if(OnShopSubContentCoinChannelBuy != null)
			OnShopSubContentCoinChannelBuy(showIndex);
	}

	/// <summary>
	/// Forwards showIndex to OnUserWithInfiniteEnergy, which is declared with
	/// InfiniteEnergyChangeAction.
	/// </summary>
	public static void UserWithInfiniteEnergy(bool showIndex)
	{
		if(OnUserWithInfiniteEnergy != null)
			OnUserWithInfiniteEnergy(showIndex);
	}
}
