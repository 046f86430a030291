/*
 * Decides whether to show the rate-us prompt, and shows it. A forced request marks the app as
 * rated and opens the store review directly. Otherwise, outside the editor, it refuses when the
 * show limit is reached, the app is rated or there is no network. If it passes, it instantiates
 * the prompt under the UI container and hooks its button's Callback. Counters load in DoAwake and
 * are saved on every request result and on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RENNOVIA.Services.ReviewRequest;

namespace RENNOVIA.Services.ReviewRequest
{
    /// <summary>
    /// Persists show and request counters plus the rated flag under the "rennovia/rw/" prefix, and every
    /// outcome of a request is logged to analytics through EndRequest.
    /// </summary>
    public class ReviewRequestController : GlobalSingletonBehaviour<ReviewRequestController>
    {
        #region Nested types

        /// <summary>
        /// ToManyCalls means ShowsCount has reached ReviewSettingManager.MaxShowCount.
        /// </summary>
        public enum RequestResult
        {
            Showed,
            ToManyCalls,
            NoPrefab,
            NoConnection,
            IsRated,
        }

        #endregion

        #region Public properties

        public int ShowsCount { get; private set; }

        public int RequestCount { get; private set; }

        public bool IsRated { get; private set; }

        #endregion

        private readonly string _analyticKey;

        public ReviewRequestController()
        {
            // Zero here is also the fallback ReadData uses when no count is stored.
            ShowsCount = 0;
            _analyticKey = new RennoviaAnalyticsKey("rw", "request", true).ToString();
        }

        #region Public methods

        public RequestResult RequestReview(Action<bool> reviewWindowCallback = null, bool force = false)
        {
            // Counted on every call, refused ones included. Example: with MaxShowCount 2 and two
            // earlier shows, a third call on a device returns ToManyCalls with RequestCount 3 and
            // ShowsCount still 2.
            RequestCount++;

            if (force)
            {
                ShowsCount++;
                // Forcing sets the rated flag before the user acts, so later unforced requests
                // return IsRated.
                IsRated = true;
                SaveData();
                ReviewRequestProxy.OpenReview();
                return EndRequest(RequestResult.Showed, true);
            }

            // In the editor all three checks are skipped, so the prompt shows on every call as
            // long as the prefab loads.
            if (!Application.isEditor)
            {
                if (ShowsCount >= ReviewSettingManager.MaxShowCount)
                {
                    return EndRequest(RequestResult.ToManyCalls, false);
                }

                if (IsRated)
                {
                    return EndRequest(RequestResult.IsRated, false);
                }

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return EndRequest(RequestResult.NoConnection, false);
                }
            }

            var uiViewObject = Resources.Load<GameObject>(_uriReviewPrefab);
            if (uiViewObject == null)
            {
                return EndRequest(RequestResult.NoPrefab, force);
            }

            ShowsCount++;
            uiViewObject = Instantiate(uiViewObject, GlobalSingletonBehaviour<AppState>.instance.uiContainer.transform);
            // Places the prompt at local (0,0,-2) with unit scale inside the container.
            uiViewObject.transform.localPosition = 2f * Vector3.back;
            uiViewObject.transform.localScale = Vector3.one;

            var button = uiViewObject.GetComponentInChildren<RateUsOpenUrlButton>();
            if (button != null)
            {
                button.UIView = uiViewObject;
                // The caller's callback runs before ReviewResultCallback. A missing button leaves
                // both unhooked, and the request still reports Showed.
                button.Callback += reviewWindowCallback;
                button.Callback += ReviewResultCallback;
            }

            return EndRequest(RequestResult.Showed, force);
        }

        #endregion

        #region Private methods

        void ReviewResultCallback(bool result)
        {
            // Only a success sets the flag, and only once; a decline keeps later prompts possible.
            if (IsRated || result == false) return;
            IsRated = true;
            SaveData();
        }

        #region Initialization

        protected override void DoAwake()
        {
            ReadData();
        }

        #endregion

        #region Destruction

        protected override void DoDestroy()
        {
            SaveData();
        }

        #endregion

        #endregion

        #region Private members

        private readonly string _uriReviewPrefab = "UI/rateUsUIView";
        private readonly string _playerPrefsPrefix = "rennovia/rw/";

        private void SaveData()
        {
            PlayerPrefs.SetInt(_playerPrefsPrefix + "ShowsCount", ShowsCount);
            PlayerPrefs.SetInt(_playerPrefsPrefix + "RequestCount", RequestCount);
            PlayerPrefs.SetInt(_playerPrefsPrefix + "IsRated", IsRated ? 1 : 0);

            // Mirrors the rated flag in the "True"/"False" form that the game's other flags use.
            PlayerPrefs.SetString("Total/RENNOVIA/AppRated", IsRated.ToString());
            PlayerPrefs.Save();
        }

        private void ReadData()
        {
            // Stored values take priority; absent keys keep the current counts, and IsRated
            // defaults to false.
            ShowsCount = PlayerPrefs.GetInt(_playerPrefsPrefix + "ShowsCount", ShowsCount);
            RequestCount = PlayerPrefs.GetInt(_playerPrefsPrefix + "RequestCount", RequestCount);
            IsRated = PlayerPrefs.GetInt(_playerPrefsPrefix + "IsRated", default(int)) != 0;
        }

        /// <summary>
        /// Every result path ends here, so each request is saved and logged with its counters and
        /// the current limit.
        /// </summary>
        private RequestResult EndRequest(RequestResult result, bool isForced = false)
        {
            SaveData();
            var log = new Dictionary<string, object>
            {
                { "result", result.ToString() },
                { "shows", ShowsCount },
                { "requests", RequestCount },
                { "max", ReviewSettingManager.MaxShowCount },
                { "isRated", IsRated },
                { "forced", isForced },
            };
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_analyticKey, log);
            return result;
        }

        #endregion
    }
}
