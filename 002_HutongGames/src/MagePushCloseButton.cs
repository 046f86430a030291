/*
 * Close button of the push scene. A touch, or a released Escape key, loads scene 0. It is inert
 * while the linked open button is busy or when no open button is set.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MagePushCloseButton : ButtonWidget
{
    [FullInspector.InspectorCategory("Action")]
    public MagePushOpenButton openButton;
    protected override bool DoBreakTouch ()
    {
     	return (openButton != null) ? openButton.inProcess : true;
    }

    protected override void DoTouch ()
    {
        if(openButton == null)
       		return;

        openButton.inProcess = true;
        GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
    }
    
    private void Update()
    {
        if(openButton == null)
            return;

        if(openButton.inProcess)
            return;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Input.ResetInputAxes();
            Touch();
        }
    }
}
