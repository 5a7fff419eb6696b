/// <summary>
/// The names are the online parameter keys.
/// </summary>
public enum OnlineKeys
{
	Yodo1SDK_GMG,
	KT,
	Review,
	FullScreenAd,
	BannerAd,
	VideoAd_All,
	GMG_Show,
	Channel_Pay_Switch,
	Channel_Pay_Close_List,
	Start_Pack_Show,
	SETTINGS_SET
}
