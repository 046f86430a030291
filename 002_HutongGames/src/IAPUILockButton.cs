/*
 * Lock button that covers content until its product is unlocked. When touched, it opens the
 * purchase view, or the get-full-version view when IAP is disabled in settings. Unlock checks run
 * at awake, on enable, after the IAP view closes, after a successful action or idle restore for
 * this product, and optionally once more after asyncDelayRetryUnlock. On unlock it broadcasts
 * "mg_iapUnlockProductComplete" with its product and object, which linked locks use to remove
 * themselves, then deactivates and destroys itself. DoAwake caches the settings and message names
 * that DoTouch uses.
 */
using UnityEngine;
using FullInspector;


public class IAPUILockButton : ButtonWidget
{
    [InspectorCategory("IAP")]
    [InspectorOrder(1)]
    public string productName;

    [InspectorCategory("IAP")]
    [InspectorOrder(2)]
    [InspectorMargin(12)]
    public GameObject parentInAppUIView;

    [InspectorCategory("IAP")]
    [InspectorOrder(3)]
    public bool forceUIContainer= true;

    [InspectorOrder(4)]
    [InspectorCategory("IAP")]
    [InspectorComment(CommentType.Info, "Повторный вызов DoUnlockProduct через asyncDelay фреймов. Если 0 то не вызывается( стандартное поведение)!")]
    [InspectorRange(0, 900)]
    public int asyncDelayRetryUnlock= 0;
    

    private InAppProducts _products = null;
    private bool __unlockProduct = false;
    private AppSettings.IAPSettings _iapSettings = null;
    /// <summary>
    /// Chooses between the IAP path and the get-full-version path; fixed in DoAwake from
    /// AppSettings.
    /// </summary>
    private bool _iapEnable = true;

    /// <summary>
    /// Messages sent before the view is opened and when the parental gate is cancelled; DoAwake
    /// sets them to the iap or gfv names.
    /// </summary>
    private string _beforeCreateUIView= string.Empty;
    private string _cancelCreateUIView= string.Empty;

    protected virtual void DoUnlockProduct(bool productRefreshed)
    {
        if ( __unlockProduct )
        {
            return;
        }

        // The flag arrives with "mg_iapUIViewAfterClose", and a false value skips the check; the
        // other callers pass true.
        if ( !productRefreshed )
        {
            return;
        }

        if ( string.IsNullOrEmpty(productName) )
        {
            return;
        }

        __unlockProduct = _products.GetUnlock(productName);
        if ( __unlockProduct )
        {
            // Sent before destruction so listeners can still compare against this gameObject
            // reference.
            Messenger.Broadcast<string, GameObject>("mg_iapUnlockProductComplete", productName, gameObject);
            
            if ( _iapSettings.broadcastPMEvents )
            {
                PlayMakerFSM.BroadcastEvent("MG_IAP_UNLOCK_PRODUCT_COMPLETE");
            }

            if ( gameObject != null )
            {
                gameObject.SetActive(false);
                // Hidden at once, with the object destroyed 0.2 seconds later.
                Destroy(gameObject, 0.2f);
            }
        }
    }
    
    private void OnActionComplete( IAPAction command, string a_productName, bool didSucceed, string error )
    {
        if ( !enabled || !gameObject.activeSelf )
        {
            return;
        }
        
        if ( !didSucceed )
        {
            return;
        }
        if ( productName != a_productName )
        {
            return;
        }

        // Only action completions that could unlock this product go on to the check.
        if ( command == IAPAction.None || command == IAPAction.Close )
        {
            return;
        }

        DoUnlockProduct(true);
    }

    private void OnIdleRestored(bool checkProductId, string a_productName, bool didSucceed, string error)
    {
        if ( !enabled || !gameObject.activeSelf )
        {
            return;
        }

        if ( !didSucceed )
        {
            return;
        }

        if ( checkProductId && ( productName != a_productName ))
        {
            return;
        }

        DoUnlockProduct(true);
    }
    
    private void DoCreateUIView()
    {
        if ( _iapEnable )
        {
            // With no entry for the event, no view creator is subscribed, so an error is logged
            // instead of broadcasting.
            if ( Messenger.eventTable.ContainsKey("mg_iapCreateUIView") )
            {
                Messenger.Broadcast<string, GameObject>("mg_iapCreateUIView", productName, parentInAppUIView);
            }
            else
            {
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config InApp!").AddTime());
            }
        }
        else
        {
            if ( Messenger.eventTable.ContainsKey("mg_gfvCreateUIView") )
            {
                Messenger.Broadcast<GameObject, GameObject>("mg_gfvCreateUIView", parentInAppUIView, gameObject);
            }
            else
            {
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config Get Full Version !").AddTime());
            }
        }
    }
 
    /// <summary>
    /// Public entry that runs the same block check and action as a touch, returning whether the
    /// touch went through.
    /// </summary>
    public bool DependencyDoTouch()
    {
        if ( DoBreakTouch() )
        {
            return false;
        }

        DoTouch();
        return true;
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        
        __unlockProduct = false;
        _iapSettings = AppSettings.instance.iap;
        _iapEnable= _iapSettings.enabled;
        _beforeCreateUIView = _iapEnable? "mg_iapBeforeCreateUIView": "mg_gfvBeforeCreateUIView"; 
        _cancelCreateUIView = _iapEnable? "mg_iapCancelCreateUIView": "mg_gfvCancelCreateUIView"; 

        _products = InAppProducts.instance;
        // An already-unlocked product removes the button right away, and the listeners below are
        // never added.
        DoUnlockProduct(true);

        if ( __unlockProduct )
        {
            return;
        }

        // Only the IAP path subscribes; the gfv path depends on OnEnable and the optional delayed
        // retry.
        if ( _iapEnable )
        {
            Messenger.AddListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
            Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
        }

        // Falls back to the app's UI container as the view parent when none is assigned and
        // forceUIContainer is set.
        if ( parentInAppUIView == null && forceUIContainer )
        {
            parentInAppUIView = AppState.instance.uiContainer;
        }

        if ( asyncDelayRetryUnlock > 0 )
        {
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(asyncDelayRetryUnlock,(() =>
            {
                DoUnlockProduct(true);
            })));
        }
    }


    protected override bool DoBreakTouch()
    {
        AppState app = AppState.instance;
        // Touch is blocked while any UI view is shown, while widgets are locked, once the product
        // is unlocked, or when no product name is set.
        return app.isShowUIView || app.lockWidgets || __unlockProduct || string.IsNullOrEmpty(productName);
    }

    protected override void DoTouch()
    {
        // Order: the before-create message, the optional PlayMaker event, then the gate or view
        // creation; cancelling the gate sends a close event and the cancel message instead.
        Messenger.Broadcast(_beforeCreateUIView);
        
        if ( _iapSettings.broadcastPMEvents )
        {
            PlayMakerFSM.BroadcastEvent("MG_IAP_OPEN_UIVIEW");
        }

        if ( widgetSettings.parentalGate )
        {
            AppState.instance.parentalGateSvc.CreateUIView(p=>
            {
                this.DoCreateUIView();
            }, r=>
            {
                if ( _iapSettings.broadcastPMEvents )
                {
                   PlayMakerFSM.BroadcastEvent("MG_IAP_CLOSE_UIVIEW");
                }
                Messenger.Broadcast(_cancelCreateUIView);
            });
        }
        else
        {
             this.DoCreateUIView();
        }
       
    }

    protected override void DoDestroy()
    {
        // Same condition under which DoAwake subscribed.
        if ( _iapEnable )
        {
            if ( Messenger.eventTable.ContainsKey("mg_iapUIViewAfterClose") )
            {
                Messenger.RemoveListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
            }
            if ( Messenger.eventTable.ContainsKey("mg_iapActionComplete") )
            {
                Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            }
            if ( Messenger.eventTable.ContainsKey("mg_iapIdleRestored") )
            {
                Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
    }

    // for parent DependencyAppearence 
    void OnEnable()
    {
        // When a parent re-enables the button, this catches a product that was unlocked while it
        // was inactive.
        if ( !__unlockProduct )
        {
            DoUnlockProduct(true);
        }
    }




}
