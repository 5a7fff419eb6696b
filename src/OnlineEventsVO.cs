/// <summary>
/// Parses online event settings from delimited text. BaseOnlineParams splits text at a level (0
/// ',', 1 '|', 2 '_', any other ',') and reads fields with lenient getters that give empty, 0,
/// false or null. OnlineEventsVO parses its raw text into SpecialEventParams, saves it to
/// PlayerPrefs and can load it back. SpecialEventParams splits the text on ',' into events, each
/// split on '_' into id, start, end and reward, and writes them by index into XML nodes with an
/// active flag.
/// </summary>
public class BaseOnlineParams {
	public const char RootSpliter = ',';

	public const char SubSpliter_1 = '|';

	public const char SubSpliter_2 = '_';

	public string source;

	protected System.Xml.XmlNode keyNode;

	protected string[] raws;

	/// <summary>
	/// Parse is virtual, so a subclass's override runs here and picks its own split level.
	/// </summary>
	public BaseOnlineParams(string raw) {
		this.Parse(raw, 1);
	}

	protected virtual void Parse(string raw, int level = 1) {
		this.raws = BaseOnlineParams.SplitString(raw, level);
	}

	public static char GetSpliter(int level) {
		switch (level) {
		case 0:
			return BaseOnlineParams.RootSpliter;
		case 1:
			return BaseOnlineParams.SubSpliter_1;
		case 2:
			return BaseOnlineParams.SubSpliter_2;
		default:
			return BaseOnlineParams.RootSpliter;
		}
	}

	public static string[] SplitString(string raw, int level = 1) {
		// Empty text gives one empty element.
		return raw.Split(new char[] {
			BaseOnlineParams.GetSpliter(level)
		});
	}

	protected virtual string GetSubString(string[] raw, int index) {
		string result = string.Empty;
		// An index past the end reads as an empty string.
		if (index < raw.Length) {
			result = raw[index];
		}
		return result;
	}

	protected virtual int GetSubInt(string[] raw, int index) {
		string str = this.GetSubString(raw, index);
		return BaseOnlineParams.GetInt(str);
	}

	protected virtual bool GetSubBool(string[] raw, int index) {
		string str = this.GetSubString(raw, index).ToLower();
		return BaseOnlineParams.GetBool(str);
	}

	protected virtual int[] GetSubIntArray(string[] raw, int index, char spliter = BaseOnlineParams.SubSpliter_2) {
		string str = this.GetSubString(raw, index);
		return BaseOnlineParams.GetIntArray(str, spliter);
	}

	public static int GetInt(string str) {
		int result = 0;
		// Text that does not parse gives 0.
		int.TryParse(str, out result);
		return result;
	}

	public static bool GetBool(string str) {
		// Only "1" or "true" in any case count as true.
		return System.String.Equals(str, "1") || System.String.Equals(str.ToLower(), "true");
	}

	public static int[] GetIntArray(string str, char spliter = BaseOnlineParams.SubSpliter_2) {
		int[] result = null;
		// Null or empty text gives null, not an empty array; "3_x_5" gives [3, 0, 5].
		if (!string.IsNullOrEmpty(str)) {
			string[] parts = str.Split(new char[] {
				spliter
			});
			int i = 0;
			int count = parts.Length;
			if (count > 0) {
				result = new int[count];
				while (i < count) {
					result[i] = BaseOnlineParams.GetInt(parts[i]);
					i++;
				}
			}
		}
		return result;
	}

	public static int BoolToInt(bool value) {
		if (value) {
			return 1;
		}
		return 0;
	}

	public virtual void UpdateNode(System.Xml.XmlNode node) {
		this.keyNode = node;
	}

	public bool SetNodeValue(string path, object value) {
		// False when no node has been set through UpdateNode.
		return !(this.keyNode == null) && this.SetNodeValue(this.keyNode, path, value);
	}

	public bool SetNodeValue(System.Xml.XmlNode node, string path, object value) {
		return XmlDataHelper.SetNodeValueByPath(node, path, value);
	}
}
/// <summary>
/// Holds the event text and keeps it in PlayerPrefs under KEY_LOCAL_DATA; isReady turns true once a
/// parse succeeds.
/// </summary>
public class OnlineEventsVO {
	public const string KEY_LOCAL_DATA = "islash_cn_event_local";

	private string source;

	public bool isReady;

	public OnlineEventsVO.SpecialEventParams specialEventParams;

	public OnlineEventsVO(string raw = "") {
		if (!string.IsNullOrEmpty(raw)) {
			this.Source = raw;
		}
	}

	public string Source {
		get {
			return this.source;
		}
		set {
			this.source = value;
			this.Parse(this.source);
		}
	}

	public void Parse(string raw) {
		if (string.IsNullOrEmpty(raw)) {
			// Empty text leaves the earlier events, source and isReady as they were.
			UnityEngine.Debug.LogError(">>>OnlineEventsVO Raw data is NULL!!");
			return;
		}
		this.source = raw;
		// The whole text is passed on; SpecialEventParams splits it into events on ','.
		this.specialEventParams = new OnlineEventsVO.SpecialEventParams(raw);
		// Each successful parse saves, so Load writes the same text back again.
		this.Save();
		this.isReady = true;
	}

	public bool Load() {
		string savedSource = UnityEngine.PlayerPrefs.GetString(OnlineEventsVO.KEY_LOCAL_DATA);
		if (string.IsNullOrEmpty(savedSource)) {
			return false;
		}
		this.Source = savedSource;
		return true;
	}

	public bool Save() {
		if (string.IsNullOrEmpty(this.source)) {
			return false;
		}
		UnityEngine.PlayerPrefs.SetString(OnlineEventsVO.KEY_LOCAL_DATA, this.source);
		UnityEngine.PlayerPrefs.Save();
		return true;
	}

	public static void ClearLocalData() {
		UnityEngine.PlayerPrefs.DeleteKey(OnlineEventsVO.KEY_LOCAL_DATA);
	}

	public class SpecialEventParams : BaseOnlineParams {
		private OnlineEventsVO.SpecialEventParams.SpecialEventSettings[] settings;

		public SpecialEventParams(string raw) : base(raw) {
		}

		protected override void Parse(string raw, int level = 0) {
			// The level is forced to 0, so events are split on ',' whatever the caller passed.
			level = 0;
			base.Parse(raw, level);
			int count = this.raws.Length;
			this.settings = new OnlineEventsVO.SpecialEventParams.SpecialEventSettings[count];
			for (int i = 0; i < count; i++) {
				// An empty event keeps the default slot: null id, zero times and null reward.
				if (!string.IsNullOrEmpty(this.raws[i])) {
					this.settings[i] = new OnlineEventsVO.SpecialEventParams.SpecialEventSettings(this.raws[i]);
				}
			}
		}

		public void UpdateNodeList(System.Xml.XmlNodeList nodeList) {
			if (nodeList == null || this.settings == null) {
				return;
			}
			// Events and nodes are paired by index; only the first min(events, nodes) are written.
			int count = UnityEngine.Mathf.Min(this.settings.Length, nodeList.Count);
			for (int i = 0; i < count; i++) {
				System.Xml.XmlNode xmlNode = nodeList[i];
				// The times go into the node's "data" child, the id, reward and active flag into
				// the node itself.
				System.Xml.XmlNode childNode = XmlDataHelper.GetChildNode(xmlNode, "data");
				base.SetNodeValue(xmlNode, "id", this.settings[i].eventId);
				base.SetNodeValue(xmlNode, "rewardCoin", this.settings[i].rewardCoin);
				this.SetSpecialEventActive(xmlNode, this.settings[i]);
				base.SetNodeValue(childNode, "st", this.settings[i].startTime);
				base.SetNodeValue(childNode, "et", this.settings[i].endTime);
			}
		}

		public void UpdateNodeReward(System.Xml.XmlNodeList nodeList, string rewardId) {
			if (nodeList == null || this.settings == null) {
				return;
			}
			int count = UnityEngine.Mathf.Min(this.settings.Length, nodeList.Count);
			for (int i = 0; i < count; i++) {
				System.Xml.XmlNode xmlNode = nodeList[i];
				// The reward is written only to the node whose "id" text equals rewardId, using
				// the event at that same index.
				string id = xmlNode.SelectSingleNode("id").InnerText;
				string rewardCoin = this.settings[i].rewardCoin;
				if (id == rewardId) {
					base.SetNodeValue(xmlNode, "rewards", rewardCoin);
				}
			}
		}

		private void SetSpecialEventActive(System.Xml.XmlNode node, OnlineEventsVO.SpecialEventParams.SpecialEventSettings setting) {
			int value = this.SpecialEventActiveWithStartTime(setting.startTime, setting.endTime);
			base.SetNodeValue(node, "active", value);
		}

		private int SpecialEventActiveWithStartTime(long startTime, long endTime) {
			// Example: start 100 and end 200 give 1 while the current timestamp is below 200, and
			// 0 from 200 on; start 200 and end 100 give 0. The start time is not compared with
			// now.
			if (startTime >= endTime) {
				return 0;
			}
			int year = global::System.DateTime.Now.Year;
			int month = global::System.DateTime.Now.Month;
			int day = global::System.DateTime.Now.Day;
			int hour = global::System.DateTime.Now.Hour;
			int minute = global::System.DateTime.Now.Minute;
			int second = global::System.DateTime.Now.Second;
			// Rebuilt from the current local time without fractions of a second before it is
			// turned into a timestamp.
			global::System.DateTime t = new global::System.DateTime(year, month, day, hour, minute, second);
			long timeStampInSeconds = Ixtefen.Utils.GetTimeStampInSeconds(t);
			if (timeStampInSeconds >= endTime) {
				return 0;
			}
			return 1;
		}

		private struct SpecialEventSettings {
			public string eventId;

			public long startTime;

			public long endTime;

			public string rewardCoin;

			public SpecialEventSettings(string raw) {
				// Example: "e1_100_200_10|20" gives id "e1", start 100, end 200 and reward
				// "10,20". With fewer than four parts the indexing throws, and a time that is not
				// a number makes Convert.ToInt64 throw.
				string[] parts = BaseOnlineParams.SplitString(raw, 2);
				this.eventId = parts[0];
				this.startTime = global::System.Convert.ToInt64(parts[1]);
				this.endTime = global::System.Convert.ToInt64(parts[2]);
				this.rewardCoin = parts[3].Replace(BaseOnlineParams.SubSpliter_1, BaseOnlineParams.RootSpliter);
			}
		}
	}
}
