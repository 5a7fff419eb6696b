/// <summary>
/// Shop prop names, parsed from the EnergyPack names and compared with the prop settings' name.
/// </summary>
public enum CurrentPropName
{
	EnergyPackSmall,
	EnergyPackMid,
	EnergyPackLarge
}
