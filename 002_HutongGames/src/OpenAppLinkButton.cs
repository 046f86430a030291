/*
 * Button widget that opens, or sends the user to the store page for, the app named by appKey
 * through the shared AppsIdentifiersContoller. DoStart picks the analytics event name, caches the
 * controller, shows one of two link objects based on whether the app is installed, and sends a
 * "show" event. DoTouch rechecks the install state with a forced check, sends a "touch" event, and
 * then opens the app either directly or from a parental gate callback. An installed app clears
 * widgetSettings.parentalGate for this widget.
 */
using FullInspector;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;

public class OpenAppLinkButton : ButtonWidget 
{
    [InspectorCategory("Action")]
    [InspectorTooltip("Тег рекламируемого приложения.")]
    [InspectorMargin(16)]
    public string appKey;
    [InspectorCategory("Action")]
    [InspectorTooltip("Имя события аналитики, отправляемого с данными по кнопке. Значение по умолчанию - rennovia_<store>_cp_appLinkButton")]
    public string uaEvent;
    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение установлено на устройстве")]
    public UnityEngine.GameObject localAppLink;
    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение не установлено на устройстве")]
    public UnityEngine.GameObject storeAppLink;
    [InspectorCategory("Action")]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [InspectorMargin(16)]
    public bool ignoreLockWidget;
    [InspectorCategory("Action")]
    [InspectorTooltip("Используется для формирования статистики программ продвижения. Значение по умолчанию - other.")]
    public CyreDorReferalsSource referalsSource = CyreDorReferalsSource.Other;

    private AppsIdentifiersContoller _appsIdentifiersController;
    private string _uaEventType;

    /// <summary>
    /// forceCheck is false from DoStart and true from DoTouch. The parental gate flag is only ever
    /// cleared here, never set back. Either link object may be null and is then skipped.
    /// </summary>
    void UpdateInstallState(bool forceCheck)
    {
        bool isInstalled = _appsIdentifiersController.IsInstalled(appKey, forceCheck);
        if(isInstalled)
            widgetSettings.parentalGate = false;
        if(localAppLink != null)
            localAppLink.SetActive(isInstalled);
        if(storeAppLink != null)
            storeAppLink.SetActive(!isInstalled);
    }

    /// <summary>
    /// Touch is blocked when the global widget lock is on and ignoreLockWidget is false, or
    /// whenever widgetSettings.canExecute is false.
    /// </summary>
    protected override bool DoBreakTouch()
    {
        return (!ignoreLockWidget && GlobalSingletonBehaviour<AppState>.instance.lockWidgets) || !widgetSettings.canExecute;
    }

    protected override void DoTouch()
    {
        // Runs before the gate check below, so an app installed since start skips the gate.
        UpdateInstallState(true);

        _appsIdentifiersController.SendAnalytics(_uaEventType, "touch", appKey, appKey);

        // Если задана опция - запрашиваем расрыватель
        if (referalsSource != CyreDorReferalsSource.Cross && widgetSettings.parentalGate)
        {
            // The gate is skipped for the Cross referral source; otherwise OpenApp runs only from
            // the gate callback, which ignores its argument.
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView((p) =>
            {
                _appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
            });
        }
        else
            _appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
    }

    /// <summary>
    /// Must run before any touch, because DoTouch uses the controller cached here.
    /// </summary>
    protected override void DoStart()
    {
        if(SysUtilsProxy.isTV)
            widgetSettings.parentalGate = false;

        // A null or empty uaEvent falls back to CPAnalytics.defaultAppLinkEvent.
        _uaEventType = !string.IsNullOrEmpty(uaEvent) ? uaEvent : CPAnalytics.defaultAppLinkEvent;

        _appsIdentifiersController = AppsIdentifiersContoller.instance;

        UpdateInstallState(false);

        _appsIdentifiersController.SendAnalytics(_uaEventType, "show", appKey, appKey);
    }
}
