/*
 * Static is 0 and the default; Dynamic is 1.
 */
namespace RENNOVIA.Services.CrossPromotion
{
	public enum IconMovementType
	{
		Static,
		Dynamic
	}
}
