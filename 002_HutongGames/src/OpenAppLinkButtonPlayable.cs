using FullInspector;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using System;
using UnityEngine;

/// <summary>
/// Button that opens another app, or its store page, for appKey through AppsIdentifiersContoller.
/// It shows localAppLink or storeAppLink according to whether the app is installed, and refreshes
/// that state on start, on each touch and on a Messenger event. It sends show and touch analytics,
/// and routes the open through the parental gate while widgetSettings.parentalGate is set.
/// </summary>
public class OpenAppLinkButtonPlayable : ButtonWidget
{

    [InspectorCategory("Action"), InspectorMargin(16)]
    public String appKey;
    
    [InspectorTooltip("Используется для формирования статистики программ продвижения. Значение по умолчанию - other."), InspectorCategory("Action")]
    public CyreDorReferalsSource referalsSource = CyreDorReferalsSource.Other;

    [InspectorTooltip("Имя события аналитики, отправляемого с данными по кнопке. Значение по умолчанию - rennovia.<store>.cp.appLinkButton"),InspectorCategory("Action")]
    public string uaEvent;

    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение установлено на устройстве")]
    public GameObject localAppLink;

    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение не установлено на устройстве")]
    public GameObject storeAppLink;

    [InspectorCategory("Action"), InspectorMargin(16)]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidget;

    [InspectorCategory("Action")]
    public bool addListenerRefreshAppLink = true;

    #region Actions
    private RENNOVIA.Services.DynamicLinks.AppsIdentifiersContoller _appsIdentifiersController;
    #endregion
    #region Logic

    private bool _appIsInstalled;
    /// <summary>
    /// The setter only ever turns parentalGate off, never back on, so once the app is seen
    /// installed, or on TV, the gate stays off for this instance.
    /// </summary>
    protected bool appIsInstalled{
        set
        {
            _appIsInstalled=value;
            if(localAppLink!=null)
                localAppLink.SetActive(_appIsInstalled);
            if(storeAppLink!=null)
                storeAppLink.SetActive(!_appIsInstalled);

            if (_appIsInstalled)
            {
                // если приложение инсталлировано нет смысла показывать капчу
                widgetSettings.parentalGate = false;
            }
            else if(SysUtilsProxy.isTV) {
				// если платформа TV капчу тоже не показываем
                widgetSettings.parentalGate = false;
            }
        }
    }
    private String _uaEventType
    {
        get
        {
            // An empty or null uaEvent falls back to the shared default event name.
            return !String.IsNullOrEmpty(uaEvent) ? uaEvent : CPAnalytics.defaultAppLinkEvent;
        }
    }
    #endregion
    
    #region ButtonWidget Impl
    private void OnRefreshAppLink(String a_appKey, bool isInstalled)
    {
        // The Messenger event is broadcast for any app, so updates for other keys are ignored.
        if(appKey==a_appKey)
            appIsInstalled = isInstalled;
    }


    protected override void DoAwake()
    {
        _appsIdentifiersController = GlobalSingletonBehaviour<AppsIdentifiersContoller>.instance;
        // The listener is added only under this flag, and DoDestroy removes it under the same
        // flag, so the two stay paired.
        if (addListenerRefreshAppLink)
        {
            Messenger.AddListener<String, bool>(GlobalEvents.mg_adChangeStateAppLink, OnRefreshAppLink);
        }
    }

    protected override void DoStart()
    {
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
        _appsIdentifiersController.SendAnalytics(_uaEventType, "show", appKey, appKey);
    }

    protected override Boolean DoBreakTouch()
    {
        // && binds tighter than ||, so touches are blocked when the widget lock is honoured and
        // set, or whenever canExecute is false.
        return !ignoreLockWidget && AppState.instance.lockWidgets || !widgetSettings.canExecute;
    }

    protected override void DoTouch()
    {
        // The installed state is refreshed before the gate check because the setter can clear
        // parentalGate.
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
        _appsIdentifiersController.SendAnalytics(_uaEventType, "touch", appKey, appKey);
        if (widgetSettings.parentalGate)
        {
            // The app opens only when the gate view calls this delegate; its argument is not used.
            AppState.instance.parentalGateSvc.CreateUIView(delegate (MonoBehaviour p)
            {
                _appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
            });
        }
        else
        {
            _appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
        }
    }

    protected override void DoDestroy()
    {
        if ((addListenerRefreshAppLink) && Messenger.eventTable.ContainsKey(GlobalEvents.mg_adChangeStateAppLink))
        {
            Messenger.RemoveListener<String, bool>(GlobalEvents.mg_adChangeStateAppLink, OnRefreshAppLink);
        }
    }

    #endregion
}
