/*
 * Asks ReviewRequestController for a review instead of opening a URI, while keeping
 * BaseOpenUrlButton's analytics events. Because DoTouch is replaced whole, GetUri's empty default
 * never stops it. It sends "touch", then "open", then calls RequestReview(null, true), behind the
 * parental gate when that is enabled.
 */
using UnityEngine;
using FullInspector;
using RENNOVIA.Services.ReviewRequest;

[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton
{
    protected override void DoTouch()
    {
        uaData["action"] = "touch";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

        if (widgetSettings.parentalGate)
        {
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                delegate (MonoBehaviour p)
                {
                    uaData["action"] = "open";
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

                    GlobalSingletonBehaviour<ReviewRequestController>.instance.RequestReview(null, true);
                });
        }
        else
        {
            uaData["action"] = "open";
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);

            GlobalSingletonBehaviour<ReviewRequestController>.instance.RequestReview(null, true);
        }
    }
}
