// Stand-in for Vectrosity's Vectrosity.Joins (line drawing plug-in).
namespace Vectrosity
{
	public enum Joins
	{
		// No join between segments: the default.
		None,
		Weld
	}
}
