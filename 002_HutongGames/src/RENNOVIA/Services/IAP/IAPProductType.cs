/*
 * NonConsumable is 0 and the default; Subscription is 1.
 */
namespace RENNOVIA.Services.IAP
{
	public enum IAPProductType
	{
		NonConsumable,
		Subscription
	}
}
