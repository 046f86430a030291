/*
 * Singleton holding the current cross-promotion configuration, loaded from saved data in DoAwake
 * and replaced when Unity Remote Settings announce a newer config version. Each Remote Settings
 * notification raises a counter, and attempts run one at a time until the attempt count catches
 * up. Each attempt either stops early (missing key, non-positive value, same version) or downloads
 * a config file, checks its version, saves it and swaps it in. Callers read per-language app
 * lists; the first list for a language is filtered and cached, and later calls refilter that
 * cache. Each stage sends an analytics event under one event name.
 */
using System.Collections.Generic;
using System.Linq;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossPromoStateController : GlobalSingletonBehaviour<CrossPromoStateController>
    {
        /// <summary>
        /// Replaced only after a downloaded file parses, matches the announced version and is
        /// saved.
        /// </summary>
        CrossPromoState _state = null;

        /// <summary>
        /// Kept so DoDestroy can unsubscribe the same delegate.
        /// </summary>
        UnityEngine.RemoteSettings.UpdatedEventHandler _remoteUpdateHandler = null;
        /// <summary>
        /// Per-language cache of the first filtered list, created lazily and never rebuilt, even
        /// after _state changes.
        /// </summary>
        Dictionary<CyreDorUILang, List<AppBundleInfo>> _requestedPromoTags;
        Dictionary<CyreDorUILang, List<AppBundleInfo>> _requestedInappTags;
	
		/// <summary>
		/// Makes "configUsedVersion" go out once per instance, on the first uncached promo list
		/// request.
		/// </summary>
		bool _sentUsedVersionAnalytics = false;

		/// <summary>
		/// Counts notifications, including the one DoAwake issues itself.
		/// </summary>
		int _receivedRsUpdatedCounter = 0;
		/// <summary>
		/// Attempts started so far; it trails the counter while a download is pending.
		/// </summary>
		int _currentAttempt = 0;
        // Property for logging settings (get from AppSettings.instance.promo.crossPromoStateLog)
        private static AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings
        {
            get { return AppSettings.instance.promo.crossPromoStateLog; }
        }
        public static void Log(params System.Object[] text)
		{
            LogMessage(CrossLogger.MessageType.Info, text);
		}

        public static void LogError(params System.Object[] text)
		{
            LogMessage(CrossLogger.MessageType.Error, text);
        }

        private static void LogWarning(params System.Object[] text)
		{
            LogMessage(CrossLogger.MessageType.Warning, text);
        }

        /// <summary>
        /// Every log helper routes here, and nothing is written unless processing logging is
        /// enabled in AppSettings.
        /// </summary>
        private static void LogMessage(CrossLogger.MessageType msgType, params System.Object[] text)
        {
            if (!_logSettings.processing.enabled)
                return;

            CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossPromoState", text);
        }

        /// <summary>
        /// True while a download is pending; notifications then only raise the counter.
        /// </summary>
        public bool waitingForUpdate
        {
            get;
            private set;
        }

        /// <summary>
        /// On the first call for a language, keeps apps available in this country and not
        /// installed, and then keeps the first entry per appTag. Example: tags A, A, B with B
        /// installed give [A]. Later calls start from the cached list and drop only newly installed
        /// apps.
        /// </summary>
        public List<AppBundleInfo> GetPromoAppList(CyreDorUILang lang)
        {
            if(_requestedPromoTags == null)
            {
            	_requestedPromoTags = new Dictionary<CyreDorUILang, List<AppBundleInfo>>();
            }
			
			List<AppBundleInfo> list  = new List<AppBundleInfo>();
			if(!_requestedPromoTags.ContainsKey(lang))
			{
				if(_state != null)
				{
					List<AppBundleInfo> rawList = _state.GetPromoTagsListForLanguage(lang);
					if(rawList != null)
					{
						list = rawList.Where(t => t.isAvailableInCurrentCountry && !t.isInstalled).GroupBy(x => x.appTag).Select(Enumerable.First).ToList();
					}
				}
                // Stored even when empty or when _state is null, so that language keeps the empty
                // list for this object's lifetime.
                _requestedPromoTags.Add(lang, list);

				// Uses the promo usage log channel when enabled, otherwise the general Log, which
				// may itself be disabled.
				if(AppSettings.instance.promo.promoUsageLog.processing.enabled)
					CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in bundle loading.");
				else
					CrossPromoStateController.Log("using v ", _state.codeVersion, " in bundle loading.");

				if(!_sentUsedVersionAnalytics)
				{
					_sentUsedVersionAnalytics = true;
					SendConfigVersionAnalytics("configUsedVersion");
				}
			}
            else
            {
                list = _requestedPromoTags[lang].Where(t => !t.isInstalled).GroupBy(x => x.appTag).Select(Enumerable.First).ToList();
            }
            return list;
        }

        /// <summary>
        /// Same caching and filtering as GetPromoAppList for in-app banner tags, without the
        /// version analytics.
        /// </summary>
        public List<AppBundleInfo> GetInappAppList(CyreDorUILang lang)
        {
            if(_requestedInappTags == null)
            {
                _requestedInappTags = new Dictionary<CyreDorUILang, List<AppBundleInfo>>();
            }

            List<AppBundleInfo> list  = new List<AppBundleInfo>();
            if(!_requestedInappTags.ContainsKey(lang))
            {
                if(_state != null)
                {
                    List<AppBundleInfo> rawList = _state.GetInappTagsListForLanguage(lang);
                    if(rawList != null)
                    {
                        list = rawList.Where(t => t.isAvailableInCurrentCountry && !t.isInstalled).GroupBy(x => x.appTag).Select(Enumerable.First).ToList();
                    }
                }
                _requestedInappTags.Add(lang, list);

                if(AppSettings.instance.promo.inappBannerUsageLog.processing.enabled)
                    CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.inappBannerUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in in app banner loading.");
                else
                    CrossPromoStateController.Log("using v ", _state.codeVersion, " in in app banner loading.");
            }
            else
            {
                list = _requestedInappTags[lang].Where(t => !t.isInstalled).GroupBy(x => x.appTag).Select(Enumerable.First).ToList();
            }
            return list;
        }

		public string GetBannerBundleName(string appTag, CyreDorUILang lang)
		{
            // Relies on _state being non-null.
            return _state.GetBannerBundleName(appTag, lang);
		}

		/// <summary>
		/// Example: three notifications during one download leave the counter at 3 and attempts at
		/// 1; once that download ends, attempts 2 and 3 run in turn.
		/// </summary>
		private void HandleRemoteUpdate()
        {
			_receivedRsUpdatedCounter++;
            SendStageAnalytics("rsRequest", _receivedRsUpdatedCounter);

            if (waitingForUpdate)
                return;

            TryToProcessRemoteUpdate();
        }
		
		/// <summary>
		/// Called after every attempt ends, so attempts chain until the counter is reached, then
		/// the waiting flag stays false.
		/// </summary>
		private void TryToProcessRemoteUpdate()
        {
            waitingForUpdate = false;
			if(_currentAttempt < _receivedRsUpdatedCounter)
			{
				waitingForUpdate = true;
            	// Pre-increment makes attempt numbers 1-based in analytics.
            	PerformRemoteUpdateAttempt(++_currentAttempt);
			}
        }
        
		private void PerformRemoteUpdateAttempt(int attempt)
		{
			string codeVersionKey = CPRemoteSettings.configVersionKey;
            if (!UnityEngine.RemoteSettings.HasKey(codeVersionKey))
            {
                LogWarning("Remote Settings update failed; can not find key ", codeVersionKey, ". No further actions required.");
				SendRSNoUpdateAnalytics("noKey", attempt);
				// Early exits continue synchronously, so queued attempts recurse within the same
				// call.
				TryToProcessRemoteUpdate();
                return;
            }
            int codeVer = UnityEngine.RemoteSettings.GetInt(codeVersionKey);
            if (codeVer <= 0)
            {
                LogWarning("Remote Settings update failed; can not process value. Key = ", codeVersionKey, ". No further actions required.");
				SendRSNoUpdateAnalytics("wrongValue", attempt);
				TryToProcessRemoteUpdate();
                return;
            }
            // Compares against the version held in memory, which requires a non-null _state.
            if (codeVer == _state.codeVersion)
            {
                Log("received Remote Settings update. Key = ", codeVersionKey, ", value = ", codeVer, ". Value is the same as the one saved previously, no further actions required.");
				SendRSNoUpdateAnalytics("sameValue", attempt);
				TryToProcessRemoteUpdate();
                return;
            }

			bool useShared = UnityEngine.RemoteSettings.GetBool(CPRemoteSettings.useSharedConfigKey, false);
			
			Log("received Remote Settings update. Key = ", codeVersionKey, ", value = ", codeVer,
			    ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update.");
			
			// A shared config builds its URI from an empty tag, a stand-alone one from this app's
			// tag.
			string uri = useShared ? CrossPromoState.BuildRemoteUri(string.Empty) : CrossPromoState.BuildRemoteUri(AppSettings.instance.appInfo.appTag);

			string server = CrossStorageUtils.GetCurrentStorageType();
			
			Log("requesting ", useShared ? "shared" : "stand-alone", " config from ", server, " server at ", uri);

			SendStageAnalytics("configRequest", attempt, codeVer, server);

			// The callback handles the response and then resumes pending attempts;
			// waitingForUpdate stays true until then.
			RENNOVIA.FileStorage.FileLoader.GetTextBlob(RENNOVIA.FileStorage.FileLoader.LoadSet.CROSS_PROMO, (response) => {
				ProcessRequestResponce(response, attempt, codeVer);
				TryToProcessRemoteUpdate();
			}, uri);
		}
		
		/// <summary>
		/// Checks run in order: transport error, parse failure, version mismatch, save failure.
		/// Each failure sends configFailure with its reason and leaves _state untouched.
		/// </summary>
		private void ProcessRequestResponce(RESTClient.Response response, int attempt, int newCodeVersion)
        {
			string server = CrossStorageUtils.GetStorageTypeFromUrl(response.Url);
			
                if (response.IsError)
                {
                    LogError("received server responce with error. ", response.ErrorMessage, ". Url: ", response.Url);
					SendConfigFailureEvent(CrossStorageUtils.ParseErrorFromServerResponce(response.StatusCode, response.ErrorMessage), attempt, newCodeVersion, server);
                    return;
                }
			
                CrossPromoState state = CrossPromoState.CreateFromString(response.Content);
                if (state == null)
                {
                    LogError("received server responce. Can not process file content. Url: ", response.Url);
					SendConfigFailureEvent("parseError", attempt, newCodeVersion, server);
                    return;
                }
                // Rejects a server file whose version differs from the one Remote Settings
                // announced.
                if (state.codeVersion != newCodeVersion)
                {
                    LogWarning("received server responce. Version on server (", state.codeVersion, ") is different from the requested one (",
						newCodeVersion, "). Url: ", response.Url);
					SendConfigFailureEvent("versionMismatch", attempt, newCodeVersion, server);
                    return;
                }
                if (!state.SaveToFile())
                {
                    LogError("failed to save new data to the device. Url: ", response.Url);
					SendConfigFailureEvent("saveError", attempt, newCodeVersion, server);
                    return;
                }

                _state = state;
                Log("successfully updated from server (new version is ", newCodeVersion, ")");

				SendStageAnalytics("configUpdate", attempt, newCodeVersion, server);
		}
		
		void SendConfigVersionAnalytics(string parameter)
		{
			Dictionary<string, object> data = new Dictionary<string, object>() {
				{ parameter, _state.codeVersion }
			};
			SendAnalytics(data);
		}
		
		void SendRSNoUpdateAnalytics(string reason, int attempt)
		{
			SendStageAnalytics("rsNoUpdate", attempt, new Dictionary<string, object>() {
				{"rsNoUpdateReason", reason}
			});
		}

		void SendConfigFailureEvent(string reason, int attempt, int version, string server)
		{
			SendStageAnalytics("configFailure", attempt, version, server, new Dictionary<string, object>() {
			    {"configFailureReason", reason}
            });
		}

		/// <summary>
		/// Adds to otherParams itself, and Dictionary.Add throws on an existing key, so each caller
		/// passes a new dictionary without these keys.
		/// </summary>
		void SendStageAnalytics(string stage, int attempt, int version, string server, Dictionary<string, object> otherParams = null)
		{
			Dictionary<string, object> data = otherParams != null ? otherParams : new Dictionary<string, object>();
			data.Add("version", version);
			data.Add("server", server);
			SendStageAnalytics(stage, attempt, data);
		}

		void SendStageAnalytics(string stage, int attempt, Dictionary<string, object> otherParams = null)
		{
			Dictionary<string, object> data = otherParams != null ? otherParams : new Dictionary<string, object>();
			data.Add("stage", stage);
			data.Add("attempt", attempt);
			SendAnalytics(data);
		}
		
		/// <summary>
		/// Every stage event goes to CPAnalytics.loadingConfigEvent; the logging variant depends on
		/// AppSettings.
		/// </summary>
		void SendAnalytics(Dictionary<string, object> eventData)
		{
			string eventName = CPAnalytics.loadingConfigEvent;

            if (_logSettings.analytics.enabled)
                CPAnalytics.SendEventAndLog(eventName, eventData, _logSettings.analytics.messageColor);
            else
                CPAnalytics.SendEvent(eventName, eventData);
        }
		
		
        /// <summary>
        /// Loads saved state first, then handles the current Remote Settings values as if an update
        /// had arrived, then subscribes for later updates.
        /// </summary>
        protected override void DoAwake()
        {
            _state = CrossPromoState.CreateInstanceFromSavedData();

			SendConfigVersionAnalytics("configSavedVersion");

			HandleRemoteUpdate();
			
            _remoteUpdateHandler = new UnityEngine.RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
			UnityEngine.RemoteSettings.Updated += _remoteUpdateHandler;
		}
		
		protected override void DoDestroy()
        {
            if (_remoteUpdateHandler != null)
				UnityEngine.RemoteSettings.Updated -= _remoteUpdateHandler;
        }
    }
}
