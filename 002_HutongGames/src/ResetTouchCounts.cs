/*
 * On Awake, clears button touch state, unlocks widgets, zeroes the UI view mode, then removes
 * itself.
 */
using UnityEngine;

public class ResetTouchCounts : MonoBehaviour {

    void Awake()
    {
        ButtonWidget.ResetTouchInProcess();
        GlobalSingletonBehaviour<AppState>.instance.lockWidgets = false;
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode = 0;

        Destroy(this);
    }
}
