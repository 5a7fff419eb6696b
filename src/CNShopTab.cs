/// <summary>
/// The value is the tab index in the shop (0 is the package tab).
/// </summary>
public enum CNShopTab
{
	Prop = 1,
	HardCoin = 2
}
