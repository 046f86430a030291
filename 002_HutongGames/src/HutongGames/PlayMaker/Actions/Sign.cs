/*
 * Plus is 0 and therefore the default; Minus is 1.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum Sign
	{
		Plus,
		Minus
	}
}
