/*
 * None is 0 and the default, then Reward 1 and Locked 2. Normal is None under another name.
 */
namespace HutongGames.PlayMaker.Actions.Level
{
	public enum LevelStatus
	{
		None,
		Reward,
		Locked,
		Normal = None
	}
}
