/*
 * good is 0 and therefore the default; bad is 1.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum GoodOrBad
	{
		good,
		bad
	}
}
