// Stand-in for Vectrosity's Vectrosity.LineType (line drawing plug-in).
namespace Vectrosity
{
	public enum LineType
	{
		Continuous
	}
}
