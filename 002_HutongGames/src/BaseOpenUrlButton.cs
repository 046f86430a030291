/*
 * Opens a URI supplied by a subclass when the button is tapped, and reports each stage to
 * AnalyticsService under an event named after the concrete type. DoAwake builds the shared uaData
 * dictionary and sends "create". DoTouch asks GetUri for the target and sends "touch". It then
 * sends "open" and calls MgCommonUtils.OpenUriWithAudit, either at once or from the parental
 * gate's callback. DoDestroy sends "destroy". ButtonWidget decides when DoTouch runs and consults
 * DoBreakTouch first.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseOpenUrlButton : ButtonWidget
{
    #region InspectorSettings
    [InspectorCategory("Action")]
    [InspectorMargin(16)]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidget;
    #endregion

    #region Private Vars
    protected Dictionary<string, object> uaData;
    protected string _uaOpenUrlEvent = "BaseOpenUrlButton";
    protected string _fullName = "empty";
    #endregion

    #region Abstract functions
    /// <summary>
    /// The default returns an empty string, which makes DoTouch return before any analytics or
    /// navigation; subclasses override it to name a target.
    /// </summary>
    public virtual string GetUri()
    {
        return string.Empty;
    }
    #endregion

    #region Actions Private
    protected override void DoAwake()
    {
        // Uses the runtime type, so a SupportButton reports its events under "SupportButton"
        // rather than under the base class name.
        _uaOpenUrlEvent = GetType().Name;
        _fullName = gameObject.GetFullName();
        uaData = new Dictionary<string, object>()
        {
            { "action", "create" },
            { "sender", _fullName}
        };
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    }

    protected override void DoDestroy()
    {
        uaData = new Dictionary<string, object>()
        {
            { "action", "destroy" }
        };
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    }

    protected override bool DoBreakTouch()
    {
        // Blocked while AppState.lockWidgets is set unless ignoreLockWidget is true, and whenever
        // canExecute is false, whatever ignoreLockWidget says.
        var isBlocked = (!ignoreLockWidget && GlobalSingletonBehaviour<AppState>.instance.lockWidgets)
                        || !widgetSettings.canExecute;

        return isBlocked;
    }

    protected override void DoTouch()
    {
        var uri = GetUri();
        // A null or empty URI means nothing is tracked and nothing is opened.
        if (string.IsNullOrEmpty(uri))
        {
            return;
        }

        // Changes the dictionary built in DoAwake, so the "sender" entry stays in every touch and
        // open event.
        uaData["action"] = "touch";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

        if (widgetSettings.parentalGate)
        {
            // With the gate on, "open" is sent and the URI opened only from the gate's callback,
            // so a gate that never calls back leaves just the "touch" event.
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                delegate(MonoBehaviour p)
                {
                    uaData["action"] = "open";
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

                    MgCommonUtils.OpenUriWithAudit(this, uri);
                });
        }
        else
        {
            uaData["action"] = "open";
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

            MgCommonUtils.OpenUriWithAudit(this, uri);
        }
    }
    #endregion
}
