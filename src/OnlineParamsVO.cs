/*
 * Holds one parsed settings string: a version followed by sections, each turned into typed fields
 * by a nested BaseOnlineParams subclass that can write them into XML nodes. Assigning Source,
 * directly or through Load or UseDefault, runs Parse. Parse splits the text on
 * BaseOnlineParams.RootSpliter, builds each section object, derives the two roadblock objects from
 * BasicParams strings, stores the text in PlayerPrefs and sets isReady. List-based updates pair
 * parsed entries with nodes by position up to the shorter count.
 */
using UnityEngine;
using System.Xml;

public class OnlineParamsVO 
{
	/// <summary>
	/// PlayerPrefs key for the last text that parsed; Load reads it, Save writes it and
	/// ClearLocalData deletes it.
	/// </summary>
	public const string KEY_LOCAL_DATA = "islash_cn_settings_local";
	public const string KEY_DATA_VERSION = "islash_cn_settings_version";
	public const string DEFAULT_DATA_PATH = "Data/DefaultParams";
	public const string DEFAULT_DATA_ANDROID_PATH = "Data/DefaultParams_Android";
	private const int DATA_LINES = 6;

	private string source;

	/// <summary>
	/// Taken from the text before the first root separator.
	/// </summary>
	public int version;

	/// <summary>
	/// Set only at the end of a complete Parse, so empty input or a throw part-way leaves it
	/// unchanged.
	/// </summary>
	public bool isReady;

	public SwitchParams switchParams;
	public BasicParams basicParams;
	public HardCoinParams hardCoinParams;
	public ShopPropParams shopPropParams;
	public QuickItemParams quickItemParams;
	public PreBoosterParams preBoosterParams;
	public RoadBlockStarsParams roadblockStarsParams;
	public RoadBlockFriendPointsParams roadblockFriendPointsParams;


	/// <summary>
	/// An empty argument skips parsing, leaving every section field null and isReady false.
	/// </summary>
	public OnlineParamsVO(string raw = "")
	{
		if(!string.IsNullOrEmpty(raw))
		{
			Source = raw;
		}
	}

	public string Source {
		get {
			return source;
		}
		// Every assignment parses, and a successful parse also writes the text to PlayerPrefs.
		set {
			source = value;
			Parse(source);
		}
	}

	/// <summary>
	/// Empty input is logged and ignored. A non-numeric first section makes int.Parse throw, and
	/// fewer than seven sections throw IndexOutOfRangeException. In both cases source already holds
	/// the new text but nothing is saved.
	/// </summary>
	public void Parse(string raw) {
		if(string.IsNullOrEmpty(raw)) 
		{
			Debug.LogError(">>> Raw data is NULL!!");
			return;
		}

		// Needed when Parse is called directly rather than through Source, because Save reads this
		// field.
		source = raw;

		// Only sections 0 to 6 are read; any sections after index 6 are ignored.
		string[] sections = raw.Split(new char[]{BaseOnlineParams.RootSpliter});
		version = int.Parse(sections[0]);

		switchParams = new SwitchParams(sections[1]);

		basicParams = new BasicParams(sections[2]);

		hardCoinParams = new HardCoinParams(sections[3]);

		shopPropParams = new ShopPropParams(sections[4]);

		quickItemParams = new QuickItemParams(sections[5]);
		preBoosterParams = new PreBoosterParams(sections[6]);

		// The roadblock objects are built from BasicParams positions 12 and 13 rather than from
		// sections of their own.
		roadblockStarsParams 		= new RoadBlockStarsParams(basicParams.roadBlockUnlockStars);
		roadblockFriendPointsParams = new RoadBlockFriendPointsParams(basicParams.roadBlockUnlockFriendPoints);
		// Saving here means text from PlayerPrefs or from the bundled default is also written back
		// under KEY_LOCAL_DATA.
		Save();
		isReady = true;
	}

	/// <summary>
	/// Returns false for a missing or empty key without touching the current fields.
	/// </summary>
	public bool Load()
	{
		string tmpStr = PlayerPrefs.GetString(KEY_LOCAL_DATA);
		if(string.IsNullOrEmpty(tmpStr))
		{
			return false;
		}

		Source = tmpStr;
		return true;
	}

	/// <summary>
	/// Refuses to save empty text, so an unparsed object never overwrites the stored copy.
	/// </summary>
	public bool Save()
	{
		if(string.IsNullOrEmpty(source)) return false;

		PlayerPrefs.SetString(KEY_LOCAL_DATA, source);
		PlayerPrefs.Save();
		return true;
	}

	/// <summary>
	/// Android reads a separate resource; returns false when the asset is absent or its text is
	/// empty.
	/// </summary>
	public bool UseDefault()
	{
		string path = DEFAULT_DATA_PATH;
		if(Application.platform == RuntimePlatform.Android)
		{
			path = DEFAULT_DATA_ANDROID_PATH;
		}
		TextAsset defaultTxt = Resources.Load<TextAsset>(path);
		if(defaultTxt != null && !string.IsNullOrEmpty(defaultTxt.text))
		{
			Source = defaultTxt.text;

			return true;
		}

		return false;
	}

	public static void ClearLocalData()
	{
		PlayerPrefs.DeleteKey( KEY_LOCAL_DATA );
	}


	public class SwitchParams : BaseOnlineParams
	{
		public bool isShowKT;
		public bool isShowGMG;
		public bool isShowADMap;
		public bool isShowADPause;
		public bool isShowADInGame;

		public SwitchParams (string raw) : base(raw)
		{
		}

		/// <summary>
		/// base.Parse fills raws; positions 0 to 4 map to the five flags in declaration order.
		/// </summary>
		protected override void Parse (string raw, int level = 1)
		{
			base.Parse (raw, level);

			isShowKT 		= GetSubBool(raws, 0);
			isShowGMG 		= GetSubBool(raws, 1);

			isShowADMap 	= GetSubBool(raws, 2);
			isShowADPause 	= GetSubBool(raws, 3);
			isShowADInGame 	= GetSubBool(raws, 4);
		}

		/// <summary>
		/// base.UpdateNode sets keyNode, and without it nothing is written; each flag goes to a
		/// fixed child name through BoolToInt.
		/// </summary>
		public override void UpdateNode (XmlNode node)
		{
			base.UpdateNode (node);
			if(this.keyNode == null) return;

			SetNodeValue("KT", BoolToInt(isShowKT));
			SetNodeValue("GMG", BoolToInt(isShowGMG));

			SetNodeValue("AD_MAP", BoolToInt(isShowADMap));
			SetNodeValue("AD_PAUSE", BoolToInt(isShowADPause));
			SetNodeValue("AD_INGAME", BoolToInt(isShowADInGame));
		}
	}

	public class BasicParams : BaseOnlineParams
	{
		public int levelRetryCount;
		public string activeLimitPackName;
		public int energyGainTime;

		public int adRewardCoinSet;
		public int adRewardCoinCD;
		public string adRewardEnergySet;
		public int adRewardEnergyCD;
		public int adRewardRevieveChance;
		public int adRewardRevieveCD;
		public int adVideoRewardMax;
		public int adRewardRevieveMax;
		public int adFullscreenActiveCount;

		public string roadBlockUnlockStars;
		public string roadBlockUnlockFriendPoints;

		public BasicParams (string raw) : base(raw)
		{
		}

		/// <summary>
		/// Positions 9, 10 and 11 map to the fullscreen count, video reward cap and revive cap,
		/// which is not the fields' declaration order. Positions 12 and 13 are kept as raw strings
		/// for the roadblock objects.
		/// </summary>
		protected override void Parse (string raw, int level = 1)
		{					
			base.Parse (raw, level);

			levelRetryCount = GetSubInt(raws, 0);
			activeLimitPackName = GetSubString(raws, 1);
			energyGainTime 	= GetSubInt(raws, 2);

			adRewardCoinSet = GetSubInt(raws, 3);
			adRewardCoinCD 	= GetSubInt(raws, 4);
			adRewardEnergySet = GetSubString(raws, 5);
			adRewardEnergyCD = GetSubInt(raws, 6);
			adRewardRevieveChance = GetSubInt(raws, 7);
			adRewardRevieveCD = GetSubInt(raws, 8);

			adFullscreenActiveCount = GetSubInt(raws, 9);
			adVideoRewardMax = GetSubInt(raws, 10);
			adRewardRevieveMax = GetSubInt(raws, 11);

			roadBlockUnlockStars = GetSubString(raws, 12);
			roadBlockUnlockFriendPoints = GetSubString(raws, 13);
		}

		/// <summary>
		/// Twelve values are written; the two roadblock strings are not, as they reach the
		/// roadBlock nodes through the roadblock objects instead.
		/// </summary>
		public override void UpdateNode (XmlNode node)
		{
			base.UpdateNode (node);
			if(this.keyNode == null) return;

			SetNodeValue("energyGainTime", energyGainTime);
			SetNodeValue("levelRetryCount", levelRetryCount);
			SetNodeValue("activeLimitPackName", activeLimitPackName);
			SetNodeValue("adSettings/rewardCoinSet", adRewardCoinSet);
			SetNodeValue("adSettings/rewardCoinCD", adRewardCoinCD);
			SetNodeValue("adSettings/rewardEnergySet", adRewardEnergySet);
			SetNodeValue("adSettings/rewardEnergyCD", adRewardEnergyCD);
			SetNodeValue("adSettings/rewardRevieveChance", adRewardRevieveChance);
			SetNodeValue("adSettings/rewardRevieveCD", adRewardRevieveCD);
			SetNodeValue("adSettings/videoRewardMax", adVideoRewardMax);
			SetNodeValue("adSettings/rewardRevieveMax", adRewardRevieveMax);

			SetNodeValue("adSettings/fullscreenActiveCount", adFullscreenActiveCount);
		}
    }

    public class HardCoinParams : BaseOnlineParams
    {
        private PropSettings[] settings;

        public HardCoinParams (string raw) : base(raw)
        {
        }

        protected override void Parse (string raw, int level = 1)
        {
            base.Parse (raw, level);

            int len = raws.Length;

            // One PropSettings per raw entry, in order, later matched to nodes by position.
            settings = new PropSettings[len];

            for (int i = 0; i < len; ++i)
            {
                settings[i] = new PropSettings (raws[i]);
            }
        }

        public void UpdateNodeList( XmlNodeList nodeList )
        {
            // A null node list is ignored; entries or nodes beyond the shorter count are left
            // alone.
            if(nodeList == null) return;

            int total = Mathf.Min( settings.Length, nodeList.Count );
            for (int i = 0; i < total; ++i)
            {
                XmlNode node = nodeList[i];
                SetNodeValue(node, "bonus", settings[i].bonus);
                SetNodeValue(node, "enabled", settings[i].enabled);
            }
        }

        private struct PropSettings
        {
            public string bonus;
            public string enabled;

            public PropSettings(string raw)
            {
                // The first part becomes bonus and the second enabled.
                string[] tempStr = SplitString(raw, 2);
                this.bonus = tempStr[0];
                this.enabled = tempStr[1];
            }
        }
    }

    public class ShopPropParams : BaseOnlineParams
	{
		private PropSettings[] settings;

		public ShopPropParams (string raw) : base(raw)
        {
		}

		protected override void Parse (string raw, int level = 1)
        {
			base.Parse (raw, level);

			int len = raws.Length;

			settings = new PropSettings[len];

			for (int i = 0; i < len; ++i)
            {
				settings[i] = new PropSettings (raws[i]);
			}
		}

        /// <summary>
        /// Writes the discount part to each node's chance child, whereas UpdateNode writes it to
        /// discount.
        /// </summary>
        public void UpdateNodeList(XmlNodeList nodeList)
        {
            if (nodeList == null)
                return;

            int total = Mathf.Min (settings.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
                XmlNode node = nodeList[i];
                SetNodeValue(node, "chance", settings[i].discount);
                SetNodeValue(node, "limitCount", settings[i].limitCount);
                SetNodeValue(node, "enabled", settings[i].enabled);
            }
        }

		public override void UpdateNode (XmlNode node)
        {
			base.UpdateNode (node);

			if (this.keyNode == null)
				return;

			// Children are paired by position, so every child node, comments included, takes a
			// slot.
			XmlNodeList nodeList = node.ChildNodes;

            int total = Mathf.Min (settings.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
                SetNodeValue (nodeList [i], "discount", settings [i].discount);
                SetNodeValue (nodeList [i], "limitCount", settings [i].limitCount);
                SetNodeValue (nodeList [i], "enabled", settings [i].enabled);
            }
		}
	
		private struct PropSettings
        {
			public string discount;
			public string limitCount;
			public string enabled;

			public PropSettings(string raw)
            {
				// Three parts are read, in order discount, limitCount and enabled.
				string[] tempStr = SplitString(raw, 2);
				this.discount = tempStr[0];
				this.limitCount = tempStr[1];
				this.enabled = tempStr[2];
			}
		}
	}

	public class QuickItemParams : BaseOnlineParams
    {
		private PropSettings[] settings;

		public QuickItemParams (string raw) : base(raw)
        {
		}

		protected override void Parse (string raw, int level = 1)
        {
			base.Parse (raw, level);

			int len = raws.Length;

			settings = new PropSettings[len];

			for (int i = 0; i < len; ++i)
            {
				settings[i] = new PropSettings (raws[i]);
			}
		}

        public void UpdateNodeList( XmlNodeList nodeList )
        {
            if(nodeList == null) return;

            // Only the shorter of the node list and the parsed entries is updated.
            int total = Mathf.Min(settings.Length, nodeList.Count);

            for(int i = 0; i < total; ++i)
            {
                XmlNode node = nodeList[i];
                SetNodeValue( node, "chance", settings [i].chance);
                SetNodeValue(node, "limitCount", settings[i].limitCount);
                SetNodeValue(node, "enabled", settings[i].enabled);
            }
        }
        /// <summary>
        /// Writes the chance part under the discount child, while UpdateNodeList writes it under
        /// chance.
        /// </summary>
        public override void UpdateNode(XmlNode node)
		{
			base.UpdateNode (node);

			if(this.keyNode == null) return;

			XmlNodeList nodeList = node.ChildNodes;
            int total = Mathf.Min(settings.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
				SetNodeValue(nodeList[i], "discount", settings[i].chance);
				SetNodeValue(nodeList[i], "limitCount", settings[i].limitCount);
				SetNodeValue(nodeList[i], "enabled", settings[i].enabled);
			}
		}

		private struct PropSettings
		{
			public string chance;
			public string limitCount;
			public string enabled;

			public PropSettings(string raw)
			{
				string[] tempStr = SplitString(raw, 2);
				this.chance = tempStr[0];
				this.limitCount = tempStr[1];
				this.enabled = tempStr[2];

			}
		}
	}

	public class PreBoosterParams : BaseOnlineParams
	{
		private PropSettings[] settings;

		public PreBoosterParams (string raw) : base(raw)
		{
		}

		protected override void Parse (string raw, int level = 1)
		{
			base.Parse (raw, level);

			int len = raws.Length;

			settings = new PropSettings[len];

			for (int i = 0; i < len; ++i)
			{
				settings[i] = new PropSettings (raws[i]);
			}
		}

		/// <summary>
		/// Only the node form exists here; each child gets a discount and an enabled value.
		/// </summary>
		public override void UpdateNode(XmlNode node)
		{
			base.UpdateNode (node);

			if(this.keyNode == null) return;

			XmlNodeList nodeList = node.ChildNodes;
            // Only the shorter of the node list and the parsed entries is updated.
            int total = Mathf.Min(settings.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
				SetNodeValue(nodeList[i], "discount", settings[i].discount);
				SetNodeValue(nodeList[i], "enabled", settings[i].enabled);
			}
		}

		private struct PropSettings
		{
			public string discount;
			public string enabled;

			public PropSettings(string raw)
			{
				string[] tempStr = SplitString(raw, 2);
				this.discount = tempStr[0];
				this.enabled = tempStr[1];

			}
		}
	}
	public class RoadBlockStarsParams : BaseOnlineParams
	{
		private	int[]	unlockStars;	
		public RoadBlockStarsParams (string raw) : base(raw)
		{
		}

		protected override void Parse (string raw, int level = 1)
		{
			base.Parse (raw, level);

			// Parses the whole BasicParams string split on SubSpliter_2, rather than the raws
			// filled by base.Parse.
			unlockStars = GetIntArray(raw, BaseOnlineParams.SubSpliter_2);
		}

		public void UpdateNodeList( XmlNodeList nodeList )
		{
			if(nodeList == null) return;
            // A null array leaves the nodes untouched.
            if (unlockStars == null)
                return;
            // With three star values and five roadBlock children, only the first three children
            // are updated.
            int total = Mathf.Min (unlockStars.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
                XmlNode node = nodeList[i];
                SetNodeValue( node, "stars", unlockStars[i]);
            }
		}
	}
	public class RoadBlockFriendPointsParams : BaseOnlineParams
	{
		private	int[]	unlockFriendPoints;	
		public RoadBlockFriendPointsParams (string raw) : base(raw)
		{
		}

		protected override void Parse (string raw, int level = 1)
		{
			base.Parse (raw, level);

			// Same parsing as the star version, but the numbers are written to friendPoints.
			unlockFriendPoints = GetIntArray(raw, BaseOnlineParams.SubSpliter_2);
		}

		public void UpdateNodeList( XmlNodeList nodeList )
		{
			if(nodeList == null) return;
            if (unlockFriendPoints == null)
                return;
            int total = Mathf.Min (unlockFriendPoints.Length, nodeList.Count);
            for(int i = 0; i < total; ++i)
            {
                XmlNode node = nodeList[i];
                SetNodeValue( node, "friendPoints", unlockFriendPoints[i]);
            }
		}
	}
}
