/*
 * Purchase-flow actions; PurchasePick is fixed at 6, so no member is 5.
 */
using System;

[Serializable]
public enum IAPAction
{
	None,
	Close,
	Restore,
	Purchase,
	PurchaseFull,
	PurchasePick = 6
}
