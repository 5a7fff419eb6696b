/// <summary>
/// The energy item counts in units of basicSettings.energyUnit; one unit is one energy.
/// </summary>
public class Energy
{
	public const string INFINITE_ENERGY_KEY = "INFINITE_ENERGY";

	/// <summary>
	/// Splits an energy item count into whole energies and the rest, e.g. 250 with a unit of 100
	/// gives 2 and 50.
	/// </summary>
	public static void GetEnergyCounts(int amount, out int count, out int extraCount)
	{
		int energyUnit = DataManager.Instance.basicSettings.energyUnit;
		count = amount / energyUnit;
		extraCount = amount % energyUnit;
	}
}
