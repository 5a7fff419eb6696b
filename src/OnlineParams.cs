/// <summary>
/// Reads remote parameters through Yodo1SDK.GetOnlineParams with local fallbacks, picks a settings
/// group for the publish channel, and merges the values into game settings XML. The lazily created
/// singleton's constructor runs LoadData. LoadData logs current values and fills dataVO from a
/// remote string, then PlayerPrefs, then a bundled default; it fills eventsVO from a remote string
/// or PlayerPrefs. ExtendsSettings lazily loads an XML resource and rewrites it from those value
/// objects, and UpdateMainSettings then copies selected values from it into a document the caller
/// passes in. IsChannelPayEnabled combines a switch with a cached list of closed channel codes.
/// </summary>
public class OnlineParams {
	public const string ONLINE_EVENT_SETTINGS_KEY = "EVENT_SET";

	public const string ONLINE_SETTINGS_KEY_HEADER = "SETTINGS_";

	/// <summary>
	/// GetString falls back to these values, keyed by enum name, only when the remote value is null
	/// or empty.
	/// </summary>
	private static global::System.Collections.Generic.Dictionary<string, string> onlineParamDefault = new global::System.Collections.Generic.Dictionary<string, string> {
		{
			OnlineKeys.Yodo1SDK_GMG.ToString(),
			"off"
		},
		{
			OnlineKeys.KT.ToString(),
			"off"
		},
		{
			OnlineKeys.Review.ToString(),
			"off"
		},
		{
			OnlineKeys.FullScreenAd.ToString(),
			"off"
		},
		{
			OnlineKeys.BannerAd.ToString(),
			"off"
		},
		{
			OnlineKeys.VideoAd_All.ToString(),
			"off"
		},
		{
			OnlineKeys.GMG_Show.ToString(),
			"off"
		},
		{
			OnlineKeys.Channel_Pay_Switch.ToString(),
			"off"
		},
		{
			OnlineKeys.Channel_Pay_Close_List.ToString(),
			"None"
		}
	};

	private const string GAME_SETTINGS_EXTENDS_PATH = "Data/GameSettingsExtends";

	/// <summary>
	/// SPLIT_ROOT separates channel groups in SETTINGS_SET, and SPLIT_SUB_2 separates the channel
	/// codes inside a group.
	/// </summary>
	private const char SPLIT_ROOT = ',';

	private const char SPLIT_SUB_1 = '|';

	private const char SPLIT_SUB_2 = '_';

	public static string DEBUG_CHANNEL_CODE = "360";

	public static string DEBUG_PAY_CLOSE_LIST = "BDOFFDK_BDYYZX_BDOFFTB_WANDOUJIA_SSSRF_SGSSJS_SG_SGSS_SGLLQ_SSYXDT";

	public static string DEBUG_PAY_SWITCH = "on";

	public static string DEBUG_SETTINGS_SET = "default_cu_ct_cmcc,360_wandoujia_xiaomi_BDOFF91_BDOFFDK_BDYYZX_BDOFFTB, TXYYB,  ABC, DEF, XYZ";

	private static global::System.Collections.Generic.Dictionary<string, string> debugSettings = new global::System.Collections.Generic.Dictionary<string, string> {
		{
			"SETTINGS_0",
			"1,1|1|1|1|1,3|LimitPack1|480|3|300|3_3_3|60|100|0|10|50|3|60_120_200_270_350_420_500_600_700|111_112_113_114_115_116_117_118_119,0_1|10_1|150_1|200_1|500_1|1200_1|6480_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,50_0_1|50_0_1|50_0_1|50_0_1|50_0_1|50_0_1|50_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"
		},
		{
			"SETTINGS_1",
			"1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"
		},
		{
			"SETTINGS_2",
			"1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"
		},
		{
			"SETTINGS_3",
			"1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"
		}
	};

	public static string TEST_CHANNEL_CODE = "vivo";

	private static global::System.Collections.Generic.Dictionary<string, string> paramDic;

	/// <summary>
	/// Filled by LoadSettingData during construction; UpdateExtendsSettings uses it only when its
	/// isReady is set.
	/// </summary>
	public OnlineParamsVO dataVO;

	public OnlineEventsVO eventsVO;

	private static OnlineParams instance;

	private global::System.Xml.XmlDocument extendsSettings;

	private static string specialEventSetting {
		get {
			string str = "weekly";
			string str2 = "1472824457";
			string str3 = "1472827385";
			string str4 = "9|100";
			string aSetting = str + "_" + str2 + "_" + str3 + "_" + str4 + ",";
			return aSetting;
		}
	}

	private static string setSpecialEventEndTime(long et) {
		string str = et.ToString();
		string str2 = "weekly";
		string str3 = "1472824457";
		string str4 = "3|10086";
		string aSetting = str2 + "_" + str3 + "_" + str + "_" + str4 + ",";
		return aSetting;
	}

	public OnlineParams() {
		this.Init();
	}

	/// <summary>
	/// The first read constructs the instance, which loads settings and event data at once, so that
	/// caller also pays for loading and logging.
	/// </summary>
	public static OnlineParams Instance {
		get {
			if (OnlineParams.instance == null) {
				OnlineParams.instance = new OnlineParams();
			}
			return OnlineParams.instance;
		}
	}

	/// <summary>
	/// Joins the header with the group index from GetSettingsID, for example "SETTINGS_1" when the
	/// channel sits in the second group.
	/// </summary>
	public static string GetOnlineSettingsKey() {
		string str = OnlineParams.ONLINE_SETTINGS_KEY_HEADER + OnlineParams.GetSettingsID();
		return str;
	}

	public static string GetOnlineEventSettingsKey() {
		string onlineEventKey = OnlineParams.ONLINE_EVENT_SETTINGS_KEY;
		return onlineEventKey;
	}

	/// <summary>
	/// Returns, as text, the index of the first comma-separated group whose underscore-separated
	/// codes contain the publish channel code. It returns "0" when SETTINGS_SET is empty or nothing
	/// matches. With "a_b,c_d" and channel "d" the result is "1". Codes are compared untrimmed, so
	/// spaces around a code stay part of it.
	/// </summary>
	public static string GetSettingsID() {
		int num = 0;
		string settingsSet = OnlineParams.GetString(OnlineKeys.SETTINGS_SET);
		if (string.IsNullOrEmpty(settingsSet)) {
			return num.ToString();
		}
		string channelCode = Yodo1SDK.publishChannelCode.ToString().ToLower();
		// As in GetChannelSettingsIDByCode, the set is lowercased here, so an upper-case
		// channel entry also matches.
		string[] groups = settingsSet.ToLower().Split(new char[] {
			OnlineParams.SPLIT_ROOT
		});
		if (groups != null && groups.Length > 0) {
			global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
			int i = 0;
			while (i < groups.Length) {
				string[] channels = groups[i].Split(new char[] {
					OnlineParams.SPLIT_SUB_2
				});
				list.Clear();
				list = new global::System.Collections.Generic.List<string>(channels);
				if (list.Contains(channelCode)) {
					return i.ToString();
				}
				i++;
			}
		}
		return num.ToString();
	}

	/// <summary>
	/// A non-empty remote value always wins; for a key missing from the default table the result
	/// can still be null or empty.
	/// </summary>
	public static string GetString(string key) {
		string text = Yodo1SDK.GetOnlineParams(key);
		if (string.IsNullOrEmpty(text) && OnlineParams.onlineParamDefault.ContainsKey(key)) {
			text = OnlineParams.onlineParamDefault[key];
		}
		return text;
	}

	public static string GetString(OnlineKeys keyName) {
		string key = keyName.ToString();
		return OnlineParams.GetString(key);
	}

	/// <summary>
	/// Empty text gives 0; any other text goes to Int32.Parse, which throws FormatException for
	/// values such as "off".
	/// </summary>
	public static int GetInt(OnlineKeys keyName) {
		string value = OnlineParams.GetString(keyName);
		if (!string.IsNullOrEmpty(value)) {
			return global::System.Int32.Parse(value);
		}
		return 0;
	}

	/// <summary>
	/// Case-insensitive: only "1", "true" and "on" are true; null, empty and anything else are
	/// false.
	/// </summary>
	public static bool GetBool(OnlineKeys keyName) {
		string str = (OnlineParams.GetString(keyName) ?? string.Empty).ToLower();
		if (!string.IsNullOrEmpty(str)) {
			switch (str) {
			case "1":
			case "true":
			case "on":
				return true;
			default:
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Reading Instance creates the singleton when needed, so this returns true whenever
	/// construction completes, and the first read runs LoadData.
	/// </summary>
	public static bool isAvailable {
		get {
			return !(OnlineParams.Instance == null);
		}
	}

	public static global::System.Xml.XmlDocument GameSettingsExtends {
		get {
			if (OnlineParams.isAvailable) {
				return OnlineParams.Instance.ExtendsSettings;
			}
			return null;
		}
	}

	public static void UpdateGameSettings(ref global::System.Xml.XmlDocument doc) {
		if (OnlineParams.isAvailable) {
			OnlineParams.Instance.UpdateMainSettings(ref doc);
		}
	}

	public void Init() {
		this.LoadData();
	}

	/// <summary>
	/// Logging comes first, so the log shows the raw remote or default values before any parsing
	/// happens.
	/// </summary>
	public void LoadData() {
		UnityEngine.Debug.Log(OnlineParams.LogString());
		this.LoadSettingData();
		this.LoadEventData();
	}

	/// <summary>
	/// Priority is the remote string under this channel's settings key, then the copy saved in
	/// PlayerPrefs, then the bundled default. Assigning Source, or a successful Load, parses the
	/// text and saves it back to PlayerPrefs. If all three fail, dataVO stays unparsed with isReady
	/// false.
	/// </summary>
	private void LoadSettingData() {
		this.dataVO = new OnlineParamsVO(string.Empty);
		string umengSettings = OnlineParams.GetUmengSettings();
		if (!string.IsNullOrEmpty(umengSettings)) {
			this.dataVO.Source = umengSettings;
			return;
		}
		if (this.dataVO.Load()) {
			return;
		}
		if (this.dataVO.UseDefault()) {
			return;
		}
	}

	/// <summary>
	/// Events have no bundled default, so without remote or saved text eventsVO stays unready and
	/// UpdateExtendsSettings skips it.
	/// </summary>
	private void LoadEventData() {
		this.eventsVO = new OnlineEventsVO(string.Empty);
		string umengEventSettings = OnlineParams.GetUmengEventSettings();
		if (!string.IsNullOrEmpty(umengEventSettings)) {
			this.eventsVO.Source = umengEventSettings;
			return;
		}
		if (this.eventsVO.Load()) {
			UnityEngine.Debug.Log("Online Event Params >>> #2 Use local data!!");
			return;
		}
	}

	/// <summary>
	/// Builds a banner-wrapped listing of selected keys; each value is read through GetString, so
	/// it queries Yodo1SDK.GetOnlineParams once per key.
	/// </summary>
	public static string LogString() {
		string newline = "\n";
		string log = string.Empty;
		log = log + "**********************************************************" + newline;
		log = log + "*                   YODO1 Params Start                   *" + newline;
		log = log + "**********************************************************" + newline + newline;
		log = log + "Channel_Pay_Switch: " + OnlineParams.GetString(OnlineKeys.Channel_Pay_Switch) + newline;
		log = log + "Channel_Pay_Close_List: " + OnlineParams.GetString(OnlineKeys.Channel_Pay_Close_List) + newline;
		log = log + "Start_Pack_Show: " + OnlineParams.GetString(OnlineKeys.Start_Pack_Show) + newline;
		log = log + "SETTINGS_SET: " + OnlineParams.GetString(OnlineKeys.SETTINGS_SET) + newline;
		log = log + "SETTINGS_0: " + OnlineParams.GetString("SETTINGS_0") + newline;
		log = log + "SETTINGS_1: " + OnlineParams.GetString("SETTINGS_1") + newline;
		log = log + newline + newline;
		log += "**********************************************************\n";
		log += "*                   YODO1 Params END                     *\n";
		log += "**********************************************************\n\n";
		return log;
	}

	public static string GetUmengSettings() {
		string onlineSettingsKey = OnlineParams.GetOnlineSettingsKey();
		string @string = OnlineParams.GetString(onlineSettingsKey);
		return @string;
	}

	public static string GetUmengEventSettings() {
		string onlineEventSettingsKey = OnlineParams.GetOnlineEventSettingsKey();
		string @string = OnlineParams.GetString(onlineEventSettingsKey);
		return @string;
	}

	/// <summary>
	/// Differs from GetSettingsID: an empty set or a single group gives 0, and exactly two groups
	/// give 1 whatever the code. Three or more groups give the first matching group index, or 1
	/// when none matches. With "a,b_c,d", code "a" gives 0, "d" gives 2 and "x" gives 1.
	/// </summary>
	private static int GetChannelSettingsIDByCode(string channelCode) {
		int settingsId = 0;
		string settingsSet = OnlineParams.GetString(OnlineKeys.SETTINGS_SET);
		if (string.IsNullOrEmpty(settingsSet)) {
			return settingsId;
		}
		string code = channelCode.ToLower();
		string[] groups = settingsSet.ToLower().Split(new char[] {
			OnlineParams.SPLIT_ROOT
		});
		if (groups != null && groups.Length > 1) {
			settingsId = 1;
			if (groups.Length == 2) {
				return settingsId;
			}
			global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
			int i = 0;
			while (i < groups.Length) {
				string[] channels = groups[i].Split(new char[] {
					OnlineParams.SPLIT_SUB_2
				});
				list.Clear();
				list = new global::System.Collections.Generic.List<string>(channels);
				if (list.Contains(code)) {
					return i;
				}
				i++;
			}
		}
		return settingsId;
	}

	/// <summary>
	/// Loaded on first read; if the resource is absent or empty the field stays null, and every
	/// later read tries again.
	/// </summary>
	public global::System.Xml.XmlDocument ExtendsSettings {
		get {
			if (this.extendsSettings == null) {
				this.LoadExtendsSettings();
			}
			return this.extendsSettings;
		}
	}

	public void LoadExtendsSettings() {
		UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(OnlineParams.GAME_SETTINGS_EXTENDS_PATH);
		if (textAsset != null && !string.IsNullOrEmpty(textAsset.text)) {
			this.extendsSettings = new global::System.Xml.XmlDocument();
			// A null XmlResolver stops LoadXml from fetching external entities or DTDs.
			this.extendsSettings.XmlResolver = null;
			this.extendsSettings.LoadXml(textAsset.text);
			// The bundled XML is rewritten from dataVO and eventsVO before any caller reads it,
			// which relies on LoadData having run in the constructor.
			this.UpdateExtendsSettings(ref this.extendsSettings);
		}
	}

	/// <summary>
	/// Copies values from the already rewritten extends document into the caller's document; a
	/// missing basicSettings element yields null from the list indexer and is skipped.
	/// </summary>
	public void UpdateMainSettings(ref global::System.Xml.XmlDocument doc) {
		global::System.Xml.XmlNode xmlNode = doc.GetElementsByTagName("basicSettings")[0];
		if (xmlNode != null) {
			this.UpdateBasicSettings(xmlNode);
		}
		global::System.Xml.XmlNodeList childNodes = doc.GetElementsByTagName("inGameItems")[0].ChildNodes;
		if (childNodes != null) {
			this.UpdateInGameItemSettings(childNodes);
		}
	}

	private void UpdateBasicSettings(global::System.Xml.XmlNode node) {
		if (node != null && this.ExtendsSettings != null) {
			// Only levelCompleteReward and energyUnit are taken from the extends document's
			// basicSettings.
			global::System.Xml.XmlNode xmlNode = this.ExtendsSettings.GetElementsByTagName("basicSettings")[0];
			XmlDataHelper.SetNodeValueByPath(node, "levelCompleteReward", XmlDataHelper.GetStringFromChild(xmlNode, "levelCompleteReward"));
			XmlDataHelper.SetNodeValueByPath(node, "energyUnit", XmlDataHelper.GetStringFromChild(xmlNode, "energyUnit"));
		}
	}

	private void UpdateInGameItemSettings(global::System.Xml.XmlNodeList nodeList) {
		// Only child nodes whose key attribute is exactly "Energy" are changed.
		foreach (global::System.Xml.XmlNode node in nodeList) {
			if (OnlineParams.IsKeyNode("Energy", node)) {
				this.UpdateEngergySettings(node);
			}
		}
	}

	private void UpdateEngergySettings(global::System.Xml.XmlNode node) {
		// energyMaxAmount feeds four paths: the normal item count, the auto-fill cap, the first
		// start amount and the maximum.
		global::System.Xml.XmlNode xmlNode = OnlineParams.GameSettingsExtends.GetElementsByTagName("basicSettings")[0];
		string refillCost = XmlDataHelper.GetStringFromChild(xmlNode, "unitEnergyRefillCost");
		string maxAmount = XmlDataHelper.GetStringFromChild(xmlNode, "energyMaxAmount");
		string gainTime = XmlDataHelper.GetStringFromChild(xmlNode, "energyGainTime");
		string energyUnit = XmlDataHelper.GetStringFromChild(xmlNode, "energyUnit");
		OnlineParams.SetNodeValueByPath(node, "cost/normal/amount", refillCost);
		OnlineParams.SetNodeValueByPath(node, "cost/normal/itemCount", maxAmount);
		OnlineParams.SetNodeValueByPath(node, "cost/time/amount", gainTime);
		OnlineParams.SetNodeValueByPath(node, "cost/time/itemCount", energyUnit);
		OnlineParams.SetNodeValueByPath(node, "cost/time/maxAutoFillAmount", maxAmount);
		OnlineParams.SetNodeValueByPath(node, "settings/firstStartAmount", maxAmount);
		OnlineParams.SetNodeValueByPath(node, "settings/maxAmount", maxAmount);
	}

	/// <summary>
	/// Each value object is applied only once it has parsed. Both roadblock objects receive the
	/// same roadBlock children, one writing stars and the other friendPoints.
	/// </summary>
	public void UpdateExtendsSettings(ref global::System.Xml.XmlDocument doc) {
		if (this.dataVO != null && this.dataVO.isReady) {
			this.dataVO.switchParams.UpdateNode(doc.GetElementsByTagName("switch")[0]);
			this.dataVO.basicParams.UpdateNode(doc.GetElementsByTagName("basicSettings")[0]);
			this.dataVO.shopPropParams.UpdateNode(doc.GetElementsByTagName("shopProp")[0]);
			this.dataVO.preBoosterParams.UpdateNode(doc.GetElementsByTagName("preBooster")[0]);
			global::System.Xml.XmlNodeList roadblockNodes = doc.GetElementsByTagName("roadBlock")[0].ChildNodes;
			this.dataVO.roadblockStarsParams.UpdateNodeList(roadblockNodes);
			this.dataVO.roadblockFriendPointsParams.UpdateNodeList(roadblockNodes);
			int num = 0;
			// num ends at 1, so only the quickItem_1 and hardCoin_1 children under each parent are
			// updated.
			num = 1;
			global::System.Xml.XmlNodeList quickItemNodes = doc.GetElementsByTagName("quickItem")[0].SelectNodes("quickItem_" + num);
			this.dataVO.quickItemParams.UpdateNodeList(quickItemNodes);
			global::System.Xml.XmlNodeList hardCoinNodes = doc.GetElementsByTagName("hardCoin")[0].SelectNodes("hardCoin_" + num);
			this.dataVO.hardCoinParams.UpdateNodeList(hardCoinNodes);
		}
		if (this.eventsVO != null && this.eventsVO.isReady) {
			global::System.Xml.XmlNodeList eventNodes = doc.GetElementsByTagName("specialEvent")[0].ChildNodes;
			this.eventsVO.specialEventParams.UpdateNodeList(eventNodes);
			// The absolute path starts at the root element gameSettingsExtends.
			global::System.Xml.XmlNode xmlNode = doc.SelectSingleNode("gameSettingsExtends/MapReward/LevelReward");
			global::System.Xml.XmlNodeList eventRewardNodes = xmlNode.SelectNodes("SpecialEventReward");
			this.eventsVO.specialEventParams.UpdateNodeReward(eventRewardNodes, "EventComplete_Weekly_3_Casual");
		}
	}

	private static bool IsKeyNode(string key, global::System.Xml.XmlNode node) {
		// Compared case-sensitively; a node without a key attribute never matches.
		global::System.Xml.XmlNode xmlNode = node.Attributes.GetNamedItem("key");
		return xmlNode != null && xmlNode.Value == key;
	}

	private static bool SetNodeValueByPath(global::System.Xml.XmlNode rootNode, string path, object value) {
		return XmlDataHelper.SetNodeValueByPath(rootNode, path, value);
	}

	/// <summary>
	/// Built once, on the first IsChannelPayEnabled read with the switch on, and never rebuilt, so
	/// later remote changes to the close list are not seen.
	/// </summary>
	private static global::System.Collections.Generic.List<string> channelPayCloseList = null;

	/// <summary>
	/// False when the switch is off; otherwise true unless the lowercased channel key is in the
	/// close list. An empty list becomes "None", lowercased to "none", so with the default only a
	/// channel key of "none" would be blocked.
	/// </summary>
	public static bool IsChannelPayEnabled {
		get {
			if (!OnlineParams.GetBool(OnlineKeys.Channel_Pay_Switch)) {
				return false;
			}
			if (OnlineParams.channelPayCloseList == null) {
				string text = OnlineParams.GetString(OnlineKeys.Channel_Pay_Close_List);
				if (string.IsNullOrEmpty(text)) {
					text = "None";
				}
				string[] array = text.ToLower().Split(new char[] {
					BaseOnlineParams.SubSpliter_2
				});
				OnlineParams.channelPayCloseList = new global::System.Collections.Generic.List<string>(array);
			}
			return !OnlineParams.channelPayCloseList.Contains(Yodo1SDK.ChannelCodeKey.ToLower());
		}
	}
}
