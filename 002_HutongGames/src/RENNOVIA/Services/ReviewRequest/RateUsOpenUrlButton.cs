/*
 * Button in the rate-us view that opens the store review, behind the parental gate when that
 * setting is on. On success it broadcasts the success events, opens the review and destroys the
 * UIView. A gate rejection only broadcasts the reject events. On destroy it logs the outcome to
 * analytics and reports success through Callback, which ReviewRequestController subscribes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using RENNOVIA.Services.ReviewRequest;

namespace RENNOVIA.Services.ReviewRequest
{
    [DisallowMultipleComponent]
    public class RateUsOpenUrlButton : BaseOpenUrlButton
    {
        #region Public members

        [InspectorCategory("Action")]
        public GameObject UIView;

        /// <summary>
        /// Invoked from DoDestroy with whether the review was opened.
        /// </summary>
        public event Action<bool> Callback;

        #endregion;

        #region Private members

        bool _isSuccess;
        string _analyticEventName;
        int _pgAttempts;

        #endregion;

        #region Initialization

        public RateUsOpenUrlButton()
        {
        }

        protected override void DoAwake()
        {
            _analyticEventName = AnalyticsKey.Create(new RennoviaAnalyticsKey("rw", "btn", true));
            // Reads the gate setting once at awake, so remote updates after that don't affect this
            // button.
            widgetSettings.parentalGate = ReviewSettingManager.IsParentalGateEnabled;
        }

        #endregion

        #region Destruction

        #endregion

        #region Event handling

        protected override void DoTouch()
        {
            if (widgetSettings.parentalGate == false)
            {
                _isSuccess = true;
                PlayMakerFSM.BroadcastEvent("MG_RA_SUCCESS");
                Messenger.Broadcast("ma_raSuccess");
                ReviewRequestProxy.OpenReview();
                Destroy(UIView);
                return;
            }

            // Counts only gate openings, so with the gate off the logged attempt count stays 0.
            _pgAttempts++;
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                delegate
                {
                    _isSuccess = true;
                    PlayMakerFSM.BroadcastEvent("MG_RA_SUCCESS");
                    Messenger.Broadcast("ma_raSuccess");
                    ReviewRequestProxy.OpenReview();
                    Destroy(UIView);
                },
                null,
                delegate
                {
                    PlayMakerFSM.BroadcastEvent("MG_PG_REJECT");
                    Messenger.Broadcast("mg_pgReject");
                });
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            var log = new Dictionary<string, object>
            {
                { "result", _isSuccess },
                { "attempts", _pgAttempts },
                { "pg", widgetSettings.parentalGate },
            };
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_analyticEventName, log);

            // Reports false when the button is destroyed without a successful touch or gate pass.
            if (Callback != null)
            {
                Callback(_isSuccess);
            }
        }

        #endregion
    }
}
