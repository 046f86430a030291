/*
 * Handles a tap on the review button. It broadcasts PE/SISTEM/RTA_OK and logs a touch analytics
 * event. It then logs an open event and asks the ReviewRequestController for a review, behind the
 * parental gate when widgetSettings.parentalGate is on.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Analytics;


[DisallowMultipleComponent]
public class ReviewButtonSystem : BaseOpenUrlButton {

    protected override void DoTouch() {
		PlayMakerFSM.BroadcastEvent("PE/SISTEM/RTA_OK");

		// Only a stored value of 0 turns the gate off; a missing key or any other value keeps the
		// existing setting.
		if(PlayerPrefs.HasKey("FunnyFoods/RTA_PARENTAL_GATE_ENABLE")){
			if(PlayerPrefs.GetInt("FunnyFoods/RTA_PARENTAL_GATE_ENABLE") == 0){
				widgetSettings.parentalGate = false;
			}
		}

        uaData["action"] = "touch";
        Analytics.CustomEvent(_uaOpenUrlEvent, uaData);
 
        if (widgetSettings.parentalGate) {
            // On the gated path, the open event and the review request run only in the gate's
            // callback, and MG_PG_SUCCESS is broadcast only on the ungated path.
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView((p) => {
                uaData["action"] = "open";
                Analytics.CustomEvent(_uaOpenUrlEvent, uaData);					
                GlobalSingletonBehaviour<RENNOVIA.Services.ReviewRequest.ReviewRequestController>.instance.RequestReview();
            });
        } else {
	     	uaData["action"] = "open";
	        Analytics.CustomEvent(_uaOpenUrlEvent, uaData);
			GlobalSingletonBehaviour<RENNOVIA.Services.ReviewRequest.ReviewRequestController>.instance.RequestReview();
			PlayMakerFSM.BroadcastEvent("MG_PG_SUCCESS");
        }
    }
}
