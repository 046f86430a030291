/*
 * Auto is 0 and the default; ManualBckg is 1.
 */
namespace RENNOVIA.Services.CrossPromotion
{
	public enum IconAnimationControlType
	{
		Auto,
		ManualBckg,
		CustomManual
	}
}
