/*
 * Keeps a process-wide registry of in-app purchase settings keyed by id, each entry holding a
 * normal and a discount SKUSettings. Entries come either from XML (an "id" attribute plus "normal"
 * and "discount" children) or from a BasePropSettings, whose name becomes the key and whose
 * costOriginal and cost become the normal and discount prices. Adding another entry with an
 * existing id replaces the stored one.
 */
using System.Collections.Generic;
using System.Xml;

public class IAPSettings
{
	static Dictionary<string,IAPSettings> _settingsDic;
	public static Dictionary<string,IAPSettings> settingsDic
	{
		get{
			// The dictionary is created on first access, so lookups before any AddSettings call
			// return null instead of failing.
			if (_settingsDic==null) {
				_settingsDic = new Dictionary<string, IAPSettings> ();
			}
			return	_settingsDic;
		}
	}
	SKUSettings _sku;
	SKUSettings _skuDiscount;

	public string id;

	public IAPSettings(XmlNode node){
		// A null node leaves id null, so UpdateSettingDic skips it and nothing is registered.
		if (node != null) {
			id = XmlDataHelper.GetAtrribiute (node, "id");

			_sku = new SKUSettings (XmlDataHelper.GetChildNode (node, "normal"));
			_skuDiscount = new SKUSettings (XmlDataHelper.GetChildNode (node, "discount"));
		}
	}

	public IAPSettings(BasePropSettings prop){
		id = prop.name;
        _sku = new SKUSettings(prop.id, prop.costOriginal);
        _skuDiscount = new SKUSettings(prop.id, prop.cost);
    }

	public static void AddSettings(XmlNode node){
		IAPSettings item = new IAPSettings (node);
		UpdateSettingDic (item);
	}

	public static void AddSettings(BasePropSettings settings){
		IAPSettings item = new IAPSettings (settings);
		UpdateSettingDic (item);
	}

	/// <summary>
	/// Items with a null or empty id are dropped; with overwrite true, the default and the only
	/// value passed here, a repeated id replaces the stored item, otherwise the first one is kept.
	/// </summary>
	static void UpdateSettingDic(IAPSettings item,bool overwrite = true){
		if (!string.IsNullOrEmpty (item.id)) {
			if (!settingsDic.ContainsKey (item.id)) {
				settingsDic.Add (item.id, item);
			}else{
				if (overwrite) {
					settingsDic [item.id] = item;
				}
			}
		}
	}

	/// <summary>
	/// Returns null for an id that was never registered.
	/// </summary>
	public static IAPSettings GetSettings(string id){
		if (settingsDic.ContainsKey (id)) {
			return settingsDic [id];
		}
		return null;
	}


	public SKUSettings GetSKUSettings(bool isDiscount = false){
		if (isDiscount) {
			return _skuDiscount;
		}else{
			return _sku;
		}
	}
}
