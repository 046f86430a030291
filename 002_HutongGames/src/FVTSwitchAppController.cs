/*
 * Opens the installed full-version app, gated by a remote-settings flag, when a button broadcasts
 * mg_fvtOpen, and also a few frames after startup and after each resume. At startup it destroys
 * itself if the configured full-version app id is empty or shorter than 9 characters. A
 * mg_pnsNotification message sets _pushOpened, and the delayed run reads that flag to skip its
 * automatic open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FVTSwitchAppController : GlobalSingletonBehaviour<FVTSwitchAppController>
{
    const int frameWaitAsync = 5;
    bool _lockAsyncTap;
    bool _pushOpened;

    string _afvUrl = string.Empty;
    string RS_key = string.Empty; 

    /// <summary>
    /// Waits a few frames after startup or resume so a push notification that opened the app can
    /// arrive first. If one did, it waits 10 more frames and then skips opening, so the push is
    /// handled in this app. _lockAsyncTap stops two runs from overlapping.
    /// </summary>
    IEnumerator AsyncTrackApp(int waitFrames) {

        if (_lockAsyncTap || !SysUtilsProxy.AppIsInstalled(_afvUrl)) {
            yield break;
        } else {

            _lockAsyncTap = true;
            for(int i = 0; i < waitFrames; i++) {
                yield return null;
            }
            if (_pushOpened) {
                for(int i = 0; i < 10; i++) {
                    yield return null;
                }
                _pushOpened = false;
                _lockAsyncTap = false;
                yield break;
            }
            yield return null;
            DoOpenApp();
            _lockAsyncTap = false;
        }

    }

    void OnPushOpened(string message, Dictionary<string, object> data) {
        _pushOpened = true;
    }

    void DoOpenApp() {
        // Both conditions are checked at open time, so the remote flag can switch the jump off and
        // an app that has been removed is not opened.
        if (RemoteSettings.GetBool(RS_key) && SysUtilsProxy.AppIsInstalled(_afvUrl)) {
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(new RennoviaAnalyticsKey("fvs", "open").ToString(), new Dictionary<string, object>()
            {{"timeSinceStartup", Time.realtimeSinceStartup}});
            SysUtilsProxy.OpenApp(_afvUrl);
        }
    }

    void OnAction() {
        DoOpenApp();
    }

    protected override void DoAwake() {
        

        var fvurl = AppSettings.instance.appInfo.fullVersionAppId;
        if (string.IsNullOrEmpty(fvurl) || fvurl.Length < 9)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        // RS_key is built before the listeners and the coroutine are set up, because DoOpenApp
        // reads it on every path.
        RS_key = new RennoviaAnalyticsKey("fvs", "enable").SetStore().ToString();

        Messenger.AddListener ("mg_fvtOpen", OnAction);  
        Messenger.AddListener<string, Dictionary<string, object>>("mg_pnsNotification", OnPushOpened);
       _afvUrl = AppSettings.instance.appInfo.GetFullVersionAppUrl();
       if (SysUtilsProxy.AppIsInstalled(_afvUrl)) {
          StartCoroutine (AsyncTrackApp(frameWaitAsync));
       }

    }

    protected override void DoDestroy() {

        // Each removal is guarded by ContainsKey, so teardown skips any message that has no entry
        // in Messenger's table.
        if (Messenger.eventTable.ContainsKey ("mg_pnsNotification")) {
            Messenger.RemoveListener<string, Dictionary<string, object>>("mg_pnsNotification", OnPushOpened);
        }

        if (Messenger.eventTable.ContainsKey ("mg_fvtOpen")) {
            Messenger.RemoveListener ("mg_fvtOpen", OnAction);   
        }
        
        base.DoDestroy();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume (pauseStatus false) starts a run; if an earlier run is still waiting,
        // _lockAsyncTap makes the new one return at once.
        if (!pauseStatus)
        {
            StartCoroutine(AsyncTrackApp(frameWaitAsync));
        }
    }

}
