/*
 * Builds store-specific analytics event names under the "cp" topic and sends cross-promotion
 * events through the shared AnalyticsService. Each event-name property builds its key on first
 * read through CreateStoreSpecificKey and caches it in a private field. Both SendEvent and
 * SendEventAndLog pass through TryToSendEvent. It rejects an empty name or a null or empty
 * dictionary, adds the app version to the caller's dictionary and hands the result to the
 * analytics singleton. SendEventAndLog also logs the parameters it sent, or the reason nothing was
 * sent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	//===============================================
	#region Public static class.

	public static class CPAnalytics
	{
		//--------------------------------
		#region Analytics events.

		private const string _serviceTopic = "cp"; // This constant is unique for each 'Service'.

		/// <summary>
		/// The key is built on the first read, not when the class loads, so whatever
		/// CreateStoreSpecificKey relies on must be ready by then. If the build ever returns an
		/// empty string, the next read tries again.
		/// </summary>
		public static string iconEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_iconEvent))
				{
					_iconEvent = CreateStoreSpecificKey("icon");
				}
				return _iconEvent;
			}
		}
		public static string defaultAppLinkEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_defaultAppLinkEvent))
				{
					_defaultAppLinkEvent = CreateStoreSpecificKey("appLinkButton");
				}
				return _defaultAppLinkEvent;
			}
		}
		public static string bannerDefaultEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerDefaultEvent))
				{
					_bannerDefaultEvent = CreateStoreSpecificKey("bannerDefault");
				}
				return _bannerDefaultEvent;
			}
		}
		public static string bannerCustomEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerCustomEvent))
				{
					_bannerCustomEvent = CreateStoreSpecificKey("bannerCustom");
				}
				return _bannerCustomEvent;
			}
		}
		public static string bannerInappEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerInappEvent))
				{
					_bannerInappEvent = CreateStoreSpecificKey("bannerInapp");
				}
				return _bannerInappEvent;
			}
		}
		public static string loadingConfigEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_loadingConfigEvent))
				{
					_loadingConfigEvent = CreateStoreSpecificKey("loadingConfig");
				}
				return _loadingConfigEvent;
			}
		}
		public static string loadingBundlesEvent
		{
			get
			{
				if (string.IsNullOrEmpty(_loadingBundlesEvent))
				{
					_loadingBundlesEvent = CreateStoreSpecificKey("loadingBundles");
				}
				return _loadingBundlesEvent;
			}
		}

		//---- Private.

		static private string _iconEvent = string.Empty;
		/// <summary>
		/// An empty string is the marker for "not built yet" in these fields, and the getters test
		/// for it.
		/// </summary>
		static private string _defaultAppLinkEvent = string.Empty;
		static private string _bannerDefaultEvent = string.Empty;
		static private string _bannerCustomEvent = string.Empty;
		static private string _bannerInappEvent = string.Empty;
		static private string _loadingConfigEvent = string.Empty;
		static private string _loadingBundlesEvent = string.Empty;
		#endregion
		//--------------------------------
		#region Public methods.

		public static string CreateStoreSpecificKey(string key)
		{
			// The key is made from the "cp" topic and the given key with SetStore applied, then
			// turned into a string by AnalyticsKey.Create.
			return AnalyticsKey.Create(new RennoviaAnalyticsKey(_serviceTopic, key).SetStore());
		}

		/// <summary>
		/// This is the same chain as CreateStoreSpecificKey with MarkAsTest added before the string
		/// is made.
		/// </summary>
		public static string CreateTestStoreSpecificKey(string key)
		{
			return AnalyticsKey.Create(new RennoviaAnalyticsKey(_serviceTopic, key).SetStore().MarkAsTest());
		}

		/// <summary>
		/// Sends the analytics event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="eventData">Event data.</param>
		public static void SendEvent(string eventName, Dictionary<string, object> eventData)
		{
			// The result of TryToSendEvent is thrown away, so a rejected event is dropped silently
			// here, unlike in SendEventAndLog.
			TryToSendEvent(eventName, eventData);
		}

		/// <summary>
		/// Sends the analytics event & creates log message.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="eventData">Event data.</param>
		/// <param name="color">Color of the message.</param>
		public static void SendEventAndLog(string eventName, Dictionary<string, object> eventData, Color color)
		{
			string logOwner = "CP analytics";

			// The log is built after TryToSendEvent has added "appVersion", so the count and list
			// include it. For example, one caller parameter is logged as "2 parameter(s)".
			if (TryToSendEvent(eventName, eventData))
			{
				var logMsg = new System.Text.StringBuilder();
				logMsg.Append("custom event = '").Append(eventName).Append("', ").Append(eventData.Count).Append(" parameter(s): ");

				foreach (var param in eventData)
				{
					logMsg.AppendLine().Append("     * parameter = '").Append(param.Key).Append("', value = '").Append(param.Value).Append("'");
				}

				CrossLogger.LogMsg(CrossLogger.MessageType.Info, color, logOwner, logMsg);
			}
			else if (string.IsNullOrEmpty(eventName))
			{
				// A false result with a non-empty name can only mean the dictionary was null or
				// empty, so the final else reports that case.
				CrossLogger.LogMsg(CrossLogger.MessageType.Error, color, logOwner, "can't send anything, because event name is empty.");
			}
			else
			{
				CrossLogger.LogMsg(CrossLogger.MessageType.Error, color, logOwner, "can't send anything, because there are no parameters to work with. Event name: ", eventName);
			}
		}

		#endregion
        //--------------------------------
        #region Private methods.

        /// <summary>
        /// Tries to send the analytics event.
        /// </summary>
        /// <returns><c>true</c>, if send event was OK; <c>false</c> otherwise.</returns>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventData">Event data.</param>
        private static bool TryToSendEvent(string eventName, Dictionary<string, object> eventData)
        {
            // The dictionary is checked before it is changed, so Add below is never called on
            // null.
            if (string.IsNullOrEmpty(eventName) || (eventData == null) || (eventData.Count == 0))
            {
                return false;
            }

            // This changes the caller's dictionary. Dictionary.Add throws if "appVersion" is
            // already present, so the same dictionary cannot pass through here twice.
            eventData.Add("appVersion", MgCommonUtils.appVersion);
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, eventData);
            return true;
        }

        #endregion
    }

	#endregion
	//===============================================
}
