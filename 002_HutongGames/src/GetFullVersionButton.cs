/*
 * Button that leads to the full version. DoBreakTouch stops a touch when the widget cannot
 * execute, when a UI view is showing and checkShowUIView is on, or when widgets are locked and the
 * lock is not ignored. It also stops it when checkFullVersion is on and the full-version app is
 * installed; in that case mg_fvtOpen is broadcast so that app is opened instead. Otherwise DoTouch
 * logs analytics, opens the full-version URI (behind the parental gate if configured), closes the
 * full-version view and can notify PlayMaker.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using TouchScript;

[DisallowMultipleComponent]
public class GetFullVersionButton : ButtonWidget {

    protected override bool DoBreakTouch() {

        AppState appState = AppState.instance;

        if (!widgetSettings.canExecute || (checkShowUIView && appState.isShowUIView) || (appState.lockWidgets && !ignoreLockWidget)) {
            return true; // true - значит останавливаем выполнение события
        } else if (checkFullVersion && StartFVT()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Запускаем приложение с полной версией(FVT = full version touch). Если приложение установлено, то вернет true.
    /// </summary>
    bool StartFVT() {       
        
        // Запускаем полную версию с кросс промо флагом
        AppSettings appSettings = AppSettings.instance;
        if (SysUtilsProxy.AppIsInstalled(appSettings.appInfo.GetFullVersionAppUrl())) {
            Messenger.Broadcast("mg_fvtOpen");
            return true;
        }

        return false;
    }

    [InspectorCategory("Action")]
    [InspectorHeader("Переход в стор на полную версию приложения")]
    [InspectorMargin(16)]
    public bool checkShowUIView = false;

    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [InspectorCategory("Action")]
    public bool ignoreLockWidget = false;

    [InspectorCategory("Action")]
    [InspectorShowIf("usingPlayMaker")]
    [InspectorTooltip("Отпралять сообщение в PM: MG_GFV_BUTTON_DO_TOUCH")]
    public bool broadcastDoTouchPMEvent = false;

    [InspectorCategory("Action")]
    public bool checkFullVersion = true;



    protected override void DoTouch() {

        // The event name is the class name, with the name of the object that opened the
        // full-version view appended; for example, a sender named Banner gives
        // GetFullVersionButton-Banner.
        string eventName = this.GetType().Name;
        GameObject senderEvent = GFVController.instance.senderEvent;
        string senderName = string.Empty;
        string targetName = gameObject.name;

        if (senderEvent != null) {
            senderName = senderEvent.name;
            eventName += "-" + senderName;                        
        }

        // The names are converted only after the event name is built, so the event name keeps the
        // raw sender name.
        senderName = senderName.ToUnityAnalytics();
        targetName = targetName.ToUnityAnalytics();

        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>()
                                                                     {{"target", targetName}, {"action", "touch"}});

        if (widgetSettings.parentalGate) {

            // With the gate on, the open event, the URI open, the close broadcast and the
            // PlayMaker event all run only inside the callback handed to the gate service.
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView((p) => {
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>()
                                                                             {{"target", targetName}, {"action", "open"}});
                
                MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
                Messenger.Broadcast("mg_gfvCloseUIView");

                if (broadcastDoTouchPMEvent) {
                    PlayMakerFSM.BroadcastEvent("MG_GFV_BUTTON_DO_TOUCH");
                }
            });

        } else {
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>()
                                                                     {{"target", targetName}, {"action", "open"}});
            
            MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
            Messenger.Broadcast("mg_gfvCloseUIView");

            if (broadcastDoTouchPMEvent){
                PlayMakerFSM.BroadcastEvent("MG_GFV_BUTTON_DO_TOUCH");
            }
        }
    }
}
