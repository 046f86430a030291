/*
 * Runs one IAP purchase view. At start it checks network reachability and free disk space, then
 * requests products. After that it runs Purchase, PurchasePick and Restore commands one at a time
 * through "mg_iapAction", and tells buttons through "mg_iapUICmdCanExecute" which actions may run.
 * A success or a restore closes the view, while a failed purchase re-enables the buttons and shows
 * the error. Closing disables every button, then after a delay broadcasts "mg_iapCloseUIView" with
 * whether anything was refreshed. _didOpen, _inProcess and _isClosing decide which commands are
 * accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

[DisallowMultipleComponent]
public class IAPUIViewController : MonoBehaviour
{
    public GameObject textIAPMessage;

    private TextMeshPro _text= null;
    private string[] _curTextMessages= null;
    private bool _didOpen= false;
    private bool _inProcess= false;
    private bool _didRefreshing= false;
    private bool _isClosing= false;

    /// <summary>
    /// Awake replaces this with five localized strings indexed by UpdateTextMessage: 0 connecting,
    /// 1 connection failed, 2 no free space, 3 waiting, 4 purchase cancelled.
    /// </summary>
    private string[] messagesLocalized = new string[5];

    private void UpdateTextMessage(int textMessageId)
    {
        if ( _text )
        {
            _text.text=  string.Empty;
            // Ids outside the array leave the text empty; for example, id 5 with five messages
            // clears it.
            if ( textMessageId >= 0 && textMessageId < _curTextMessages.Length )
            {
                _text.text = _curTextMessages[textMessageId];
            }
        }
    }

    private void AutoClose(int textMessageId= 1, float waitTime= 3f)
    {
        UpdateTextMessage(textMessageId);
        // Disables every button, Close included, so nothing interrupts the wait before DoClose.
        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
            IAPAction.Purchase, 
            IAPAction.PurchaseFull, 
            IAPAction.Restore,
            IAPAction.Close
        }, false);
        
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitTime, delegate {
            DoClose();
        }));
    }

    private void OnRequestProductComplete(bool didSucceed)
    {
        _inProcess = false;
        // _didOpen gates DoAction, so no purchase or restore runs without a successful product
        // request.
        _didOpen = didSucceed;
        if ( didSucceed ) 
        {
            if ( _text )
            {
                _text.text = string.Empty;
            }
            Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
                IAPAction.Purchase,
                IAPAction.Restore
            }, true);
        }
        else
        {
            // Keeps a stored count of failed product requests across sessions; the analytics event
            // fires only when the count reaches 1.
            int failed_count= PlayerPrefs.GetInt("rennovia_iap_requestfailed", 0);
            failed_count+= 1;
            
            PlayerPrefs.SetInt("rennovia_iap_requestfailed", failed_count);
            PlayerPrefs.Save();

            if ( failed_count == 1 )
            {
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent("rennovia.iap.RequestFailed", new Dictionary<string, object>()
                {
                    {"count_failed", failed_count}
                });
            }
            // Shows message 1 and closes after a wait of 5.
            AutoClose(1, 5f);
        }
    }

    void OnActionComplete(IAPAction action, string productId, bool didSucceed, string error)
    {
        switch (action)
        {
            // Restore closes whatever didSucceed says and marks the view as refreshed.
            case IAPAction.Restore:
            {
                _inProcess = false;
                _didRefreshing = true;
                if ( _text )
                {
                    _text.text = string.Empty;
                }
                DoClose();
                break;
            }
            case IAPAction.Purchase:
            case IAPAction.PurchasePick:
            {
                _inProcess = false;
                if ( didSucceed )
                {
                    _didRefreshing = true;
                    
                    if ( _text )
                    {
                        _text.text = string.Empty;
                    }

                    // A successful purchase after earlier request failures is reported once,
                    // guarded by a second stored flag.
                    int failed_count= PlayerPrefs.GetInt("rennovia_iap_requestfailed", 0);
                    if ( failed_count > 0 )
                    {
                        int value= PlayerPrefs.GetInt("rennovia_iap_sendrequestfailed", 0);
                        if ( value == 0 )
                        {
                            PlayerPrefs.SetInt("rennovia_iap_sendrequestfailed", 1);
                            PlayerPrefs.Save();

                            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent("rennovia.iap.BuyAfterFailed", new Dictionary<string, object>()
                            {
                                {"count_failed", failed_count}
                            });
                        }
                    }

                    DoClose();
                }
                else
                {
                    // Shows message 4, then the error text on a new line.
                    UpdateTextMessage(4);
                    if ( _text )
                    {
                        _text.text += "\r\n" + error;
                    }
                    Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
                        IAPAction.Purchase, 
                        IAPAction.PurchaseFull, 
                        IAPAction.Restore, 
                        IAPAction.Close
                    }, true);
                    
                    // Reports the failure for this product, so an auto-purchase component waiting
                    // on it schedules its close.
                    Messenger.Broadcast<string, bool>("mg_iapUIPurchaseComplete", productId, false);
                }
                break;
            }
        }
    }

    void OnUICommand(IAPAction action, string productId) 
    {
        // While a request or action is running, only Close gets through.
        if ( _inProcess && action != IAPAction.Close )
        {
            return;
        }

        switch (action)
        {
            case IAPAction.Close:
            {
                DoClose();
                break;
            }
            case IAPAction.Restore:
            case IAPAction.Purchase:
            case IAPAction.PurchasePick:
            {
                DoAction(action, productId);
                break;
            }
            default:
                Debug.LogError("IAPUIViewController:OnUICommandAction: not supported command: ".AddTime() + action);
                break;
        }
    }


    private void DoClose()
    {
        // Stops repeated closes arriving from the several result and command paths.
        if ( _isClosing )
        {
            return;
        }
        
        _isClosing = true;
        // Index 5 is past the five messages, so this clears the text.
        UpdateTextMessage(5);

        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
            IAPAction.Purchase, 
            IAPAction.PurchaseFull, 
            IAPAction.Restore,
            IAPAction.Close
        }, false);

        // The close broadcast is delayed, and it is sent only if the event has an entry.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(5, delegate {
            if ( Messenger.eventTable.ContainsKey("mg_iapCloseUIView") )
            {
                Messenger.Broadcast<bool>("mg_iapCloseUIView", _didRefreshing);
            }
        }));
    }

    private void DoAction(IAPAction action, string productId)
    {
        // An action needs a successful product request, no running action and no close in
        // progress.
        if ( !_didOpen || _inProcess || _isClosing )
        {
            return;
        }

        _inProcess = true;
        UpdateTextMessage(3);
        // Close is left out of this list, so the user can still close while the action runs.
        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
            IAPAction.Purchase, 
            IAPAction.PurchaseFull, 
            IAPAction.Restore 
        }, false);
        
        Messenger.Broadcast<IAPAction, string>("mg_iapAction", action, productId);
    }

    // Use this for initialization
    void Awake () 
    {
        Messenger.AddListener<bool>("mg_iapReqProductComplete", OnRequestProductComplete);
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
        Messenger.AddListener<IAPAction, string>("mg_iapUICommand", OnUICommand);

        if ( textIAPMessage == null )
        {
            // Falls back to a child named "TextIAPMessage" when no text object is assigned.
            textIAPMessage = this.gameObject.FindChild("TextIAPMessage");
        }

        if ( textIAPMessage )
        {
            _text = textIAPMessage.GetComponent<TextMeshPro>();
        }
        
        messagesLocalized = new string[]
        {
            ScriptLocalization.Get("rennovia/IAP_GP_CONNECTING"),
            ScriptLocalization.Get("rennovia/IAP_GP_CONNECTING_FAIL"),
            ScriptLocalization.Get("rennovia/IAP_NO_FREE_SPACE"),
            ScriptLocalization.Get("rennovia/IAP_WAITING"),
            ScriptLocalization.Get("rennovia/IAP_PURCHASE_CANCELLED")
        };
        _curTextMessages= messagesLocalized;
    }

    void Start ()
    {
        UpdateTextMessage(0);
        
        _didRefreshing = false;
        _inProcess = false;
        _isClosing = false;

        // With no network, message 1 shows and the view closes after 3; with free disk space below
        // InAppProducts.minFreeSpace, message 2 shows and it closes after 5.
        if ( Application.internetReachability == NetworkReachability.NotReachable )
        {
            AutoClose(1, 3f);
        }
        else
        {
            if ( SysUtilsProxy.freeDiskSpace < InAppProducts.instance.minFreeSpace )
            {
                AutoClose(2, 5f);
            }
            else
            {
                // Until products load, only PurchaseFull and Close are enabled, and _inProcess
                // blocks other commands until OnRequestProductComplete clears it.
                Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>(){ 
                    IAPAction.PurchaseFull,
                    IAPAction.Close
                }, true);

                _inProcess = true;
                _didOpen = false;
                
                Messenger.Broadcast("mg_iapReqProduct");
            }
        }
    }

    void OnDestroy () 
    {
        if ( Messenger.eventTable.ContainsKey("mg_iapReqProductComplete") )
        {
            Messenger.RemoveListener<bool>("mg_iapReqProductComplete", OnRequestProductComplete);
        }
        if ( Messenger.eventTable.ContainsKey("mg_iapActionComplete") )
        {
            Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
        }
        if ( Messenger.eventTable.ContainsKey("mg_iapUICommand") )
        {
            Messenger.RemoveListener<IAPAction, string>("mg_iapUICommand", OnUICommand);
        }
    }
}
