/*
 * Horizontal direction: Left is 0, Right is 1.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum MoveDirection
	{
		Left,
		Right
	}
}
