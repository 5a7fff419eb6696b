namespace Duello
{
	/// <summary>
	/// The same helpers as Ixtefen.Utils, under the name the Duello files use.
	/// </summary>
	public class Utils : Ixtefen.Utils
	{
	}
}
