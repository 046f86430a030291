/*
 * Listens for IAP action messages. A successful purchase, restore or pick purchase with a
 * non-empty product id is registered with the cross-promotion manager and enables the PlayMakerFSM
 * on this object.
 */
using UnityEngine;

public class IAPPurchaseSuccess : MonoBehaviour
{
	void Awake()
	{
		Messenger.AddListener<IAPAction, string, bool, string> ("mg_iapActionComplete", OnActionComplete);
	}
	void OnActionComplete (IAPAction command, string a_productId, bool didSucceed, string error)
	{
		if (a_productId.Length == 0 || didSucceed == false)
		{
			return;
		}

		if (command == IAPAction.Purchase || command == IAPAction.Restore || command == IAPAction.PurchasePick)
		{
			GlobalSingletonBehaviour<RENNOVIA.Services.CrossPromotion.CrossManager>.instance.RegisterInappPurchase(a_productId);
			gameObject.GetComponent<PlayMakerFSM>().enabled = true;
		}
	}

	void OnDestroy()
	{
		// The listener is removed only if the event is still in the messenger table, which avoids
		// removing from an event that is already gone.
		if (Messenger.eventTable.ContainsKey ("mg_iapActionComplete"))
		{
			Messenger.RemoveListener<IAPAction, string, bool, string> ("mg_iapActionComplete", OnActionComplete);
		}
	}
}
