/*
 * Keeps one player's whole save in memory and turns it into XML and back. The constructor or
 * CreateCloudData fills the fields through LoadXML, and InitInGameItems must run after that so
 * items read from the save get their settings and refill timers. Each mutator changes the
 * in-memory state and then either writes the file through Save or leaves the write to a later
 * call. Level-set changes are marked by a per-set flag that Save clears and announces after
 * writing. ToXMLString and LoadXML(XmlNode) must stay in step: every element name written by one
 * has to be read by the other.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Ixtefen;

/// <summary>
/// One player's save: coins, items, progress per level set and mode, unlocks, rewards, events,
/// offers, pending receipts and a key/value store. It is read and written as XML through
/// UserDataIO under "UserData_" + playerId. Setters that take save write the file at once;
/// the others leave that to a later Save.
/// </summary>
public class UserData
{
	/// <summary>
	/// Id used for the player when no id is given.
	/// </summary>
	public const string guestPlayerName = "guest";
	/// <summary>
	/// Unlocked pre-boosters share the booster list in the save, named with this prefix, e.g.
	/// "Pre_Bomb".
	/// </summary>
	public const string preBossterPrefix = "Pre_";

	/// <summary>
	/// Name of the XML root element; LoadXML rejects a document whose root has another name.
	/// </summary>
	private const string rootNodeName = "userData";

	/// <summary>
	/// Progress of one level set in one mode, keyed in the save by Level.GetLevelSetId.
	/// </summary>
	private class LevelSetProgress
	{
		/// <summary>
		/// Name and mode are kept beside the id key so Save can pass them to
		/// EventManager.UserLevelStatusChanged without parsing the id.
		/// </summary>
		public string levelSetName;
		public LevelMode levelMode;
		public int lastFinishedLevel;
		public bool isCurrentLevelJustUnlocked;
		public int lastUnlockedChest;
		public string lastUnlockedRoadblockId;
		/// <summary>
		/// Entry i is level i + 1; SetLevelsProgress pads the gaps with empty entries, so the list
		/// has no holes.
		/// </summary>
		public List<LevelProgressData> levels = new List<LevelProgressData>();
		/// <summary>
		/// Level number mapped to how often it was failed; it is stored sparsely, and a missing
		/// level reads as 0.
		/// </summary>
		public Dictionary<int, int> failCounts = new Dictionary<int, int>();
		// Set when the level status changed since the last Save, which then announces it.
		public bool statusChanged;

		public LevelSetProgress(string levelSetName, LevelMode levelMode)
		{
			this.levelSetName = levelSetName;
			this.levelMode = levelMode;
		}
	}

	/// <summary>
	/// Never read from the XML; it always comes from the constructor or CreateCloudData, which lets
	/// CloneData give the copy a new id.
	/// </summary>
	public string playerId;
	public string facebookId = string.Empty;
	public string playerGender = string.Empty;
	private string _displayName = string.Empty;
	/// <summary>
	/// Set only by Save, or by LoadXML from the saved timeStamp.
	/// </summary>
	private long _updateTimeStamp;
	public string lastPlayedGameVersion;
	public int launchGameTimes;

	private int _hardCoin;
	private int _softCoin;
	public int FriendPoint;

	/// <summary>
	/// Keyed by InGameItemSettings.key; items loaded from the save have no settings until
	/// InitInGameItems runs.
	/// </summary>
	public Dictionary<string, InGameItem> inGameItems = new Dictionary<string, InGameItem>();
	public int collectedEnergyCount;
	private int _energyPackSmallCount;
	private int _energyPackMidCount;
	private int _energyPackLargeCount;
	private long _energyInfiniteStartTime;
	private long _energyRewardStartTime;
	private long _coinRewardStartTime;

	public string currentLevelSetName = Level.mainLevelSetName;
	public LevelMode currentLevelMode = LevelMode.Casual;
	private int _continuousDieTimes;
	public bool isNinjaLevelsTutorialShowed;
	private int _playLevelOneFirstCount;

	public bool didSpendMoney;
	private int _startPackBuyCount;
	private int _refillEnergyFirstBuyCount;
	private int _saveMeFirstBuyCount;
	public int saveMeOfferDismissCountAfterUse;
	/// <summary>
	/// Day numbers here are GMT seconds divided by 86400; a count counts only while its day equals
	/// today.
	/// </summary>
	private long _saveMeRewardVideoDay;
	private int _saveMeRewardVideoShowCount;
	private long _energyRefillVideoDay;
	private int _energyRefillVideoShowCount;

	public int levelRewardPopupHelperButtonShowCount;
	public int bonusMissCountForReminder;
	public int bonusTouchReminderStartCountForNewBonuses;

	/// <summary>
	/// Pre-boosters are kept apart in memory but are merged into the same "boosters" XML list under
	/// preBossterPrefix.
	/// </summary>
	public List<BoosterType> unlockedBoosters = new List<BoosterType>();
	public List<BoosterType> unlockedPreBoosters = new List<BoosterType>();
	public List<BonusType> unlockedBonuses = new List<BonusType>();
	/// <summary>
	/// Keyed by the enum name from ToString, so renaming an enum value orphans its saved count.
	/// </summary>
	private Dictionary<string, int> _boosterUseCounts = new Dictionary<string, int>();
	private Dictionary<string, int> _bonusUseCounts = new Dictionary<string, int>();

	/// <summary>
	/// Sets are created on first write only; readers never add entries.
	/// </summary>
	private Dictionary<string, LevelSetProgress> _levelSets = new Dictionary<string, LevelSetProgress>();
	/// <summary>
	/// Entries carry the mode prefix from Roadblock.GetRoadblockIdWithPrefix, so the same roadblock
	/// id is tracked separately per mode.
	/// </summary>
	private List<string> _unlockedRoadblocks = new List<string>();
	/// <summary>
	/// Keyed by the same prefixed roadblock id as _unlockedRoadblocks.
	/// </summary>
	private Dictionary<string, List<string>> _roadblockFriendPasses = new Dictionary<string, List<string>>();
	private List<string> _completedTutorials = new List<string>();
	private List<string> _collectedRewards = new List<string>();

	public List<TimedRewardStatusData> timedRewardsStatus = new List<TimedRewardStatusData>();
	public List<SpecialEventUserData> specialEvents = new List<SpecialEventUserData>();
	public List<SpecialOfferData> specialOffers = new List<SpecialOfferData>();
	/// <summary>
	/// Receipts of purchases still in progress, written in their own XML form by
	/// DLPurchase.CreateNode.
	/// </summary>
	private List<DLPurchase> _purchases = new List<DLPurchase>();
	/// <summary>
	/// Counts per virtual good id; loaded from and written to the save as key/count pairs.
	/// </summary>
	private Dictionary<string, int> _vGoods = new Dictionary<string, int>();
	public Dictionary<string, string> segments = new Dictionary<string, string>();
	/// <summary>
	/// Backing store of the GetString/SetString family; every typed value is kept as text.
	/// </summary>
	private Dictionary<string, string> _values = new Dictionary<string, string>();

	// Members the game sets straight: each change is saved, as the Set… methods do.
	public int hardCoin { get { return _hardCoin; } set { SetHardCoin(value); } }
	public int softCoin { get { return _softCoin; } set { SetSoftCoin(value); } }
	/// <summary>
	/// Like the coin properties, each of these setters writes the whole save on every assignment,
	/// so a loop of assignments writes the file once per step.
	/// </summary>
	public int energyPackSmallCount { get { return _energyPackSmallCount; } set { _energyPackSmallCount = value; Save(); } }
	public int energyPackMidCount { get { return _energyPackMidCount; } set { _energyPackMidCount = value; Save(); } }
	public int energyPackLargeCount { get { return _energyPackLargeCount; } set { _energyPackLargeCount = value; Save(); } }
	public int continuousDieTimes { get { return _continuousDieTimes; } set { _continuousDieTimes = value; Save(); } }
	public int playLevelOneFirstCount { get { return _playLevelOneFirstCount; } set { _playLevelOneFirstCount = value; Save(); } }
	public int startPackBuyCount { get { return _startPackBuyCount; } set { _startPackBuyCount = value; Save(); } }
	public int refillEnergyFirstBuyCount { get { return _refillEnergyFirstBuyCount; } set { _refillEnergyFirstBuyCount = value; Save(); } }
	public int saveMeFirstBuyCount { get { return _saveMeFirstBuyCount; } set { _saveMeFirstBuyCount = value; Save(); } }
	public long energyInfiniteStartTime { get { return _energyInfiniteStartTime; } set { _energyInfiniteStartTime = value; Save(); } }
	public long energyRewardStartTime { get { return _energyRewardStartTime; } set { _energyRewardStartTime = value; Save(); } }
	public long coinRewardStartTime { get { return _coinRewardStartTime; } set { _coinRewardStartTime = value; Save(); } }

	/// <summary>
	/// Loads the player's save, the backup when the save is unreadable, or starts a new player when
	/// neither loads. A null or empty id means the guest.
	/// </summary>
	public UserData(string playerId, DataManager dataManager)
	{
		// Both null and "" fall back to the guest id, so the guest shares one save file.
		this.playerId = string.IsNullOrEmpty(playerId) ? guestPlayerName : playerId;
		// A null result means nothing could be loaded, and every field keeps its initializer,
		// which is the new-player state.
		string xml = UserDataIO.LoadFile(UserDataIO.savePrefix + this.playerId);
		if (xml != null)
		{
			LoadXML(xml);
		}
	}

	/// <summary>
	/// Used only by CreateCloudData, which skips the disk read.
	/// </summary>
	private UserData()
	{
	}

	/// <summary>
	/// A player made from save XML that came from elsewhere (the cloud); nothing is read from disk.
	/// </summary>
	public static UserData CreateCloudData(string playerId, string xml)
	{
		UserData userData = new UserData();
		userData.playerId = playerId;
		// playerId is set first because LoadXML never reads it, so the given id is the one kept.
		userData.LoadXML(xml);
		return userData;
	}

	/// <summary>
	/// A copy of this player's data under another id and display name; it is not saved here.
	/// </summary>
	public UserData CloneData(string playerId, string displayName)
	{
		// The round trip through XML copies every serialized value; statusChanged flags, item
		// settings and timers are not carried over, so the copy needs InitInGameItems before its
		// items have settings.
		UserData userData = CreateCloudData(playerId, ToXMLString());
		// Set after loading so it replaces the display name copied from the source.
		userData._displayName = displayName;
		return userData;
	}

	/// <summary>
	/// GMT seconds of the last Save.
	/// </summary>
	public long UpdateTimeStamp
	{
		get { return _updateTimeStamp; }
	}

	/// <summary>
	/// Writes the save. Level statuses changed since the last Save are announced first, then
	/// UserDataChanged, then UserDataSaved or UserDataSaveFailed.
	/// </summary>
	public void Save()
	{
		// Taken before serializing so the written timeStamp matches UpdateTimeStamp.
		_updateTimeStamp = Utils.GetGMTInSeconds();
		// The file is written before any event fires, so handlers see data that is already on
		// disk; the result is reported only at the end.
		bool success = UserDataIO.SaveFile(ToXMLString(), UserDataIO.savePrefix + playerId);

		bool anyLevelStatusChanged = false;
		// The loop runs over a copy because an event handler may write to a level set not stored
		// yet, which would add to _levelSets during the loop and make enumerating the dictionary
		// itself throw.
		foreach (LevelSetProgress levelSet in new List<LevelSetProgress>(_levelSets.Values))
		{
			if (levelSet.statusChanged)
			{
				// Cleared before raising the event, so a Save called from inside a handler does
				// not announce the same set again.
				levelSet.statusChanged = false;
				anyLevelStatusChanged = true;
				EventManager.UserLevelStatusChanged(levelSet.levelSetName, levelSet.levelMode, this);
			}
		}
		// Raised once per Save, however many sets changed, and only after all the per-set events.
		if (anyLevelStatusChanged)
		{
			EventManager.AnyOfUserLevelStatusChanged();
		}

		EventManager.UserDataChanged(this);
		if (success)
		{
			EventManager.UserDataSaved();
		}
		else
		{
			EventManager.UserDataSaveFailed();
		}
	}

	/// <summary>
	/// Lets every mutator take a save flag so batches can change many values and write once at the
	/// end.
	/// </summary>
	private void SaveIf(bool save)
	{
		if (save)
		{
			Save();
		}
	}

	#region Coins and items

	/// <summary>
	/// Stores the count as given, with no range check.
	/// </summary>
	public void SetHardCoin(int count, bool save = true)
	{
		_hardCoin = count;
		SaveIf(save);
	}

	public void SetSoftCoin(int count, bool save = true)
	{
		_softCoin = count;
		SaveIf(save);
	}

	/// <summary>
	/// Null until the energy item exists, that is before InitInGameItems for a new player or when
	/// the settings have no energy key.
	/// </summary>
	public InGameItem energyItem
	{
		get
		{
			InGameItem item;
			inGameItems.TryGetValue(InGameItemKeys.GetEnergyKey(), out item);
			return item;
		}
	}

	/// <summary>
	/// Gives every item in the settings its saved count and fill time, or the first start amount
	/// for an item the player never had; saved items unknown to the settings are kept as they are.
	/// Each auto-filled item gets its refill timer in MainTimer under the item key, running while
	/// a refill is pending.
	/// </summary>
	public void InitInGameItems(Dictionary<string, InGameItemSettings> settings)
	{
		// Null settings leave the items untouched and start no timers.
		if (settings == null)
		{
			return;
		}
		foreach (InGameItemSettings itemSettings in settings.Values)
		{
			InGameItem item;
			if (inGameItems.TryGetValue(itemSettings.key, out item))
			{
				// Attaches settings to an item loaded from the save and keeps its saved count and
				// fill time.
				item._SetSettings(itemSettings);
			}
			else
			{
				// New items start at firstStartAmount, and refilling starts now only when that is
				// below the auto-fill cap: with an amount of 3 and a cap of 5 the fill time is
				// now, while with an amount of 5 and a cap of 5 it stays 0.
				int count = itemSettings.firstStartAmount;
				long fillStartTime = 0;
				InGameItemTimeCost timeCost = itemSettings.timeCost;
				if (timeCost != null && timeCost.autoFillEnabled && count < timeCost.maxAutoFillCount)
				{
					fillStartTime = Utils.GetGMTInSeconds();
				}
				item = new InGameItem(count, fillStartTime, itemSettings);
				inGameItems[itemSettings.key] = item;
			}

			// Every auto-fill item gets a timer registered, but it is started only when a refill
			// is pending (fillStartTime > 0).
			if (itemSettings.timeCost != null && itemSettings.timeCost.autoFillEnabled)
			{
				InGameItemTimer timer = new InGameItemTimer(itemSettings.key, item);
				MainTimer.Instance.Add(timer);
				if (item.fillStartTime > 0)
				{
					timer.StartTimer();
				}
			}
		}
	}

	/// <summary>
	/// Sets the item and keeps its refill timer in step: running until fillStartTime + the refill
	/// period while fillStartTime is set, stopped when it is 0. silence skips the item's change
	/// event.
	/// </summary>
	public void SetInGameItem(InGameItem item, int count, long fillStartTime, bool silence, bool save = true)
	{
		// The item applies the new values itself; the timer is then read back from
		// item.fillStartTime rather than from the argument.
		item._Change(count, fillStartTime, silence);

		// The "as" cast gives null when no timer or a timer of another kind is registered under
		// the key, and then only the item changes.
		InGameItemTimer timer = MainTimer.Instance.GetTimer(item.settings.key) as InGameItemTimer;
		// Only the timer bound to this very item object is touched; a timer registered under the
		// same key for another item instance is left alone.
		if (timer != null && timer.item == item)
		{
			if (item.fillStartTime > 0)
			{
				// Example: fillStartTime 1000 and timeCost.amount 1800 give an end time of 2800.
				// timeCost is non-null here because timers are only made for items with a time
				// cost.
				timer.SetEndTime(item.fillStartTime + item.settings.timeCost.amount);
				if (!timer.isRunning)
				{
					timer.StartTimer();
				}
			}
			else if (timer.isRunning)
			{
				// A fill time of 0 means no refill is pending, so a running timer is stopped.
				timer.StopTimer();
			}
		}

		SaveIf(save);
	}

	/// <summary>
	/// Virtual goods the player owns, e.g. Energy.INFINITE_ENERGY_KEY; 0 when none.
	/// </summary>
	public int GetVGoodCount(string id)
	{
		// Unknown ids read as 0 instead of throwing.
		int count;
		return _vGoods.TryGetValue(id, out count) ? count : 0;
	}

	public bool hasInfiniteEnergy
	{
		// Any positive count of the infinite-energy good counts, whatever its value.
		get { return GetVGoodCount(Energy.INFINITE_ENERGY_KEY) > 0; }
	}

	#endregion

	#region Levels

	/// <summary>
	/// With create false a missing set gives null; readers pass false so that looking at a set
	/// never adds an empty entry to the save.
	/// </summary>
	private LevelSetProgress GetLevelSet(string levelSetName, LevelMode levelMode, bool create)
	{
		string id = Level.GetLevelSetId(levelSetName, levelMode);
		LevelSetProgress levelSet;
		if (!_levelSets.TryGetValue(id, out levelSet) && create)
		{
			levelSet = new LevelSetProgress(levelSetName, levelMode);
			_levelSets[id] = levelSet;
		}
		return levelSet;
	}

	/// <summary>
	/// Progress of levels 1 to the highest one with progress, at index level - 1; null when the set
	/// has none.
	/// </summary>
	public List<LevelProgressData> LevelProgress(string levelSetName, LevelMode levelMode)
	{
		// An empty list is reported as null, like a set that does not exist.
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		if (levelSet == null || levelSet.levels.Count == 0)
		{
			return null;
		}
		return levelSet.levels;
	}

	/// <summary>
	/// The level's progress; no stars and no score when it has none. A stored object is never
	/// changed later, so it can be kept as the "old" status.
	/// </summary>
	public LevelProgressData LevelProgress(string levelSetName, LevelMode levelMode, int level)
	{
		List<LevelProgressData> levels = LevelProgress(levelSetName, levelMode);
		// Out-of-range levels, including 0 and negative ones, get a fresh empty object that is not
		// stored.
		if (levels == null || level < 1 || level > levels.Count)
		{
			return new LevelProgressData(0, 0);
		}
		return levels[level - 1];
	}

	/// <summary>
	/// Keeps the best score and the best stars of the level, each on its own. Levels below it
	/// without progress get an empty entry.
	/// </summary>
	public void SetLevelsProgress(string levelSetName, LevelMode levelMode, int level, int score, int stars, bool save = true)
	{
		// Levels start at 1; a smaller number is ignored without saving.
		if (level < 1)
		{
			return;
		}
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, true);
		// Example: with 2 stored entries and level 5, three empty entries are added so that index
		// 4 exists.
		while (levelSet.levels.Count < level)
		{
			levelSet.levels.Add(new LevelProgressData(0, 0));
		}
		LevelProgressData old = levelSet.levels[level - 1];
		// Score and stars are maximized separately: old (1200, 3) with a new score of 1500 and 2
		// stars gives (1500, 3). A new object replaces the old one, so references handed out
		// earlier stay unchanged.
		levelSet.levels[level - 1] = new LevelProgressData(Mathf.Max(old.score, score), Mathf.Max(old.stars, stars));
		// Marked even when nothing improved, so the next Save always announces this set.
		levelSet.statusChanged = true;
		SaveIf(save);
	}

	/// <summary>
	/// 0 when the set has no progress yet.
	/// </summary>
	public int LastFinishedLevel(string levelSetName, LevelMode levelMode)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		return levelSet == null ? 0 : levelSet.lastFinishedLevel;
	}

	/// <summary>
	/// Overwrites the value, even with a lower level.
	/// </summary>
	public void SetLastFinishedLevel(string levelSetName, LevelMode levelMode, int level, bool save = true)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, true);
		levelSet.lastFinishedLevel = level;
		levelSet.statusChanged = true;
		SaveIf(save);
	}

	/// <summary>
	/// 0 when the set or the level has no recorded fails.
	/// </summary>
	public int FailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		int count;
		return levelSet != null && levelSet.failCounts.TryGetValue(level, out count) ? count : 0;
	}

	/// <summary>
	/// Unlike the other level setters, this does not mark the set as changed, so Save raises no
	/// status event for it.
	/// </summary>
	public void SetFailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level, int count, bool save = true)
	{
		GetLevelSet(levelSetName, levelMode, true).failCounts[level] = count;
		SaveIf(save);
	}

	/// <summary>
	/// False when the set does not exist.
	/// </summary>
	public bool IsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		return levelSet != null && levelSet.isCurrentLevelJustUnlocked;
	}

	public void SetIsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode, bool justUnlocked, bool save = true)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, true);
		levelSet.isCurrentLevelJustUnlocked = justUnlocked;
		levelSet.statusChanged = true;
		SaveIf(save);
	}

	/// <summary>
	/// A set counts as played once any of its levels was finished or failed.
	/// </summary>
	public bool IsLevelSetPlayed(string levelSetName, LevelMode levelMode)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		// Padded empty level entries also count, so storing progress for any level makes the set
		// played.
		return levelSet != null && (levelSet.lastFinishedLevel > 0 || levelSet.levels.Count > 0 || levelSet.failCounts.Count > 0);
	}

	/// <summary>
	/// Only an exact match with the stored level is true; with no set stored it is false.
	/// </summary>
	public bool IsLastUnlockedChest(string levelSetName, LevelMode levelMode, int level)
	{
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		return levelSet != null && levelSet.lastUnlockedChest == level;
	}

	/// <summary>
	/// Does not mark the set as changed.
	/// </summary>
	public void SetLastUnlockedChest(string levelSetName, LevelMode levelMode, int level, bool save = true)
	{
		GetLevelSet(levelSetName, levelMode, true).lastUnlockedChest = level;
		SaveIf(save);
	}

	#endregion

	#region Roadblocks

	/// <summary>
	/// Roadblocks stand on the main level set. Returns true only when the roadblock was locked; it
	/// then becomes the set's last unlocked roadblock and EventManager.RoadblockUnlocked is raised.
	/// </summary>
	public bool RoadblockUnlocked(LevelMode levelMode, string roadblockId, bool save = true)
	{
		// The lookup uses the id with its mode prefix, while the set stores the bare roadblockId.
		string id = Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId);
		if (_unlockedRoadblocks.Contains(id))
		{
			return false;
		}
		_unlockedRoadblocks.Add(id);
		// The set is created on demand, so a first unlock also adds the main set to the save.
		LevelSetProgress levelSet = GetLevelSet(Level.mainLevelSetName, levelMode, true);
		levelSet.lastUnlockedRoadblockId = roadblockId;
		levelSet.statusChanged = true;
		// Raised before the save is written; with save set, Save then announces the status change
		// as well.
		EventManager.RoadblockUnlocked(levelMode, roadblockId);
		SaveIf(save);
		return true;
	}

	public bool IsRoadblockUnlocked(LevelMode levelMode, string roadblockId)
	{
		return _unlockedRoadblocks.Contains(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId));
	}

	public void ReLockRoadblock(LevelMode levelMode, string roadblockId, bool save = true)
	{
		// The main set is marked only when something was actually removed, but the save still runs
		// on the flag either way.
		if (_unlockedRoadblocks.Remove(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId)))
		{
			GetLevelSet(Level.mainLevelSetName, levelMode, true).statusChanged = true;
		}
		SaveIf(save);
	}

	/// <summary>
	/// Null when no roadblock unlock is waiting to be shown on the set's map.
	/// </summary>
	public string LastUnlockedRoadblockId(string levelSetName, LevelMode levelMode)
	{
		// Returns the bare id, not the mode-prefixed form used by _unlockedRoadblocks.
		LevelSetProgress levelSet = GetLevelSet(levelSetName, levelMode, false);
		return levelSet == null ? null : levelSet.lastUnlockedRoadblockId;
	}

	/// <summary>
	/// Passing null clears the pending id; this does not mark the set as changed.
	/// </summary>
	public void SetLastUnlockedRoadblock(string levelSetName, LevelMode levelMode, string roadblockId, bool save = true)
	{
		GetLevelSet(levelSetName, levelMode, true).lastUnlockedRoadblockId = roadblockId;
		SaveIf(save);
	}

	/// <summary>
	/// Ids of the friends who passed the roadblock to the player; null when none.
	/// </summary>
	public List<string> GetRoadblockFriendPasses(LevelMode levelMode, string roadblockId)
	{
		// Returns the stored list itself, so changing it changes the save.
		List<string> friends;
		_roadblockFriendPasses.TryGetValue(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId), out friends);
		return friends;
	}

	#endregion

	#region Boosters, bonuses and statistics

	/// <summary>
	/// True when the booster was not unlocked before.
	/// </summary>
	public bool BoosterUnlocked(BoosterType type, bool save = true)
	{
		// The save runs even when the booster was already unlocked.
		bool unlocked = AddUnlocked(unlockedBoosters, type);
		SaveIf(save);
		return unlocked;
	}

	public bool IsBoosterUnlocked(BoosterType type)
	{
		return unlockedBoosters.Contains(type);
	}

	/// <summary>
	/// Kept separate from unlockedBoosters, so one type can be unlocked as a booster and as a
	/// pre-booster independently.
	/// </summary>
	public bool PreBoosterUnlocked(BoosterType type, bool save = true)
	{
		bool unlocked = AddUnlocked(unlockedPreBoosters, type);
		SaveIf(save);
		return unlocked;
	}

	public bool IsPreBoosterUnlocked(BoosterType type)
	{
		return unlockedPreBoosters.Contains(type);
	}

	public bool BonusUnlocked(BonusType type, bool save = true)
	{
		bool unlocked = AddUnlocked(unlockedBonuses, type);
		SaveIf(save);
		return unlocked;
	}

	public bool IsBonusUnlocked(BonusType type)
	{
		return unlockedBonuses.Contains(type);
	}

	/// <summary>
	/// Shared by the enum lists and the string lists of tutorials and rewards; duplicates are never
	/// added, and strings are compared with ordinary case-sensitive equality.
	/// </summary>
	private static bool AddUnlocked<T>(List<T> list, T type)
	{
		if (list.Contains(type))
		{
			return false;
		}
		list.Add(type);
		return true;
	}

	/// <summary>
	/// Use counts are not saved here; SetStatisticsData or any later Save writes them.
	/// </summary>
	public void BoosterUsed(BoosterType type)
	{
		AddUse(_boosterUseCounts, type.ToString());
	}

	public int BoosterUseCount(BoosterType type)
	{
		return GetUseCount(_boosterUseCounts, type.ToString());
	}

	public void BonusUsed(BonusType type)
	{
		AddUse(_bonusUseCounts, type.ToString());
	}

	public int BonusUseCount(BonusType type)
	{
		return GetUseCount(_bonusUseCounts, type.ToString());
	}

	/// <summary>
	/// Example: a missing key gives 0 + 1 = 1, and a stored 4 becomes 5.
	/// </summary>
	private static void AddUse(Dictionary<string, int> counts, string key)
	{
		counts[key] = GetUseCount(counts, key) + 1;
	}

	private static int GetUseCount(Dictionary<string, int> counts, string key)
	{
		int count;
		return counts.TryGetValue(key, out count) ? count : 0;
	}

	/// <summary>
	/// The use counts are kept as they change; this writes them when save is set.
	/// </summary>
	public void SetStatisticsData(bool save = true)
	{
		// Only writes the save; the counts change as they are used.
		SaveIf(save);
	}

	public void SetBonusMissCountForReminder(int count, bool save = true)
	{
		bonusMissCountForReminder = count;
		SaveIf(save);
	}

	public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save = true)
	{
		bonusTouchReminderStartCountForNewBonuses = count;
		SaveIf(save);
	}

	#endregion

	#region Tutorials

	/// <summary>
	/// True when the tutorial was not completed before.
	/// </summary>
	public bool TutorialCompleted(string tutorialName, bool save = true)
	{
		bool completed = AddUnlocked(_completedTutorials, tutorialName);
		SaveIf(save);
		return completed;
	}

	public bool IsTutorialCompleted(string tutorialName)
	{
		return _completedTutorials.Contains(tutorialName);
	}

	/// <summary>
	/// Removing a tutorial that was never completed does nothing, but the save still runs.
	/// </summary>
	public void ResetTutorial(string tutorialName, bool save = true)
	{
		_completedTutorials.Remove(tutorialName);
		SaveIf(save);
	}

	#endregion

	#region Rewards

	public bool IsRewardCollected(string rewardId)
	{
		return _collectedRewards.Contains(rewardId);
	}

	/// <summary>
	/// silence skips EventManager.UserRewardsChanged.
	/// </summary>
	public void CollectReward(string rewardId, bool silence, bool save = true)
	{
		// The result of the add is ignored, so collecting the same reward twice still raises the
		// event and keeps one entry.
		AddUnlocked(_collectedRewards, rewardId);
		if (!silence)
		{
			EventManager.UserRewardsChanged();
		}
		SaveIf(save);
	}

	public TimedRewardStatusData GetTimedRewardStatus(string rewardId)
	{
		// First matching entry, or null when the reward has no status.
		return timedRewardsStatus.Find(x => x.id == rewardId);
	}

	public void AddTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
	{
		// The same as ChangeTimedRewardStatus; an existing status is replaced, not duplicated.
		ChangeTimedRewardStatus(rewardId, status, startTime, save);
	}

	/// <summary>
	/// Replaces the reward's status at its place in the list, or adds it when the reward has none.
	/// </summary>
	public void ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
	{
		TimedRewardStatusData statusData = new TimedRewardStatusData(rewardId, status, startTime);
		// Replacing at the found index keeps the list order stable in the save.
		int index = timedRewardsStatus.FindIndex(x => x.id == rewardId);
		if (index >= 0)
		{
			timedRewardsStatus[index] = statusData;
		}
		else
		{
			timedRewardsStatus.Add(statusData);
		}
		EventManager.UserRewardsChanged();
		SaveIf(save);
	}

	public void RemoveTimedLevelRewardStatus(string rewardId, bool save = true)
	{
		// The event fires only when an entry was removed; the save runs either way.
		if (timedRewardsStatus.RemoveAll(x => x.id == rewardId) > 0)
		{
			EventManager.UserRewardsChanged();
		}
		SaveIf(save);
	}

	public bool SetLevelRewardPopupHelperButtonShowCount(int count, bool save = true)
	{
		// When the value is unchanged it returns false without saving.
		if (levelRewardPopupHelperButtonShowCount == count)
		{
			return false;
		}
		levelRewardPopupHelperButtonShowCount = count;
		SaveIf(save);
		return true;
	}

	#endregion

	#region Save Me and videos

	public void SaveMeOfferDismissCountAfterUse(int count, bool save = true)
	{
		saveMeOfferDismissCountAfterUse = count;
		SaveIf(save);
	}

	/// <summary>
	/// Whole GMT days since the epoch: 172800 seconds gives day 2.
	/// </summary>
	private static long today
	{
		get { return Utils.GetGMTInSeconds() / 86400; }
	}

	/// <summary>
	/// Save Me videos watched today (GMT); 0 on a new day.
	/// </summary>
	public int saveMeRewardVideoLastDayShowCount
	{
		get { return _saveMeRewardVideoDay == today ? _saveMeRewardVideoShowCount : 0; }
	}

	public void IncreaseSaveMeRewardVideoShowCount(bool save = true)
	{
		// Built on the property, so the count restarts on a new day: a stored count of 2 from
		// yesterday becomes 0 + 1 = 1.
		_saveMeRewardVideoShowCount = saveMeRewardVideoLastDayShowCount + 1;
		_saveMeRewardVideoDay = today;
		SaveIf(save);
	}

	public void IncreaseEnergyRefillVideoShowCount(bool save = true)
	{
		// The same day rule as for Save Me videos, written inline.
		_energyRefillVideoShowCount = (_energyRefillVideoDay == today ? _energyRefillVideoShowCount : 0) + 1;
		_energyRefillVideoDay = today;
		SaveIf(save);
	}

	#endregion

	#region Special events, offers and purchases

	public SpecialEventUserData GetSpecialEvent(string eventName)
	{
		// First event with the name, or null.
		return specialEvents.Find(x => x.eventName == eventName);
	}

	/// <summary>
	/// Replaces the player's events with those of the local settings; not saved here.
	/// </summary>
	public void SetLocalSpecialEvent(List<SpecialEventUserData> events)
	{
		// Stores a copy of the list, so later changes to the caller's list do not reach the
		// player; the event objects themselves are shared.
		specialEvents = new List<SpecialEventUserData>(events);
		EventManager.SpecialEventsUserDataUpdated();
	}

	/// <summary>
	/// Changes the offer in place; false when the player has no offer with the id.
	/// </summary>
	public bool ChangeSpecialStatus(string offerId, long number, SpecialOfferData.SpecialOfferStatus status, long duration, long endTime, bool save = true)
	{
		// The offer object is changed in place, so anyone holding it sees the new values.
		SpecialOfferData offer = specialOffers.Find(x => x.id == offerId);
		if (offer == null)
		{
			return false;
		}
		offer.number = number;
		offer.status = status;
		offer.duration = duration;
		offer.endTime = endTime;
		EventManager.SpecialOffersChanged();
		SaveIf(save);
		return true;
	}

	public bool ChangeSpecialStatus(string offerId, SpecialOfferData.SpecialOfferStatus status, bool save = true)
	{
		SpecialOfferData offer = specialOffers.Find(x => x.id == offerId);
		if (offer == null)
		{
			return false;
		}
		// Keeps the offer's number, duration and end time and changes only the status.
		return ChangeSpecialStatus(offerId, offer.number, status, offer.duration, offer.endTime, save);
	}

	/// <summary>
	/// Keeps the receipt of a purchase in progress, saved at once, until RemoveReceipt.
	/// </summary>
	public void AddDLPurchase(DLPurchase purchase)
	{
		// Always writes at once; this method has no save flag.
		_purchases.Add(purchase);
		Save();
	}

	public void RemoveReceipt(string receipt)
	{
		// Drops every purchase with the receipt; the save runs even when none matched.
		_purchases.RemoveAll(x => x.receipt == receipt);
		Save();
	}

	#endregion

	#region Settings and values

	public void SetPlayerGender(string gender, bool save = true)
	{
		playerGender = gender;
		SaveIf(save);
	}

	/// <summary>
	/// Always saves, with no flag.
	/// </summary>
	public void SetLastPlayedVersion(string version)
	{
		lastPlayedGameVersion = version;
		Save();
	}

	/// <summary>
	/// An empty string when the key has no value.
	/// </summary>
	public string GetString(string key)
	{
		string value;
		// Both a missing key and a key stored as "" read as "".
		return _values.TryGetValue(key, out value) ? value : string.Empty;
	}

	public void SetString(string key, string value, bool save = true)
	{
		_values[key] = value;
		SaveIf(save);
	}

	public int GetInt(string key)
	{
		int value;
		// Failed parses leave 0: "abc", "" and a missing key all give 0.
		int.TryParse(GetString(key), out value);
		return value;
	}

	public void SetInt(string key, int value, bool save = true)
	{
		SetString(key, value.ToString(), save);
	}

	public long GetLong(string key)
	{
		long value;
		long.TryParse(GetString(key), out value);
		return value;
	}

	public void SetLong(string key, long value, bool save = true)
	{
		SetString(key, value.ToString(), save);
	}

	public bool GetBool(string key)
	{
		// Reads text written by Utils.ConvertToString in SetBool, so those two helpers must agree
		// on the text form.
		return XmlDataHelper.ParseBool(GetString(key));
	}

	public void SetBool(string key, bool value, bool save = true)
	{
		SetString(key, Utils.ConvertToString(value), save);
	}

	#endregion

	#region XML

	/// <summary>
	/// The save as XML: a &lt;userData&gt; root whose children are values, lists of &lt;i&gt;
	/// elements, and keyed elements whose key is an attribute (id, key or n).
	/// </summary>
	public string ToXMLString()
	{
		// Built fresh on every call, so the result reflects the state at that moment.
		XmlDocument doc = new XmlDocument();
		XmlNode root = doc.AppendChild(doc.CreateElement(rootNodeName));

		// Written for reference; LoadXML does not read it back.
		AppendValue(doc, root, "playerId", playerId);
		AppendValue(doc, root, "displayName", _displayName);
		AppendValue(doc, root, "facebookId", facebookId);
		AppendValue(doc, root, "gender", playerGender);
		AppendValue(doc, root, "timeStamp", _updateTimeStamp);
		AppendValue(doc, root, "lastPlayedVersion", lastPlayedGameVersion);
		AppendValue(doc, root, "launchGameTimes", launchGameTimes);

		AppendValue(doc, root, "hardCoin", hardCoin);
		AppendValue(doc, root, "softCoin", softCoin);
		AppendValue(doc, root, "friendPoint", FriendPoint);
		AppendValue(doc, root, "collectedEnergy", collectedEnergyCount);
		AppendValue(doc, root, "energyPackSmall", energyPackSmallCount);
		AppendValue(doc, root, "energyPackMid", energyPackMidCount);
		AppendValue(doc, root, "energyPackLarge", energyPackLargeCount);
		AppendValue(doc, root, "energyInfiniteStartTime", energyInfiniteStartTime);
		AppendValue(doc, root, "energyRewardStartTime", energyRewardStartTime);
		AppendValue(doc, root, "coinRewardStartTime", coinRewardStartTime);

		AppendValue(doc, root, "currentLevelSet", currentLevelSetName);
		// Written as the enum name and read back with Enum.TryParse, so renaming a mode loses the
		// saved value.
		AppendValue(doc, root, "currentLevelMode", currentLevelMode);
		AppendValue(doc, root, "continuousDieTimes", continuousDieTimes);
		// Booleans go through Utils.ConvertToString so XmlDataHelper.GetBoolFromChild can read
		// them.
		AppendValue(doc, root, "ninjaLevelsTutorialShowed", Utils.ConvertToString(isNinjaLevelsTutorialShowed));
		AppendValue(doc, root, "playLevelOneFirstCount", playLevelOneFirstCount);

		AppendValue(doc, root, "didSpendMoney", Utils.ConvertToString(didSpendMoney));
		AppendValue(doc, root, "startPackBuyCount", startPackBuyCount);
		AppendValue(doc, root, "refillEnergyFirstBuyCount", refillEnergyFirstBuyCount);
		AppendValue(doc, root, "saveMeFirstBuyCount", saveMeFirstBuyCount);
		AppendValue(doc, root, "saveMeOfferDismissCountAfterUse", saveMeOfferDismissCountAfterUse);
		AppendValue(doc, root, "saveMeRewardVideoDay", _saveMeRewardVideoDay);
		AppendValue(doc, root, "saveMeRewardVideoCount", _saveMeRewardVideoShowCount);
		AppendValue(doc, root, "energyRefillVideoDay", _energyRefillVideoDay);
		AppendValue(doc, root, "energyRefillVideoCount", _energyRefillVideoShowCount);
		AppendValue(doc, root, "levelRewardPopupHelperButtonShowCount", levelRewardPopupHelperButtonShowCount);
		AppendValue(doc, root, "bonusMissCountForReminder", bonusMissCountForReminder);
		AppendValue(doc, root, "bonusTouchReminderStartCountForNewBonuses", bonusTouchReminderStartCountForNewBonuses);

		// A null value makes an empty element that serves as a container.
		XmlNode itemsNode = AppendValue(doc, root, "items", null);
		foreach (KeyValuePair<string, InGameItem> pair in inGameItems)
		{
			XmlNode itemNode = AppendKeyed(doc, itemsNode, "item", "key", pair.Key, null);
			AppendValue(doc, itemNode, "count", pair.Value.count);
			AppendValue(doc, itemNode, "fillStartTime", pair.Value.fillStartTime);
		}

		XmlNode setsNode = AppendValue(doc, root, "levelSets", null);
		foreach (KeyValuePair<string, LevelSetProgress> pair in _levelSets)
		{
			LevelSetProgress levelSet = pair.Value;
			// The set id is written as an attribute and split back into name and mode by
			// Level.GetLevelSetNameAndMode when loading.
			XmlNode setNode = AppendKeyed(doc, setsNode, "set", "id", pair.Key, null);
			AppendValue(doc, setNode, "lastFinished", levelSet.lastFinishedLevel);
			AppendValue(doc, setNode, "justUnlocked", Utils.ConvertToString(levelSet.isCurrentLevelJustUnlocked));
			AppendValue(doc, setNode, "lastChest", levelSet.lastUnlockedChest);
			// Left out when null, so loading gives null back; a present but empty element would
			// load as "".
			if (levelSet.lastUnlockedRoadblockId != null)
			{
				AppendValue(doc, setNode, "lastRoadblock", levelSet.lastUnlockedRoadblockId);
			}
			XmlNode levelsNode = AppendValue(doc, setNode, "levels", null);
			for (int i = 0; i < levelSet.levels.Count; i++)
			{
				// The n attribute is informative only; loading rebuilds the list in document
				// order.
				XmlNode levelNode = AppendKeyed(doc, levelsNode, "level", "n", i + 1, null);
				AppendValue(doc, levelNode, "score", levelSet.levels[i].score);
				AppendValue(doc, levelNode, "stars", levelSet.levels[i].stars);
			}
			XmlNode failsNode = AppendValue(doc, setNode, "fails", null);
			foreach (KeyValuePair<int, int> fail in levelSet.failCounts)
			{
				// Here the count is the element text and the level number is the attribute.
				AppendKeyed(doc, failsNode, "level", "n", fail.Key, fail.Value);
			}
		}

		AppendList(doc, root, "roadblocks", _unlockedRoadblocks);
		XmlNode passesNode = AppendValue(doc, root, "roadblockPasses", null);
		foreach (KeyValuePair<string, List<string>> pair in _roadblockFriendPasses)
		{
			XmlNode passNode = AppendKeyed(doc, passesNode, "roadblock", "id", pair.Key, null);
			foreach (string friendId in pair.Value)
			{
				AppendValue(doc, passNode, "i", friendId);
			}
		}

		// Both lists go into one XML list; pre-boosters are told apart by the prefix when read
		// back.
		List<string> boosters = new List<string>();
		foreach (BoosterType type in unlockedBoosters)
		{
			boosters.Add(type.ToString());
		}
		foreach (BoosterType type in unlockedPreBoosters)
		{
			boosters.Add(preBossterPrefix + type);
		}
		AppendList(doc, root, "boosters", boosters);
		List<string> bonuses = new List<string>();
		foreach (BonusType type in unlockedBonuses)
		{
			bonuses.Add(type.ToString());
		}
		AppendList(doc, root, "bonuses", bonuses);
		AppendCounts(doc, root, "boosterUses", _boosterUseCounts);
		AppendCounts(doc, root, "bonusUses", _bonusUseCounts);
		AppendList(doc, root, "tutorials", _completedTutorials);
		AppendList(doc, root, "rewards", _collectedRewards);

		XmlNode timedNode = AppendValue(doc, root, "timedRewards", null);
		foreach (TimedRewardStatusData statusData in timedRewardsStatus)
		{
			XmlNode rewardNode = AppendKeyed(doc, timedNode, "reward", "id", statusData.id, null);
			AppendValue(doc, rewardNode, "status", statusData.status);
			AppendValue(doc, rewardNode, "startTime", statusData.startTime);
		}

		XmlNode eventsNode = AppendValue(doc, root, "specialEvents", null);
		foreach (SpecialEventUserData eventData in specialEvents)
		{
			// Each event writes its own node, which SpecialEventUserData reads back from its child
			// nodes.
			eventsNode.AppendChild(eventData.GetXMLNode(doc));
		}

		XmlNode offersNode = AppendValue(doc, root, "specialOffers", null);
		foreach (SpecialOfferData offer in specialOffers)
		{
			XmlNode offerNode = AppendKeyed(doc, offersNode, "offer", "id", offer.id, null);
			AppendValue(doc, offerNode, "number", offer.number);
			AppendValue(doc, offerNode, "duration", offer.duration);
			AppendValue(doc, offerNode, "endTime", offer.endTime);
			AppendValue(doc, offerNode, "status", offer.status);
		}

		XmlNode purchasesNode = AppendValue(doc, root, "purchases", null);
		foreach (DLPurchase purchase in _purchases)
		{
			purchasesNode.AppendChild(purchase.CreateNode(doc));
		}

		AppendCounts(doc, root, "vGoods", _vGoods);
		XmlNode segmentsNode = AppendValue(doc, root, "segments", null);
		foreach (KeyValuePair<string, string> pair in segments)
		{
			AppendKeyed(doc, segmentsNode, "segment", "key", pair.Key, pair.Value);
		}
		XmlNode valuesNode = AppendValue(doc, root, "values", null);
		foreach (KeyValuePair<string, string> pair in _values)
		{
			AppendKeyed(doc, valuesNode, "value", "key", pair.Key, pair.Value);
		}

		return doc.OuterXml;
	}

	/// <summary>
	/// Null gives an empty element; any other value is written as its ToString text, so enums are
	/// written by name.
	/// </summary>
	private static XmlNode AppendValue(XmlDocument doc, XmlNode parent, string name, object value)
	{
		XmlNode node = parent.AppendChild(doc.CreateElement(name));
		if (value != null)
		{
			node.InnerText = value.ToString();
		}
		return node;
	}

	private static XmlNode AppendKeyed(XmlDocument doc, XmlNode parent, string name, string keyName, object key, object value)
	{
		// Same as AppendValue with the key added as an attribute; the key must not be null.
		XmlElement node = (XmlElement)AppendValue(doc, parent, name, value);
		node.SetAttribute(keyName, key.ToString());
		return node;
	}

	private static void AppendList(XmlDocument doc, XmlNode parent, string name, List<string> values)
	{
		// Each entry becomes an <i> child holding the value as text.
		XmlNode listNode = AppendValue(doc, parent, name, null);
		foreach (string value in values)
		{
			AppendValue(doc, listNode, "i", value);
		}
	}

	/// <summary>
	/// Each pair becomes &lt;count key="..."&gt;n&lt;/count&gt;, the form GetCounts reads.
	/// </summary>
	private static void AppendCounts(XmlDocument doc, XmlNode parent, string name, Dictionary<string, int> counts)
	{
		XmlNode countsNode = AppendValue(doc, parent, name, null);
		foreach (KeyValuePair<string, int> pair in counts)
		{
			AppendKeyed(doc, countsNode, "count", "key", pair.Key, pair.Value);
		}
	}

	/// <summary>
	/// Reads the XML that ToXMLString writes; missing elements keep their defaults. Text that is
	/// not XML of that form is logged and leaves the player new.
	/// </summary>
	private void LoadXML(string xml)
	{
		XmlDocument doc = new XmlDocument();
		// With no resolver the parser fetches no external DTDs or entities named in the text.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(xml);
		}
		catch (XmlException e)
		{
			// Unparseable text leaves every field at its default.
			Debug.LogError("UserData XML Parse Error: " + e.Message);
			return;
		}
		// The path is relative to the document, so it matches only a root element with this name.
		XmlNode root = doc.SelectSingleNode(rootNodeName);
		if (root == null)
		{
			Debug.LogError("UserData XML has no " + rootNodeName);
			return;
		}
		try
		{
			LoadXML(root);
		}
		catch (Exception e)
		{
			// A read error stops loading at the failing element: fields read before it keep their
			// loaded values, and the rest keep their defaults.
			Debug.LogError("UserData XML Read Error: " + e.Message);
		}
	}

	private void LoadXML(XmlNode root)
	{
		facebookId = XmlDataHelper.GetStringFromChild(root, "facebookId");
		playerGender = XmlDataHelper.GetStringFromChild(root, "gender");
		_displayName = XmlDataHelper.GetStringFromChild(root, "displayName");
		_updateTimeStamp = GetLong(root, "timeStamp");
		string version = XmlDataHelper.GetStringFromChild(root, "lastPlayedVersion");
		// A null version is written as an empty element, so "" is mapped back to null here.
		lastPlayedGameVersion = string.IsNullOrEmpty(version) ? null : version;
		launchGameTimes = XmlDataHelper.GetIntFromChild(root, "launchGameTimes");

		_hardCoin = XmlDataHelper.GetIntFromChild(root, "hardCoin");
		_softCoin = XmlDataHelper.GetIntFromChild(root, "softCoin");
		FriendPoint = XmlDataHelper.GetIntFromChild(root, "friendPoint");
		collectedEnergyCount = XmlDataHelper.GetIntFromChild(root, "collectedEnergy");
		_energyPackSmallCount = XmlDataHelper.GetIntFromChild(root, "energyPackSmall");
		_energyPackMidCount = XmlDataHelper.GetIntFromChild(root, "energyPackMid");
		_energyPackLargeCount = XmlDataHelper.GetIntFromChild(root, "energyPackLarge");
		_energyInfiniteStartTime = GetLong(root, "energyInfiniteStartTime");
		_energyRewardStartTime = GetLong(root, "energyRewardStartTime");
		_coinRewardStartTime = GetLong(root, "coinRewardStartTime");

		string levelSetName = XmlDataHelper.GetStringFromChild(root, "currentLevelSet");
		// A missing or empty name keeps the main level set.
		if (!string.IsNullOrEmpty(levelSetName))
		{
			currentLevelSetName = levelSetName;
		}
		LevelMode levelMode;
		// An unknown or missing mode keeps Casual.
		if (Enum.TryParse(XmlDataHelper.GetStringFromChild(root, "currentLevelMode"), out levelMode))
		{
			currentLevelMode = levelMode;
		}
		_continuousDieTimes = XmlDataHelper.GetIntFromChild(root, "continuousDieTimes");
		isNinjaLevelsTutorialShowed = XmlDataHelper.GetBoolFromChild(root, "ninjaLevelsTutorialShowed");
		_playLevelOneFirstCount = XmlDataHelper.GetIntFromChild(root, "playLevelOneFirstCount");

		didSpendMoney = XmlDataHelper.GetBoolFromChild(root, "didSpendMoney");
		_startPackBuyCount = XmlDataHelper.GetIntFromChild(root, "startPackBuyCount");
		_refillEnergyFirstBuyCount = XmlDataHelper.GetIntFromChild(root, "refillEnergyFirstBuyCount");
		_saveMeFirstBuyCount = XmlDataHelper.GetIntFromChild(root, "saveMeFirstBuyCount");
		saveMeOfferDismissCountAfterUse = XmlDataHelper.GetIntFromChild(root, "saveMeOfferDismissCountAfterUse");
		_saveMeRewardVideoDay = GetLong(root, "saveMeRewardVideoDay");
		_saveMeRewardVideoShowCount = XmlDataHelper.GetIntFromChild(root, "saveMeRewardVideoCount");
		_energyRefillVideoDay = GetLong(root, "energyRefillVideoDay");
		_energyRefillVideoShowCount = XmlDataHelper.GetIntFromChild(root, "energyRefillVideoCount");
		levelRewardPopupHelperButtonShowCount = XmlDataHelper.GetIntFromChild(root, "levelRewardPopupHelperButtonShowCount");
		bonusMissCountForReminder = XmlDataHelper.GetIntFromChild(root, "bonusMissCountForReminder");
		bonusTouchReminderStartCountForNewBonuses = XmlDataHelper.GetIntFromChild(root, "bonusTouchReminderStartCountForNewBonuses");

		foreach (XmlNode itemNode in GetChildren(root, "items"))
		{
			// Items are created without settings, which InitInGameItems attaches later.
			inGameItems[GetAttribute(itemNode, "key")] = new InGameItem(XmlDataHelper.GetIntFromChild(itemNode, "count"), GetLong(itemNode, "fillStartTime"), null);
		}

		foreach (XmlNode setNode in GetChildren(root, "levelSets"))
		{
			string setName;
			LevelMode setMode;
			// Sets whose id cannot be split into name and mode are skipped.
			if (!Level.GetLevelSetNameAndMode(GetAttribute(setNode, "id"), out setName, out setMode))
			{
				continue;
			}
			// statusChanged stays false, so loading raises no level events.
			LevelSetProgress levelSet = GetLevelSet(setName, setMode, true);
			levelSet.lastFinishedLevel = XmlDataHelper.GetIntFromChild(setNode, "lastFinished");
			levelSet.isCurrentLevelJustUnlocked = XmlDataHelper.GetBoolFromChild(setNode, "justUnlocked");
			levelSet.lastUnlockedChest = XmlDataHelper.GetIntFromChild(setNode, "lastChest");
			XmlNode roadblockNode = setNode.SelectSingleNode("lastRoadblock");
			levelSet.lastUnlockedRoadblockId = roadblockNode == null ? null : roadblockNode.InnerText;
			// Levels are added in document order, so the nth <level> becomes level n whatever its
			// n attribute says.
			foreach (XmlNode levelNode in GetChildren(setNode, "levels"))
			{
				levelSet.levels.Add(new LevelProgressData(XmlDataHelper.GetIntFromChild(levelNode, "score"), XmlDataHelper.GetIntFromChild(levelNode, "stars")));
			}
			foreach (XmlNode failNode in GetChildren(setNode, "fails"))
			{
				// A non-number throws here and ends the load through the outer catch.
				levelSet.failCounts[int.Parse(GetAttribute(failNode, "n"))] = int.Parse(failNode.InnerText);
			}
		}

		_unlockedRoadblocks = GetList(root, "roadblocks");
		foreach (XmlNode passNode in GetChildren(root, "roadblockPasses"))
		{
			List<string> friends = new List<string>();
			// Every child node is taken as a friend id.
			foreach (XmlNode friendNode in passNode.ChildNodes)
			{
				friends.Add(friendNode.InnerText);
			}
			_roadblockFriendPasses[GetAttribute(passNode, "id")] = friends;
		}

		foreach (string name in GetList(root, "boosters"))
		{
			BoosterType type;
			// Example: "Pre_Rocket" goes to unlockedPreBoosters as Rocket, and "Rocket" goes to
			// unlockedBoosters.
			if (name.StartsWith(preBossterPrefix))
			{
				if (Enum.TryParse(name.Substring(preBossterPrefix.Length), out type))
				{
					unlockedPreBoosters.Add(type);
				}
			}
			else if (Enum.TryParse(name, out type))
			{
				unlockedBoosters.Add(type);
			}
		}
		foreach (string name in GetList(root, "bonuses"))
		{
			BonusType type;
			// Names that match no enum value are dropped.
			if (Enum.TryParse(name, out type))
			{
				unlockedBonuses.Add(type);
			}
		}
		_boosterUseCounts = GetCounts(root, "boosterUses");
		_bonusUseCounts = GetCounts(root, "bonusUses");
		_completedTutorials = GetList(root, "tutorials");
		_collectedRewards = GetList(root, "rewards");

		foreach (XmlNode rewardNode in GetChildren(root, "timedRewards"))
		{
			TimedRewardStatusData.TimedRewardStatus status;
			// An unknown status leaves the enum's default value.
			Enum.TryParse(XmlDataHelper.GetStringFromChild(rewardNode, "status"), out status);
			timedRewardsStatus.Add(new TimedRewardStatusData(GetAttribute(rewardNode, "id"), status, GetLong(rewardNode, "startTime")));
		}

		foreach (XmlNode eventNode in GetChildren(root, "specialEvents"))
		{
			// Each event is built from the child nodes of its element.
			specialEvents.Add(new SpecialEventUserData(eventNode.ChildNodes));
		}

		foreach (XmlNode offerNode in GetChildren(root, "specialOffers"))
		{
			specialOffers.Add(new SpecialOfferData(GetAttribute(offerNode, "id"), GetLong(offerNode, "number"), GetLong(offerNode, "duration"), GetLong(offerNode, "endTime"), SpecialOfferData.GetOfferStatus(XmlDataHelper.GetStringFromChild(offerNode, "status"))));
		}

		foreach (XmlNode purchaseNode in GetChildren(root, "purchases"))
		{
			_purchases.Add(new DLPurchase(purchaseNode));
		}

		_vGoods = GetCounts(root, "vGoods");
		foreach (XmlNode segmentNode in GetChildren(root, "segments"))
		{
			segments[GetAttribute(segmentNode, "key")] = segmentNode.InnerText;
		}
		foreach (XmlNode valueNode in GetChildren(root, "values"))
		{
			_values[GetAttribute(valueNode, "key")] = valueNode.InnerText;
		}
	}

	/// <summary>
	/// A missing or empty child gives 0; other text that is not a long throws.
	/// </summary>
	private static long GetLong(XmlNode node, string key)
	{
		string text = XmlDataHelper.GetStringFromChild(node, key);
		return string.IsNullOrEmpty(text) ? 0 : long.Parse(text);
	}

	private static string GetAttribute(XmlNode node, string name)
	{
		// A missing attribute gives "", so entries without a key are all stored under "".
		XmlAttribute attribute = node.Attributes[name];
		return attribute == null ? string.Empty : attribute.Value;
	}

	/// <summary>
	/// Only element nodes are kept from the list XmlDataHelper returns; when that list is null the
	/// result is empty, so callers can loop without null checks.
	/// </summary>
	private static IEnumerable<XmlNode> GetChildren(XmlNode node, string key)
	{
		List<XmlNode> children = new List<XmlNode>();
		XmlNodeList nodeList = XmlDataHelper.GetNodeListFromChild(node, key);
		if (nodeList != null)
		{
			foreach (XmlNode child in nodeList)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					children.Add(child);
				}
			}
		}
		return children;
	}

	/// <summary>
	/// The text of each element child, in document order.
	/// </summary>
	private static List<string> GetList(XmlNode node, string key)
	{
		List<string> values = new List<string>();
		foreach (XmlNode child in GetChildren(node, key))
		{
			values.Add(child.InnerText);
		}
		return values;
	}

	private static Dictionary<string, int> GetCounts(XmlNode node, string key)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (XmlNode child in GetChildren(node, key))
		{
			// When keys repeat, the last one wins; a non-integer text throws.
			counts[GetAttribute(child, "key")] = int.Parse(child.InnerText);
		}
		return counts;
	}

	#endregion
}
