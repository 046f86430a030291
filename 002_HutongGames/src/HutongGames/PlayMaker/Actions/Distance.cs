/*
 * Comparison direction: Greater is 0, Less is 1.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum Distance
	{
		Greater,
		Less
	}
}
