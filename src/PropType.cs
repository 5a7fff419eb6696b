/// <summary>
/// Read from the settings as an int (prop "type").
/// </summary>
public enum PropType
{
	HardCoin,
	SoftCoin,
	InGameItem,
	EnergyPack
}
