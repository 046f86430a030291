/*
 * Parameter names gameName and action, valued 0 and 1.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum UAnalParameters
	{
		gameName,
		action
	}
}
