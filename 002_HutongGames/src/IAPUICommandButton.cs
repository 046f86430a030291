/*
 * Button widget that turns a touch into an IAP UI command; its enabled state follows the
 * "mg_iapUICmdCanExecute" broadcasts from the view controller. The action field sets the
 * behaviour. Close broadcasts a close and can also react to Escape. PurchaseFull opens the
 * full-version URI and then closes. Other actions broadcast the action with productName,
 * optionally behind the parental gate service. PurchasePick buttons remove themselves once their
 * product is unlocked: this is checked at awake and, when checkIdleUnlockProduct is set, again
 * after each successful idle restore. Listeners added in DoAwake are removed in DoDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;


public class IAPUICommandButton : ButtonWidget
{
    [InspectorHeader("Параметры IAP:")]
    [InspectorCategory("IAP")]
    [InspectorOrder(0)]
    [InspectorMargin(16)]
    public IAPAction action = IAPAction.None;

    [InspectorCategory("IAP")]
    [InspectorOrder(2)]
    public string productName = string.Empty;

    [InspectorCategory("IAP")]
    [InspectorOrder(3)]
    public bool checkIdleUnlockProduct= false;

    [InspectorCategory("IAP")]
	[InspectorOrder(4)]
    [InspectorShowIf("isAllowHookEsc")]
    [InspectorTooltip("Если true то обрабатывает Esc")]
    public bool hookEsc = false;

    [InspectorCategory("IAP")]
	[InspectorOrder(5)]
    [InspectorMargin(16)]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidgets = false;
    

    /// <summary>
    /// Latches true after the first unlock is seen, so DoCheckUnlockProduct does nothing on later
    /// calls.
    /// </summary>
    private bool __unlockProduct= false;

    bool isPurchasePick
    {
        get
        {
            return action == IAPAction.PurchasePick;
        }
    }

    /// <summary>
    /// Read by the InspectorShowIf attribute on hookEsc, so that option is shown only for Close
    /// buttons.
    /// </summary>
    bool isAllowHookEsc
    {
        get
        {
            return action == IAPAction.Close;
        }
    }

    protected void DoCheckUnlockProduct()
    {
        if ( __unlockProduct )
        {
            return;
        }
        
        __unlockProduct = InAppProducts.instance.GetUnlock(productName);
        if ( __unlockProduct )
        {
            if ( gameObject != null )
            {
                // Deactivating first hides the object at once, because Destroy only completes
                // later in the frame.
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }

    protected virtual void OnCommandCanExecute( List<IAPAction> actions, bool aCanExecute )
    {
        // Only lists that contain this button's action change its state; for example, a list of
        // Purchase and Restore leaves a Close button as it was.
        if ( actions.Contains(action) )
        {
            widgetSettings.canExecute = aCanExecute;
        }
    }

    private void OnIdleRestored(bool checkProductId, string a_productName, bool didSucceed, string error)
    {
        if ( !didSucceed )
        {
            return;
        }

        // With checkProductId false, any successful restore runs the unlock check.
        if ( checkProductId && ( a_productName != productName ) )
        {
            return;
        }

        // A disabled component or an inactive object skips the check.
        if ( !enabled || !gameObject.activeSelf )
        {
            return;
        }

        DoCheckUnlockProduct();
    }

    protected override bool DoBreakTouch()
    {
        // Touch is blocked while the controller has disabled the button. Non-Close buttons are
        // also blocked by the global lockWidgets flag unless ignoreLockWidgets is set, so Close
        // stays usable while widgets are locked.
        bool result = !widgetSettings.canExecute;
        if ( action != IAPAction.Close )
        {
            result |= !ignoreLockWidgets && AppState.instance.lockWidgets;
        }
        return result;
    }

    protected override void DoTouch()
    {
        if ( action == IAPAction.Close )
        {
            Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, string.Empty);
            return;
        }

        if ( action == IAPAction.PurchaseFull )
        {
            if ( widgetSettings.parentalGate )
            {
                AppState.instance.parentalGateSvc.CreateUIView(p=>
                {
                    Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                    // After the URI is opened, the view is closed through the same command channel
                    // the Close button uses.
                    Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, string.Empty);
                });
            }
            else
            {
                Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, string.Empty);
            }
        }
        else 
        {
            if ( widgetSettings.parentalGate )
            {
                AppState.instance.parentalGateSvc.CreateUIView(p=>
                {
                     // With the gate on, the command is sent only from the gate's success
                     // callback.
                     Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productName);
                });
            }
            else
            {
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productName);
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        // PurchasePick buttons keep their current canExecute value; every other action starts
        // disabled until the controller enables it by broadcast.
        if ( action == IAPAction.PurchasePick )
        {
            DoCheckUnlockProduct();
            if ( checkIdleUnlockProduct )
            {
                Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
        else
        {
            widgetSettings.canExecute = false;
        }
        Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
    }

    protected override void DoDestroy()
    {
        if ( Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute") )
        {
            Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
        }

        // Same condition under which DoAwake added the idle-restore listener.
        if ( action == IAPAction.PurchasePick && checkIdleUnlockProduct )
        {
            if ( Messenger.eventTable.ContainsKey("mg_iapIdleRestored") )
            {
                Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
    }

    void Update () 
    {
        if ( action != IAPAction.Close || !hookEsc )
        {
            return;
        }
        
        if ( Input.GetKeyUp( KeyCode.Escape ) )
        {
            // Resets the input axes so other scripts reading input this frame do not also react to
            // the same Escape release.
            Input.ResetInputAxes();
            // A Close button that the controller has disabled ignores Escape.
            if ( !widgetSettings.canExecute )
            {
                return;
            }
            Touch();
        }
    }
}
