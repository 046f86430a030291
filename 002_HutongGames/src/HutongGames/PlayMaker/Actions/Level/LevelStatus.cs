/*
 * None is 0 and the default, then Reward 1 and Locked 2.
 */
namespace HutongGames.PlayMaker.Actions.Level
{
	public enum LevelStatus
	{
		None,
		Reward,
		Locked
	}
}
