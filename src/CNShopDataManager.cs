/*
 * Builds the shop's display records from DataManager's gift pack and prop settings, once, when the
 * singleton is first used. The constructor fills packageData and propData with one record per
 * settings entry, and each record's index is its array position. Lookups by type, name or index
 * scan these lists. When a lookup finds nothing it logs an error and returns a fixed entry,
 * packageData[1] or propData[0], so those lists need at least two and one entries. Package titles
 * are translated with I2 LocalizationManager when the records are built, so they stay in the
 * language that was active at first access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SubContentPackageItemVO {
	public int 						index;
	public string[] 				iconNumArr;
	public string 					packageId;
	public string					packageName;
    public PropType                 packageType;
    public int                      packageAmount;
	public int						packageCost;
	public int                      packageFakeCost;
	public float                    packageFakeDiscount;
    public CoinType                 packageCoinType;
    public int                      packageDiscount;
    public int                      packageLimitCount;
    public bool						packageEnabled;
	public string 					packageTitle;
    public PackType                 packagePackType;
    public string                   packageContentTitle;
    public string                   packageContentDescribe;
    public string                   packageContentLeft;
    public bool                     packageIsShowBestLabel;
	/// <summary>
	/// An empty packageName maps to LimitPack1. Any other name goes through Enum.Parse, which
	/// throws if the string is not exactly a PackName member name.
	/// </summary>
	public PackName packagePackName {
		get {
			if (packageName == string.Empty) {
				return PackName.LimitPack1;
			} else {
				return CNShopDataManager.GetEnumOfPackWithString(packageName);
			}
		}
	}
}

public class SubContentPropItemVO {
	public int 						index;
	public string					propId;
	public string					propName;
	public string 					propTitle;
	public PropType					propType;
	public int						propAmount;
	public int 						propEnergyNum;
	public int						propCost;
	public CoinType					propCoinType;
	public BoosterType				propBoosterType;
	public int						propDiscount;
	public bool						propIsDiscount;
	public int   					propLimitCount;
	public int						propMaxCount;
	public int						propDuration;
	public bool						propEnabled;
	public string					propDesc;

	private ShopPropSettings 		setting;

	/// <summary>
	/// Field values are copied once here, so later changes to the settings object's value fields do
	/// not show up in these public fields.
	/// </summary>
	public SubContentPropItemVO(ShopPropSettings aSettings) {
		setting = aSettings;
		propId = setting.id;
		propName = setting.name;
		propTitle = setting.title;
		propType = setting.type;
		propAmount = setting.amount;
		propEnergyNum = setting.energyNum;
		propCost = setting.cost;
		propCoinType = setting.coinType;
		propBoosterType = setting.boosterType;
		propDiscount = setting.discount;
		propIsDiscount = setting.isDiscount;
		propLimitCount = setting.limitCount;
		propMaxCount = setting.maxCount;
		propDuration = setting.duration;
		propEnabled = setting.enabled;
		propDesc = setting.desc;
	}
}

public class CNShopDataManager {
	public List<SubContentPackageItemVO> packageData;
	public List<SubContentPropItemVO> propData;

	private DataManager dataManager;
	
	#region -> live cycle
	
	/// <summary>
	/// dataManager must be assigned first, because both Init methods read its settings arrays.
	/// </summary>
	private CNShopDataManager() {
		dataManager = DataManager.Instance;
		InitGiftPackShopData();
		InitPropShopData();
	}
	
	private static CNShopDataManager _instance = null;
	private static readonly object padlock = new object();
	
	/// <summary>
	/// The lock ensures only one instance is built even if two threads reach this getter at once.
	/// </summary>
	public static CNShopDataManager Instance {
		get {
			lock (padlock)
			{
				if (_instance == null) {
					_instance = new CNShopDataManager();
				}
				return _instance;
			}
		}
	}

	/// <summary>
	/// A flag set from outside; CleanHardCoinBuyWithBonus resets it to false.
	/// </summary>
	public bool isAndroidHardCoinBuyWithBonus;

	public bool GetHardCoinBuyWithBonus() {
		return isAndroidHardCoinBuyWithBonus;
	}
	public void CleanHardCoinBuyWithBonus() {
		isAndroidHardCoinBuyWithBonus = false;
	}
	
	#endregion

	#region Gift Pack
	
	private void InitGiftPackShopData() {
		int i = 0;
		int j = dataManager.giftPackSettings.Length;
		packageData = new List<SubContentPackageItemVO>();
		for (; i < j; i++) {
			packageData.Add( SetPackageItemVO( dataManager.giftPackSettings[i], i ) );
		}
	}
	
	/// <summary>
	/// The index is the record's position in giftPackSettings, and InitPackagePropIconNumArr
	/// chooses icon counts from it.
	/// </summary>
	private SubContentPackageItemVO SetPackageItemVO(GiftPackSettings setting, int index) {
		SubContentPackageItemVO vo = new SubContentPackageItemVO();
		vo.index = index;
		vo.packageId = setting.id;
		vo.packageName = setting.name;
		vo.packageType = setting.type;
		vo.packageAmount = setting.amount;
		vo.packageCost = setting.cost;
		vo.packageFakeCost = setting.fakeCost;
		vo.packageFakeDiscount = setting.fakeDiscount;
		vo.packageCoinType = setting.coinType;
		vo.packageDiscount = setting.discount;
		vo.packageLimitCount = setting.limitCount;
		vo.packageEnabled = setting.enabled;
		// Translation happens now, so a later language change leaves these three strings in the
		// old language.
		vo.packageTitle = I2.Loc.LocalizationManager.GetTermTranslation(setting.titleKey);
		vo.packageContentTitle = I2.Loc.LocalizationManager.GetTermTranslation(setting.contentTitleKey);
		vo.packageContentDescribe = I2.Loc.LocalizationManager.GetTermTranslation(setting.contentDescKey);
		vo.packageContentLeft = setting.onlyLeftCountStr;
		vo.packageIsShowBestLabel = setting.isShowBestLabel;
		vo.packagePackType = setting.packType;
		InitPackagePropIconNumArr(vo);
		return vo;
	}

	/// <summary>
	/// On Android platforms, appends "_A" to the description key, e.g. "desc" becomes "desc_A".
	/// </summary>
	private string GetContentDescKey(GiftPackSettings setting) {
		string key = setting.contentDescKey;
		if (CNUIShowHelper.IsAndroidPlatform) {
			key += "_A";
		}
		return key;
	}

	/// <summary>
	/// Icon counts depend only on list position. Positions 0 to 5 get fixed five-entry arrays, e.g.
	/// position 2 gets "x10000","x12","x20","x1","0". Any other position keeps the 100-element
	/// array of nulls.
	/// </summary>
	private void InitPackagePropIconNumArr(SubContentPackageItemVO vo) {
		int index = vo.index;
		string[] temArr = new string[100];
		if (index == 0) {
			temArr = new string[]{ "0", "0", "0","0","0" };
		} else if (index == 1) {
			temArr = new string[]{ "x150", "x15000", "0", "0", "0" };
		} else if (index == 2) {
			temArr = new string[]{ "x10000", "x12", "x20", "x1", "0" };
		} else if (index == 3) {
			temArr = new string[]{ "x328", "x6", "x6", "x6", "0" };
		} else if (index == 4) {
			temArr = new string[]{ "x7", "x7", "x7", "x7", "x5" };
		} else if (index == 5) {
			temArr = new string[]{ "x25", "x25", "x25", "x25", "x15" };
		}
		vo.iconNumArr = temArr;
	}

	/// <summary>
	/// Entries are checked in list order and the first match wins. A LimitPack request matches the
	/// entry named like DataManager's active limit pack, but it also matches any earlier entry
	/// whose packagePackType is LimitPack. With no match, packageData[1] is returned.
	/// </summary>
	public SubContentPackageItemVO GetPackageItemWithType(PackType type) {
		foreach (SubContentPackageItemVO temp in packageData) {
			GiftPackSettings temSettings = dataManager.GetActiveLimitPack();
			if (type == PackType.LimitPack && temp.packageName == temSettings.name) {
				return temp; 
			}
			if (type == temp.packagePackType) {
				return temp; 
			}
		}
		Debug.LogError("Can't find SubContentPackageItemVO With Type!!");
		return packageData[1];
	}

	/// <summary>
	/// Matching uses the enum's ToString, so packageName must spell the member exactly, including
	/// case.
	/// </summary>
	public SubContentPackageItemVO GetPackageItemWithName(PackName argName) {
		string argNameStr = argName.ToString();
		foreach (SubContentPackageItemVO temp in packageData) {
			if (argNameStr == temp.packageName) {
				return temp; 
			}
		}
		Debug.LogError("Can't find SubContentPackageItemVO With Name!!");
		return  packageData[1];
	}

	/// <summary>
	/// An out-of-range index, e.g. -1 or packageData.Count, logs an error and returns
	/// packageData[1].
	/// </summary>
	public SubContentPackageItemVO GetPackageItemWithIndex(int index) {
		if (index >= 0 && index < packageData.Count) {
			return packageData [index];
		} else {
			Debug.LogError ("Index overflow data scope!!");
			return packageData [1];
		}
	}

	/// <summary>
	/// Unlike the lookups above, a missing name returns false rather than a fallback entry.
	/// </summary>
	public bool IsGiftPackEnable(PackName argName) {
		string argNameStr = argName.ToString();
		foreach (SubContentPackageItemVO temp in packageData) {
			if (temp.packageName == argNameStr) {
				return temp.packageEnabled;
			}
		}
		Debug.LogError("Can't find SubContentPackageItemVO With Type!!");
		return false;
	}

	#endregion

	#region -> InitPropShopData
	
	private void InitPropShopData() {
		int i = 0;
		int j = dataManager.shopPropSettings.Length;
		propData = new List<SubContentPropItemVO>();
		for (; i < j; i++) {
			propData.Add( SetPropItemVO ( dataManager.shopPropSettings[i], i ));
		}
	}
	
	private SubContentPropItemVO SetPropItemVO(ShopPropSettings setting, int index) {
		SubContentPropItemVO vo = new SubContentPropItemVO(setting);
		vo.index = index;
		return vo;
	}
	
	/// <summary>
	/// With no name match, logs an error and returns propData[0].
	/// </summary>
	public SubContentPropItemVO GetPropItemWithName(CurrentPropName propName) {
		string argPropName = propName.ToString();
		for (int i = 0; i < propData.Count; i++) {
			if (argPropName == propData[i].propName) {
				return propData[i];
			}
		}
		Debug.LogError("Can't Find The Prop With This Name!!");
		return propData[0];
	}
	
	public SubContentPropItemVO GetPropItemWithIndex(int index) {
		if (index >= 0 && index < propData.Count) {
			return propData [index];
		} else {
			Debug.LogError ("Index overflow data scope!!");
			return propData [0];
		}
	}
	
	public int GetPropDataCount() {
		return propData.Count;
	}
	
	#endregion

	#region -> Helper Methods
	/// <summary>
	/// Enum.Parse here is case-sensitive and throws on unknown names.
	/// </summary>
	public static PackName GetEnumOfPackWithString(string packName) {
		PackName tempEnum = (PackName)Enum.Parse(typeof(PackName), packName);
		return tempEnum;
	}
	#endregion
}
