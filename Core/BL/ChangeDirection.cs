/*
 * Direction of a change as a signed value: Down -1, None 0, Up 1.
 */
namespace Core.BL
{
	public enum ChangeDirection
	{
		Down = -1,
		None,
		Up
	}
}
