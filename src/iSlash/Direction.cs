/*
 * Two horizontal directions, left and right, in the iSlash namespace.
 */
namespace iSlash
{
	public enum Direction
	{
		Left,
		Right
	}
}
