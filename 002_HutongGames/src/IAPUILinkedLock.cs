/*
 * Destroys its own object once a product is unlocked. The unlock is found directly through
 * InAppProducts when productId is set, or through an "mg_iapUnlockProductComplete" broadcast. That
 * broadcast must match productId or, when productId is empty, the linked lockButton object. Direct
 * checks run at Awake and on every enable.
 */
using UnityEngine;

public class IAPUILinkedLock : MonoBehaviour
{
    public GameObject lockButton;
    public string productId;
   
    private bool __unlockProduct = false;

    private void DoUnlockProductComplete(string p_productId, GameObject p_lockButton)
    {
        if ( __unlockProduct )
        {
            return;
        }

        // A non-empty productId takes precedence; lockButton is compared only when productId is
        // empty.
        if ( !string.IsNullOrEmpty(productId) )
        {
            if ( productId == p_productId )
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if ( lockButton != null && ( lockButton == p_lockButton ) )
            {
                Destroy(gameObject);
            }
        }
    }
    
    private void DoCheckUnlockProduct()
    {
        if ( __unlockProduct )
        {
            return;
        }

        // With an empty productId nothing is queried, and removal depends on the broadcast alone.
        if ( !string.IsNullOrEmpty(productId) )
        {
            __unlockProduct = InAppProducts.instance.GetUnlock(productId);
            if ( __unlockProduct )
            {
                if ( gameObject != null )
                {
                    gameObject.SetActive(false);
                    Destroy(gameObject);
                }
            }
        }
    }
   
    void Awake()
    {
        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);
        DoCheckUnlockProduct();
    }


    void OnEnable()
    {
        DoCheckUnlockProduct();
    }

    void OnDestroy () 
    {
        if ( Messenger.eventTable.ContainsKey("mg_iapUnlockProductComplete") )
        {
            Messenger.RemoveListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);
        }
    }
}
