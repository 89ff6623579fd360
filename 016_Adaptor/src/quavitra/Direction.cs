/*
 * Lists four directions, numbered by default from Up = 0 to Right = 3.
 */
namespace quavitra
{
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right,
	}

}
