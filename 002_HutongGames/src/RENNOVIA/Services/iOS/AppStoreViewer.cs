/*
 * Holds the enable flag and the page events for an app store page viewer. On awake it renames its
 * object, reads the enable flag from remote settings or else from the value cached in local prefs,
 * writes the result back and reports it to analytics. The static preload, show, query and remove
 * calls each go through Run on the singleton and then return false or do nothing, whatever
 * IsEnabled holds. The public instance callbacks log page loaded, not loaded and closed
 * notifications and pass them on to the static events.
 */
using System.Collections.Generic;
using UnityEngine;
using RENNOVIA.Services;
using System;

namespace RENNOVIA.Services.iOS {
    /// <summary>
    /// <see href="https://developer.apple.com/library/archive/documentation/LanguagesUtilities/Conceptual/iTunesConnect_Guide/Chapters/Preparing.html#//apple_ref/doc/uid/TP40011225-CH22-SW2"/>
    /// </summary>
    public class AppStoreViewer : GlobalSingletonBehaviour<AppStoreViewer>
    {
        /// <summary>
        /// Static backing delegates, so subscribers are shared by every instance and outlive any
        /// single object; the custom accessors only combine and remove handlers.
        /// </summary>
        private static Action<string> s_OnPageLoaded;
        public static event Action<string> OnPageLoaded { add => s_OnPageLoaded += value; remove => s_OnPageLoaded -= value; }
        private static Action<string, string> s_OnPageNotLoaded;
        public static event Action<string, string> OnPageNotLoaded { add => s_OnPageNotLoaded += value; remove => s_OnPageNotLoaded -= value; }
        private static Action s_OnPageClosed;
        public static event Action OnPageClosed { add => s_OnPageClosed += value; remove => s_OnPageClosed -= value; }

        private static bool _forcePortView;

        /// <summary>
        /// Keys are built once per instance; _enable_key is used both as the remote settings key
        /// and as the local prefs key.
        /// </summary>
        private readonly string _enable_key = new RennoviaAnalyticsKey("asv", "enable").SetStore().ToString();
        private readonly string _enable_a_key = new RennoviaAnalyticsKey("asv", "enabled").SetStore().ToString();
        private readonly string _pmod_key = new RennoviaAnalyticsKey("asv", "pmod").SetStore().ToString();
        private readonly string _pmod_a_key = new RennoviaAnalyticsKey("asv", "pmodEnabled").SetStore().ToString();

        public static bool IsEnabled { get; private set; }

        protected override void DoAwake()
        {
            base.DoAwake();
            // Gives the object a fixed name, so anything that addresses it by name finds it
            // however it was created.
            gameObject.name = nameof(AppStoreViewer);

            GetIsEnabled();
            GetForcePortView();
        }

        private void GetIsEnabled()
        {
            if (RemoteSettings.HasKey(_enable_key))
            {
                // A remote value always wins and overwrites the cached one below.
                IsEnabled = RemoteSettings.GetBool(_enable_key);
            }
            else
            {
                // Defaults to 0, so with neither a remote nor a cached value the feature is off.
                int value = 0;
                MgLocalPrefs.instance.GetInt(_enable_key, ref value);
                IsEnabled = value == 1;
            }

            // Caching the result lets a later launch without the remote key reuse the last known
            // value.
            MgLocalPrefs.instance.SetInt(_enable_key, IsEnabled ? 1 : 0);
            AnalyticsService.instance.TrackEvent(_enable_a_key, new Dictionary<string, object> { ["value"] = IsEnabled });
        }

        private void GetForcePortView()
        {
        }

        public static bool preloadAppPage(string appID, string tokenProvider = null, CyreDorReferalsSource campaignSource = CyreDorReferalsSource.Other, Action<string> OnLoaded = null, Action<string, string> OnNotLoaded = null)
        {
            // Goes through the singleton before the enable check; both paths below return false.
            instance.Run();

            if(!IsEnabled)
            {
                return false;
            }

            return false;
        }

        public static bool preloadAppPage(int appID, string tokenProvider = null, CyreDorReferalsSource campaignSource = CyreDorReferalsSource.Other, Action<string> OnLoaded = null, Action<string, string> OnNotLoaded = null)
        {
            instance.Run();

            // Both branches give false, so the result does not depend on IsEnabled.
            return IsEnabled ? false : false;
        }

        public static bool ShowAppPage(string appID)
        {
            instance.Run();
            return IsEnabled ? false : false;
        }

        public static bool ShowAppPage(int appID)
        {
            instance.Run();
            return IsEnabled ? false : false;
        }

        public static bool IsAppPagePreloaded(string appID)
        {
            instance.Run();
            return IsEnabled ? false : false;
        }

        public static bool IsAppPagePreloaded(int appID)
        {
            instance.Run();
            return IsEnabled ? false : false;
        }

        public static void RemoveAppPage(string appID)
        {
            instance.Run();
            if (!IsEnabled)
            { return; }
        }

        public static void RemoveAppPage(int appID)
        {
            instance.Run();
            if (!IsEnabled)
            { return; }
        }

        public static void RemoveAllAppPages()
        {
            instance.Run();
            if (!IsEnabled)
            { return; }
        }

        private void Run()
        {
            if (AppStoreViewer.instance == null)
            { }
        }

        /****** Default Unity iOS Callbacks ******/

        public void OnAppPageClosed()
        {
            if (s_OnPageClosed != null)
                s_OnPageClosed();
            Debug.Log("AppstoreHandler:: AppPage closed.");
        }

        public void OnAppPageLoaded(string message) // string is appID
        {
            Debug.Log("AppstoreHandler: OnAppPageLoaded: " + message);
            if (s_OnPageLoaded != null)
                s_OnPageLoaded(message);
        }

        public void OnAppPageNotLoaded(string message) //string is appID=you_entered
        {
            Debug.Log("AppstoreHandler: OnAppPageNotLoaded: " + message);
            // Without subscribers the message is only logged and not parsed.
            if (s_OnPageNotLoaded != null)
            {
                if (string.IsNullOrEmpty(message))
                {
                    // A null or empty message reaches handlers as two nulls.
                    s_OnPageNotLoaded(null, null);
                    return;
                }
                
                // Splits at the first space: "timeout page gone" gives error "timeout" and detail
                // " page gone", which keeps the leading space because the second Substring starts
                // at that space.
                int index = message.IndexOf(' ');
                if (index >= 0)
                {
                    string error = message.Substring(0, index);
                    s_OnPageNotLoaded(error, message.Substring(error.Length));
                }
                else
                {
                    // With no space, the whole message is the error and the detail is null.
                    s_OnPageNotLoaded(message, null);
                }
            }
        }
    }
}
