/*
 * When this component is destroyed, it broadcasts every event name in lstEvents to the PlayMaker
 * state machines, in list order.
 */
using System.Collections.Generic;
using FullInspector;

public class PE_SendEventOnDestroy : BaseBehavior {
    public List<string> lstEvents;

    protected override void Awake() { }
    void OnDestroy() {
        for (int i = 0; i <lstEvents.Count; i++) {
            PlayMakerFSM.BroadcastEvent(lstEvents[i]);
        } 
    }
}
