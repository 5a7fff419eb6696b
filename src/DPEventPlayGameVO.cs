using UnityEngine;
using Ixtefen;

/// <summary>
/// Per-level play statistics. The counters are cleared by the Empty methods, and the starting
/// values are captured by SetStartGameArg.
/// </summary>
public class DPEventPlayGameVO
{
	//启动游戏时，记录下用户等级	“DPLUS
	public int startCount;
	//能量-启动游戏时，记录下用户等级	“DPLUS
	public int energy;
	//软通-启动游戏时，记录下用户等级	“DPLUS
	public int softcoin;
	//硬通-启动游戏时，记录下用户等级	“DPLUS
	public int hardcoin;

	//关卡模式	Casual	String		游戏开始时	Data Example：“Casual”或”SpecialEvent”
	public string start_gameModel = LevelMode.Casual.ToString();
	//炸弹bool	Boolean		游戏开始时	Data Example：“炸弹有没有被使用过？true”
	public bool booster_bomb;
	//闪电bool	Boolean		游戏开始时	Data Example：“闪电有没有被使用过？false”
	public bool booster_thunderbolt;
	//强力一击	Boolean		游戏开始时	Data Example：“强力一击有没有被使用过？false”
	public bool booster_powerslash;
	//护盾bool	Boolean		游戏开始时	Data Example：“护盾有没有被使用过？true”
	public bool booster_sheild;
	//青竹令bool	Boolean		游戏开始时	Data Example：“青竹令有没有被使用过？false”
	public bool booster_bamboo;
	//斩仙剑bool	Boolean		游戏开始时	Data Example：“斩仙剑有没有被使用过？false”
	public bool booster_slash;
	//焦拳bool	Boolean		游戏开始时	Data Example：“焦拳有没有被使用过？false”
	public bool boss_atk_1;
	//光枪bool	Boolean		游戏开始时	Data Example：“光枪有没有被使用过？true”
	public bool boss_atk_2;
	//电锯bool	Boolean		游戏开始时	Data Example：“电锯有没有被使用过？false”
	public bool boss_atk_3;

	//使用胜多余道具游戏总场次	Int64			游戏开始时	
	public int game_count;
	//护盾在这关的使用次数	Int64			游戏开始时
	public int use_sheild;
	//炸弹在这关的使用次数	Int64			游戏开始时
	public int use_bomb;
	//闪电在这关的使用次数	Int64			游戏开始时
	public int use_thunderbolt;
	//强力一击在这关的使用次数	Int64			游戏开始时
	public int use_powerslash;
	//斩仙剑在这关的使用次数	Int64			游戏开始时
	public int use_dragonbreath;
	//护盾在这关的购买次数	Int64			游戏开始时
	public int buy_sheild;
	//炸弹在这关的购买次数	Int64			游戏开始时
	public int buy_bomb;
	//闪电在这关的购买次数	Int64			游戏开始时
	public int buy_thunderbolt;
	//强力一击再这关的购买次数	Int64			游戏开始时
	public int buy_powerslash;
	//斩仙剑在这关的购买次数	Int64			游戏开始时
	public int buy_dragonbreath;
	//本关总共弹出带钻石原石的次数	Int64			游戏开始时	Data Example：“300”
	public int saveme_show;
	//本关总共弹出带钻石原石的，并且用户选择视频观看的次数	Int64			游戏开始时	Data Example：“300”
	public int saveme_ad;
	//本关总共弹出带钻石原石的，并且用户点击使用软通支付的次数	Int64			游戏开始时	Data Example：“300”
	public int saveme_coin;
	//本关总共弹出带钻石原石的，并且用户点击取消的次数	Int64			游戏开始时	Data Example：“300”
	public int saveme_cancel;
	//进入本关的总次数	Int64			游戏开始时	Data Example：“300”
	public int finish_count;
	//本关总共获得的软通数	Int64			完成游戏时“（开始游戏模型的获得数额-完成游戏模型的获得数额）
	public int get_softcoin;
	//本关总共获得的星数	Int64			完成游戏时	
	public int get_star;
	//本关总共获得的分数	Int64			完成游戏时		
	public int get_score;
	//本关总共点击轻触退出回到主界面的次数	Int64			游戏开始时	
	public int retry;
	//本关总共的轻触的砍的次数？挥刀次数！	Int64			游戏开始时	
	public int slash;

	//本关游戏时间	Int32			完成游戏时	
	public int time_play
	{
		// Elapsed seconds since time_play_start, using GMT time from Ixtefen.Utils.
		get{
			// Convert.ToInt32 throws OverflowException if the difference does not fit in an int.
			return System.Convert.ToInt32(Ixtefen.Utils.GetGMTInSeconds() - time_play_start);
		}
	}
	//本关游戏开始时间
	public long time_play_start = 0;

	//momo唯一TrackingID，红点追踪是否为重复玩家数据
	private static string _momoTrackingIdKey = "MOMO_TRACKING_ID_KEY_GAME_PLAY";
	/// <summary>
	/// Holds the last string built by momoTracking. It is rebuilt on every read.
	/// </summary>
	private static string _momoTracking = string.Empty;

	/// <summary>
	/// 设置每场游戏开始时，记录下用户等级、能量、软通、硬通的数值，并实时保存；
	/// </summary>
	public void SetStartGameArg ()
	{
		//能量
		energy = DataManager.Instance.energyItem.count;
		//软通
		softcoin = DataManager.Instance.softCoin;
		//硬通
		hardcoin = DataManager.Instance.hardCoin;
		//关卡模式
		start_gameModel = DataManager.Instance.currentLevelMode.ToString ();

		// Any level set other than "Main" overrides the current level mode and is reported as
		// SpecialEvent.
		string currentLevelName = DataManager.Instance.currentLevelSetName;
		if (currentLevelName != "Main") {
			start_gameModel = DPGameModel.SpecialEvent.ToString ();
		}
	}

	/// <summary>
	/// 设置每次游戏客户端杀进程或者杀后台
	/// </summary>
	public void EmptyPlayGameAllEventArg ()
	{
		//情况所有道具相关的事件参数
		EmptyPlayGameUseQuickItemArg ();
		// EmptyPlayGameBoosterBuyArg is not part of this reset, so the booster flags keep their
		// values.
		EmptyPlayGameBuyQuickItemArg ();
		EmptyPlayGameOtherArg ();
	}

	/// <summary>
	/// 设置每次游戏中炸弹，闪电，强力一击，护盾，青竹令，斩仙剑 是否被使用过
	/// </summary>
	public void EmptyPlayGameBoosterBuyArg ()
	{
		booster_bomb = false;
		booster_thunderbolt = false;
		booster_powerslash = false;
		booster_sheild = false;
		booster_bamboo = false;
		booster_slash = false;
		boss_atk_1 = false;
		boss_atk_2 = false;
		boss_atk_3 = false;
	}

	/// <summary>
	/// The soft coins gained in this level are the current balance minus the balance recorded by
	/// SetStartGameArg. Calling this before SetStartGameArg has set softcoin gives the wrong delta.
	/// </summary>
	public void SetFinishEnergyAndCoinArgSetting ()
	{
		//获得的上次数额
		get_softcoin = DataManager.Instance.softCoin - softcoin;
	}
	/// <summary>
	/// 设置每次游戏中使用自动 护盾，炸弹，闪电，天龙吼，强力一击 的次数
	/// </summary>
	public void EmptyPlayGameUseQuickItemArg ()
	{
		use_sheild = 0;
		use_bomb = 0;
		use_thunderbolt = 0;
		use_powerslash = 0;
		use_dragonbreath = 0;
	}
	/// <summary>
	/// 设置每次游戏中购买自动 护盾，炸弹，闪电，天龙吼，强力一击 的次数
	/// </summary>
	public void EmptyPlayGameBuyQuickItemArg ()
	{
		buy_sheild = 0;
		buy_bomb = 0;
		buy_thunderbolt = 0;
		buy_powerslash = 0;
		buy_dragonbreath = 0;
	}

	public void EmptyPlayGameOtherArg () {
		saveme_show = 0;
		saveme_ad = 0;
		saveme_coin = 0;
		saveme_cancel = 0;
		slash = 0;

		//本关总共获得的软通数
		get_softcoin = 0;
		//本关总共获得的星数
		get_star = 0;
		//本关总共获得的分数
		get_score = 0;
		//本关游戏开始时间
		time_play_start = 0;
	}

	/// <summary>
	/// Counter for the tracking ID, stored in PlayerPrefs. A missing key is created as 0 on read.
	/// </summary>
	static int _momoTrackingId {
		get {
			if (!PlayerPrefs.HasKey(_momoTrackingIdKey)) {
				PlayerPrefs.SetInt (_momoTrackingIdKey, 0);
			}
			return PlayerPrefs.GetInt (_momoTrackingIdKey);
		}
		set {
			// When the key is absent, the setter writes 0 and ignores value.
			if (!PlayerPrefs.HasKey (_momoTrackingIdKey)) {
				PlayerPrefs.SetInt (_momoTrackingIdKey, 0);
			} else {
				PlayerPrefs.SetInt (_momoTrackingIdKey, value);
			}
		}
	}

	public static string momoTracking {
		get {
			// The format is "[counter]_deviceID", for example "[2]_abc".
			_momoTracking = "[" + _momoTrackingId.ToString () + "]_" + DPlusHelper.deviceID;
			return  _momoTracking;
		}
	}

	/// <summary>
	/// 自身ID累增
	/// </summary>
	public static void UpdateMomoTracking () {
		// A read followed by a write through the property. The first increment on a fresh install
		// only creates the key with 0.
		_momoTrackingId++;
	}
}
