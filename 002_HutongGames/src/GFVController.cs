/*
 * Singleton that shows and hides a full-version view prefab in response to Messenger messages.
 * mg_gfvCreateUIView loads a prefab path picked by the current language, instantiates it,
 * optionally parents it, adds the configured view-mode flags to AppState and broadcasts
 * mg_gfvShowUIView with the outcome. mg_gfvCloseUIView waits the configured delay, then releases
 * the view and broadcasts mg_gfvAfterCloseUIView, with optional PlayMaker events before and after.
 * The sender given on creation can be read through senderEvent until release.
 */
using UnityEngine;
using System.Collections.Generic;


public class GFVController : GlobalSingletonBehaviour<GFVController> {

    GameObject _gfvUIViewInstance = null;
    CyreDorUIViewMode _gfvUIViewMode;
    GameObject _senderEvent = null;

    bool __isclosing;

    bool CreateUIView(GameObject parentUIView, GameObject sender) {

        // Only one view at a time: a live instance or a nonzero view mode makes creation fail, and
        // mg_gfvShowUIView then carries false.
        if (_gfvUIViewInstance != null || _gfvUIViewMode != CyreDorUIViewMode.None) {
            return false;
        }

        Dictionary<CyreDorUILang, string> prefabs = AppSettings.instance.iap.getFullVersionUriPrefabs;
        string path = prefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);
        GameObject obj = Resources.Load(path) as GameObject;

        if (obj == null)
        {
            return false;
        }
        
        _gfvUIViewInstance = GameObject.Instantiate(obj); 
        _gfvUIViewMode = AppSettings.instance.iap.getFullVersionViewMode; 
        AppState.instance.uiViewMode |= _gfvUIViewMode;
        _gfvUIViewInstance.name = obj.name;

        _senderEvent = sender;
        
        if (parentUIView)   
        {
            _gfvUIViewInstance.transform.parent = parentUIView.transform;
            // Local position and scale are copied from the prefab so the view keeps its authored
            // placement under the new parent.
            _gfvUIViewInstance.transform.localPosition = obj.transform.localPosition;
            _gfvUIViewInstance.transform.localScale = obj.transform.localScale;
        }

        return true;
    }

    void OnCreateUIView(GameObject parentUIView, GameObject sender = null) {
        bool isCreate = CreateUIView(parentUIView, sender);
        Messenger.Broadcast("mg_gfvShowUIView", isCreate);
    } 

    public bool isClosingView {get {return __isclosing;}}

    void OnCloseUIView() {

        // __isclosing blocks a second close during the delay, and the callback clears it whether
        // or not anything was released.
        if (__isclosing || _gfvUIViewInstance == null) {
            return;
        }

        __isclosing = true;

        AppSettings.IAPSettings settings = AppSettings.instance.iap;

        if (settings.broadcastPMEvents) {
            PlayMakerFSM.BroadcastEvent("MG_GFV_BEFORE_CLOSE_UIVIEW");
        }

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(settings.timeWaitBeforeClose, 
            () => {
                if (RealaseUIView()) {
                    Messenger.Broadcast("mg_gfvAfterCloseUIView");
                    if (settings.broadcastPMEvents) {
                        PlayMakerFSM.BroadcastEvent("MG_GFV_CLOSE_UIVIEW");
                    }
                }
                __isclosing = false;
            }));     
    }

    public bool RealaseUIView() {
        _senderEvent = null;

        AppState.instance.uiViewMode &= ~_gfvUIViewMode;
        // Returns true only if a view mode was still set, so a repeated release, or one after a
        // failed creation, returns false and the after-close broadcasts are skipped.
        bool isClose = _gfvUIViewMode != CyreDorUIViewMode.None;
        _gfvUIViewMode = CyreDorUIViewMode.None;
  
        if (_gfvUIViewInstance != null) {
            GameObject.Destroy(_gfvUIViewInstance);
            _gfvUIViewInstance = null;   
        }
        return isClose;
    }

    public GameObject senderEvent {
        get {return _senderEvent;}
    }

    protected override void DoAwake() {
        Messenger.AddListener<GameObject, GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        Messenger.AddListener("mg_gfvCloseUIView", OnCloseUIView);
    }

    protected override void DoDestroy() {

        if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView")) {
            Messenger.RemoveListener<GameObject, GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        }

        if (Messenger.eventTable.ContainsKey("mg_gfvCloseUIView")) {
            Messenger.RemoveListener("mg_gfvCloseUIView", OnCloseUIView);
        }
    }
}
