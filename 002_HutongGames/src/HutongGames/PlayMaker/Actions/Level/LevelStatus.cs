/*
 * None is 0 and the default, then Reward 1, Locked 2 and Normal 3.
 */
namespace HutongGames.PlayMaker.Actions.Level
{
	public enum LevelStatus
	{
		None,
		Reward,
		Locked, Normal
	}
}
