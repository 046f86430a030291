/*
 * Obtains install attribution for the app at most once while its saved PlayerPrefs key exists.
 * Init first tries the cached value; if there is none, a coroutine binds a native Java referrer
 * service to the current Unity activity and polls its static fields until it reports done. A
 * finished referrer link is parsed into campaign fields plus click and install times, stored in
 * ReferrerInfo, saved as JSON and sent to analytics. The saved key doubles as the marker that the
 * query has already run, and IsInited and _isBusy stop Init from starting a second query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.Android
{
    public class AndroidInstallReferrerService : GlobalSingletonBehaviour<AndroidInstallReferrerService>
    {
        const string UnityPlayerClassName = "com.unity3d.player.UnityPlayer";
        const string UnityActivityFildName = "currentActivity";

        //Android Java
        const string ReferrerServiceClassName = @"com.beldero.installreferrer.InstallReferrerService";
        const string ReferrerServiceMethodName = "ConnectToService";

        const string ReferrerServiceIsDone = "IsDone";
        const string ReferrerServiceFailReason = "FailReason";
        const string ReferrerServiceReferrerLink = @"ReferrerLink";
        const string ReferrerServiceReferrerClickTime = "ReferrerClickTime";
        const string ReferrerServiceReferrerInstallTime = "ReferrerInstallTime";

        //Constants
        const string savedKey = "AndroidInstallReferrerData";

        AndroidJavaClass _referrerClass;
        AndroidJavaObject _unityActivityObject;
        string _failReason;
        /// <summary>
        /// Set at the start of ConnectAndReadData; Init returns early while it is true.
        /// </summary>
        bool _isBusy;
        public bool IsInited { get; private set; }
        /// <summary>
        /// Null when no referrer was found, when the link was only the default organic string, or
        /// when saved JSON failed to parse.
        /// </summary>
        public InstallReferrerInfo? ReferrerInfo { get; private set; }

        public struct InstallReferrerInfo
        {
            public DateTime? InstallTime;
            public DateTime? ClickTime;
            public string Source;
            public string Medium;
            public string Campaign;
            public string Term;
            public string Content;
        }


        void Start()
        {
            Init();
        }

        public void Init()
        {
            if (IsInited || _isBusy)
                return;

            // Any saved key, even an empty one, counts as done, so the native service is only
            // queried when nothing has been stored yet.
            if (ReadSavedData())
            {
                IsInited = true;
                return;
            }

            StartCoroutine(ConnectAndReadData());
        }

        /// <summary>
        /// Polls the native service up to six times, one second apart; without a saved referrer it
        /// then writes an empty string so later launches skip the query.
        /// </summary>
        IEnumerator ConnectAndReadData()
        {
            _isBusy = true;

            // Any exception here leaves _referrerClass null, because it is assigned last, and
            // sends control to the failure branch below.
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass(UnityPlayerClassName);
                _unityActivityObject = unityPlayer.GetStatic<AndroidJavaObject>(UnityActivityFildName);
                _referrerClass = new AndroidJavaClass(ReferrerServiceClassName);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                AnalyticsService.instance.TrackEvent(new RennoviaAnalyticsKey("air", "exeption").SetStore().ToString(), e.Message);
            }

            if (_referrerClass != null)
            {
                // Asks the native side to start connecting; results arrive later through the
                // static fields that GetReferrerData polls.
                _referrerClass.CallStatic(ReferrerServiceMethodName, _unityActivityObject);

                // GetReferrerData is evaluated before the counter, so a true result ends the loop
                // without another wait; otherwise the counter stops it after the fifth one-second
                // wait.
                for (int count = 0; !GetReferrerData() && ++count <= 5; )
                { yield return new WaitForSeconds(1); }
            }
            else
            {
                AnalyticsService.instance.TrackEvent(new RennoviaAnalyticsKey("air", "fail").SetStore().ToString(), "no referrerClass");
                Debug.LogError(_referrerClass + " was now found.");
            }
            // Skipped when ParseLink has already saved referrer JSON under the same key.
            if (!PlayerPrefs.HasKey(savedKey))
                PlayerPrefs.SetString(savedKey, string.Empty);
        }

        bool ReadSavedData()
        {
            if (!PlayerPrefs.HasKey(savedKey))
            {
                return false;
            }

            // An empty string is the no-referrer marker: it leaves ReferrerInfo null but still
            // returns true below.
            string strinfo = PlayerPrefs.GetString(savedKey, null);
            if (!string.IsNullOrEmpty(strinfo))
            {
                try
                {
                    ReferrerInfo = JsonUtility.FromJson<InstallReferrerInfo>(strinfo);
                }
                catch (Exception e)
                {
                    // Unparseable JSON also counts as already queried; ReferrerInfo is reset to
                    // null instead of querying again.
                    Debug.LogError(e);
                    ReferrerInfo = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false only while the native service reports not done; a fail reason, a thrown
        /// exception or a completed read all return true and stop polling.
        /// </summary>
        bool GetReferrerData()
        {
            string link = null;
            long click = 0;
            long install = 0;

            try
            {
                if (!_referrerClass.GetStatic<bool>(ReferrerServiceIsDone))
                {
                    return false;
                }

                // A non-empty fail reason ends polling without touching ReferrerInfo.
                _failReason = _referrerClass.GetStatic<string>(ReferrerServiceFailReason);
                if (!string.IsNullOrEmpty(_failReason))
                {
                    return true;
                }

                link = _referrerClass.GetStatic<string>(ReferrerServiceReferrerLink);
                click = _referrerClass.GetStatic<long>(ReferrerServiceReferrerClickTime);
                install = _referrerClass.GetStatic<long>(ReferrerServiceReferrerInstallTime);
            }
            catch (Exception e)
            {
                // After an exception the link stays null, so ParseLink below returns without
                // changing anything.
                Console.WriteLine(e);
            }

            ParseLink(link, click, install);
            return true;
        }

        void ParseLink(string link, long click, long install)
        {
            // The default organic referrer carries no campaign data, so ReferrerInfo is cleared
            // and nothing is saved or tracked.
            if (string.Equals(link, "utm_source=google-play&utm_medium=organic"))
            {
                Debug.Log("Link is base string. No information.");
                ReferrerInfo = null;
                return;
            }

            // A null link and empty entries both end here; "utm_source=ads&&utm_term=x" gives two
            // pairs, because the empty entry is dropped.
            string[] pairs = link?.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            if (pairs == null || pairs.Length < 1)
            {
                return;
            }

            InstallReferrerInfo info = new InstallReferrerInfo();
            Dictionary<string, object> dict = new Dictionary<string, object>(5);

            foreach (string pair in pairs)
            {
                // Only the first two pieces are used: "a=b=c" keeps "b", while "key=" splits to
                // one piece and is skipped.
                string[] keyValue = pair.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue == null || keyValue.Length < 2)
                {
                    continue;
                }

                // Every pair goes into the analytics dictionary, not just the five utm keys copied
                // into info; a repeated key keeps its last value in both.
                dict[keyValue[0]] = keyValue[1];

                switch (keyValue[0])
                {
                    case "utm_source":
                        info.Source = keyValue[1];
                        break;
                    case "utm_medium":
                        info.Medium = keyValue[1];
                        break;
                    case "utm_campaign":
                        info.Campaign = keyValue[1];
                        break;
                    case "utm_term":
                        info.Term = keyValue[1];
                        break;
                    case "utm_content":
                        info.Content = keyValue[1];
                        break;
                }
            }

            // Nothing is saved or tracked unless at least one key=value pair was parsed.
            if (dict.Count == 0)
            {
                return;
            }

            // Zero is treated as no timestamp, leaving the field null.
            if (install != 0)
                info.InstallTime = DateConverter(install);
            if (click != 0)
                info.ClickTime = DateConverter(click);

            ReferrerInfo = info;

            PlayerPrefs.SetString(savedKey, JsonUtility.ToJson(ReferrerInfo));
            PlayerPrefs.Save();

            AnalyticsService.instance.TrackEvent(new RennoviaAnalyticsKey("air", "referrer").SetStore().ToString(), dict);
        }

        /// <summary>
        /// Treats the value as seconds since the Unix epoch in UTC; 90 gives one minute thirty
        /// seconds past it.
        /// </summary>
        DateTime DateConverter(long seconds)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(seconds);
        }
    }
}
