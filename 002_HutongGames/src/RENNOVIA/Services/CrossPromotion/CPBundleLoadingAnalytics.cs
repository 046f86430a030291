/*
 * Counts, across sessions, how many asset bundles were requested and how many were downloaded, and
 * reports the stages of each bundle load. Two counters are kept in CPMgLocalPrefs.
 * IncreaseBundlesToLoadCounter and SendSuccessfulLoadAnalytics each raise one counter and save to
 * file at once. In a later session, SendAnalyticsFromPreviousSession turns the pair into a
 * success-rate bucket, resets and saves the counters, then sends the result. Every event goes out
 * under CPAnalytics.loadingBundlesEvent and is logged when bundle analytics logging is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	//===============================================
	#region Public static class.

	public static class CPBundleLoadingAnalytics
	{
		//--------------------------------
		#region Analytics events and counters.

		private static AppSettings.PromoSettings.LogOptions _logSettings { get { return AppSettings.instance.promo.loadingBundlesLog.analytics; } }

		/// <summary>
		/// Keys to MgLocalPrefs. Do not make readonly, because they are loaded as a part of CPMgLocalPrefs.CreateKey.
		/// </summary>
		private static string __bundlesToLoadCounterKey = string.Empty;
		private static string __downloadedBundlesCounterKey = string.Empty;
		/// <summary>
		/// The key is built on first use as "rennovia.cp.bundlesToLoadCounter" through
		/// CPMgLocalPrefs.CreateKey.
		/// </summary>
		private static string _bundlesToLoadCounterKey
		{
			get
			{
				if (string.IsNullOrEmpty(__bundlesToLoadCounterKey))
				{
					__bundlesToLoadCounterKey = CPMgLocalPrefs.CreateKey("bundlesToLoadCounter");
				}
				return __bundlesToLoadCounterKey;
			}
		}
		private static string _downloadedBundlesCounterKey
		{
			get
			{
				if (string.IsNullOrEmpty(__downloadedBundlesCounterKey))
				{
					__downloadedBundlesCounterKey = CPMgLocalPrefs.CreateKey("loadedBundlesCounter");
				}
				return __downloadedBundlesCounterKey;
			}
		}

		#endregion
		//--------------------------------
		#region Public methods.

		public static void SendAnalyticsFromPreviousSession()
		{
			// Presence is checked for each key separately, so the reset below writes only keys
			// that already exist.
			bool hasEntryOfBundleCounter      = CPMgLocalPrefs.HasKey(_bundlesToLoadCounterKey),
				 hasEntryOfDownloadedCounter  = CPMgLocalPrefs.HasKey(_downloadedBundlesCounterKey);

			if (!hasEntryOfBundleCounter && !hasEntryOfDownloadedCounter)
			{
				return;
			}

			int bundlesToLoad    = CPMgLocalPrefs.GetInt(_bundlesToLoadCounterKey, 0),
				downloadedBundles = CPMgLocalPrefs.GetInt(_downloadedBundlesCounterKey, 0);

			// When both counters are zero, nothing is sent and the prefs are not rewritten or
			// saved.
			if (bundlesToLoad == 0 && downloadedBundles == 0)
			{
				return; // There is no data for analytics. User played game without ads on loading screen and without ads at all.
			}

			// "unknown" remains when bundlesToLoad is zero or negative while downloadedBundles is
			// not zero, or when downloadedBundles is negative.
			string successRate = "unknown";
			if ((bundlesToLoad > 0) && (downloadedBundles >= 0))
			{
				if (downloadedBundles == 0)
				{
					successRate = "0%";
				}
				else if (downloadedBundles == bundlesToLoad)
				{
					successRate = "100%";
				}
				else
				{
					// For example, 7 of 20 gives 35, which floors to 30, so l=30, r=40 and the
					// result is "[30, 40)%". If 5 of 4 are downloaded, 125 becomes 120 and is
					// clamped to 90, giving "[90, 100)%".
					float loadedProportion = (float)downloadedBundles / bundlesToLoad * 100;
					int l = Mathf.Clamp(Mathf.FloorToInt(loadedProportion) / 10 * 10, 0, 90);
					int r = l + 10;

					// The bucket starting at 0 is open at the left because exactly zero downloads
					// is reported as "0%". For example, 1 of 20 gives "(0, 10)%".
					char leftBracket = l == 0 ? '(' : '[';

					successRate = string.Format("{0}{1}, {2})%", leftBracket, l, r);
				}
			}

			// The counters are reset and saved before the event is sent, so the same session's
			// counts are not reported again in the next session.
			if (hasEntryOfBundleCounter)
			{
				CPMgLocalPrefs.SetInt(_bundlesToLoadCounterKey, 0);
			}

			if (hasEntryOfDownloadedCounter)
			{
				CPMgLocalPrefs.SetInt(_downloadedBundlesCounterKey, 0);
			}

			CPMgLocalPrefs.TriggerSaveToFile();

			var eventData = new Dictionary<string, object>();
			eventData.Add("successRate", successRate);
			SendAnalytics(eventData);
		}

		public static void IncreaseBundlesToLoadCounter()
		{
			var counterValue = CPMgLocalPrefs.GetInt(_bundlesToLoadCounterKey, 0);
			++counterValue;
			CPMgLocalPrefs.SetInt(_bundlesToLoadCounterKey, counterValue);
			CPMgLocalPrefs.TriggerSaveToFile();
		}

		private static void IncreaseLoadedBundlesCounter()
		{
			var counterValue = CPMgLocalPrefs.GetInt(_downloadedBundlesCounterKey, 0);
			++counterValue;
			CPMgLocalPrefs.SetInt(_downloadedBundlesCounterKey, counterValue);
			CPMgLocalPrefs.TriggerSaveToFile();
		}

		public static void SendSuccessfulLoadAnalytics(string fullBundleName, int attempt, string server, string downloadSpeed)
		{
			// Only successful loads raise the downloaded counter. Failures only send a stage
			// event.
			IncreaseLoadedBundlesCounter();

			var otherParams = new Dictionary<string, object>();
			otherParams.Add("downloadSpeed", downloadSpeed);

			SendStageAnalytics(StringUtils.GetAnalyticsBundleName(fullBundleName), "success", attempt, server, otherParams);
		}

		public static void SendFailedProcessingAnalytics(string fullBundleName, int attempt, string server)
		{
			// A bundle that downloaded but could not be processed is reported as a failure with
			// the reason "unusable".
			SendFailedLoadAnalytics(StringUtils.GetAnalyticsBundleName(fullBundleName), attempt, server, "unusable");
		}

		public static void SendFailedLoadAnalytics(string analyticsBundleName, int attempt, string server, string failureReason)
		{
			var otherParams = new Dictionary<string, object>();
			otherParams.Add("failureReason", failureReason);

			SendStageAnalytics(analyticsBundleName, "failure", attempt, server, otherParams);
		}

		public static void SendStageAnalytics(string analyticsBundleName, string stage, int attempt, string server, Dictionary<string, object> otherParams = null)
		{
			// A null argument is replaced with a new dictionary so the four Adds below always have
			// one to work on.
			if (otherParams == null)
			{
				otherParams = new Dictionary<string, object>();
			}

			// Dictionary.Add throws if otherParams already holds any of these four keys, so
			// callers must not include them.
			otherParams.Add("bundle", analyticsBundleName);
			otherParams.Add("stage", stage);
			otherParams.Add("attempt", attempt);
			otherParams.Add("server", server);

			SendAnalytics(otherParams);
		}

		#endregion
		//--------------------------------
		#region Private methods.

		private static void SendAnalytics(Dictionary<string, object> eventData)
		{
			// The previous-session summary and the stage events share this one event name and
			// differ only in their parameters.
			string analyticsEvent = CPAnalytics.loadingBundlesEvent;

			if (_logSettings.enabled)
			{
				CPAnalytics.SendEventAndLog(analyticsEvent, eventData, _logSettings.messageColor);
			}
			else
			{
				CPAnalytics.SendEvent(analyticsEvent, eventData);
			}
		}

		#endregion
	}

	#endregion
	//===============================================
}
