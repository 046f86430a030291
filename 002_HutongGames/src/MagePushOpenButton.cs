/*
 * Open button of the push scene. It opens the store page of the paid app if that app is installed,
 * otherwise the free one, then loads scene 0, optionally behind a parental gate.
 */
using UnityEngine;
using ZalteRex.Services.Push;

[DisallowMultipleComponent]
public class MagePushOpenButton : ButtonWidget
{ 
    /// <summary>
    /// Blocks repeated touches and the close button. After the first touch it is cleared only when
    /// the parental gate is refused or cancelled.
    /// </summary>
    public bool inProcess = false;

    private void OpenBanner()
    {
        string appID = MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID) ? PushNotificationState.paidAppID : PushNotificationState.appID;
        MgCommonUtils.GetAppInStore(appID, CyreDorReferalsSource.Push);
        GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        inProcess = false;

        GlobalSingletonBehaviour<AppState>.instance.ResetState();
    }

    protected override bool DoBreakTouch()
    {
        return inProcess;
    }

    /// <summary>
    /// The flag is raised before the gate opens, so a second touch during the gate is ignored. The
    /// success path leaves the flag set, because it leaves the scene.
    /// </summary>
    protected override void DoTouch()
    {
        inProcess = true;

        if(widgetSettings.parentalGate) {

            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                (p) => { 
                    OpenBanner();
                },
                (r) => {
                    inProcess = false;
                },
                (c) => {
                    inProcess = false;
                }
            );
        }
        else
            OpenBanner();
    }

    /// <summary>
    /// When the button goes away, the shared push data is cleared and the app state is reset before
    /// base cleanup.
    /// </summary>
    protected override void DoDestroy()
    {
        PushNotificationState.ClearData();
        GlobalSingletonBehaviour<AppState>.instance.ResetState();
		base.DoDestroy();	
	}
}
