/*
 * Issues one purchase command for productId as soon as the IAP view reports that purchasing is
 * possible, then asks the view to close once the result for that product arrives. Awake picks the
 * path: if the product is still locked, it listens for the can-execute and purchase-complete
 * messages; if it is already unlocked, it schedules a Close command instead. The flags
 * __doPurchase and _doClose let each command go out at most once per component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class IAPUIAutoPurchase : MonoBehaviour
{
    public IAPAction action= IAPAction.Purchase;
    public string productId= string.Empty;
    
    /// <summary>
    /// Starts true so the first read asks InAppProducts; once an unlock is seen it stays false and
    /// no more queries run.
    /// </summary>
    private bool _productLocked= true;
    private bool __doPurchase= false;
    private bool _doClose= false;

    protected bool productLocked
    {
        get
        {
            if ( _productLocked )
            {
                _productLocked= !InAppProducts.instance.GetUnlock(productId);
            }
            return _productLocked;
        }
    }

    protected void OnCommandCanExecute( List<IAPAction> actions, bool aCanExecute )
    {
        // After a purchase was sent or a close is pending, later can-execute broadcasts are
        // ignored, so only one purchase command goes out.
        if ( __doPurchase || _doClose ) 
        {
            return;
        }

        if ( aCanExecute && actions.Contains(action) )
        {
            __doPurchase = true;
            Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productId);
        }
    }

    private void OnPurchaseComplete(string a_productId, bool success)
    {
        if ( _doClose ) 
        {
            return;
        }

        // Results for other products are ignored; a failed result for this product still leads to
        // the close below.
        if ( productId != a_productId )
        {
            return;
        }

        _doClose = true;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, () => 
        {
            Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, string.Empty);
        }));
    }

    void Awake ()
    {
        // Only Purchase is handled; any other action leaves the component idle, with nothing
        // subscribed.
        if ( action != IAPAction.Purchase )
        {
            return;
        }

        if ( productLocked )
        {
            Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
            Messenger.AddListener<string, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
        }
        else
        {
            _doClose = true;
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(3f, () => 
            {
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, string.Empty);
            }));
        }
    }

    void OnDestroy () 
    {
        // Each listener is removed only when its event still has an entry holding a delegate.
        if ( Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute") )
        {
            Delegate d = Messenger.eventTable["mg_iapUICmdCanExecute"];
            if ( d != null )
            {
                Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
            }
        }
        if ( Messenger.eventTable.ContainsKey("mg_iapUIPurchaseComplete") )
        {
            Delegate d = Messenger.eventTable["mg_iapUIPurchaseComplete"];
            if ( d != null )
            {
                Messenger.RemoveListener<string, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
            }
        }
    }
}
