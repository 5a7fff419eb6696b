/// <summary>
/// The value is the slot of the pack in the energy pack popup, Life first. The names are item
/// keys.
/// </summary>
public enum EnergyPack
{
	Life,
	EnergyPackSmall,
	EnergyPackMid,
	EnergyPackLarge
}
