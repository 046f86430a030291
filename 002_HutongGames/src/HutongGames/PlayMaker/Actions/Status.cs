/*
 * ON is 0, so an unset Status means ON.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum Status
	{
		ON,
		OFF
	}
}
