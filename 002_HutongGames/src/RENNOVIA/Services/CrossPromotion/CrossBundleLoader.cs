/*
 * Loads one asset bundle, from Unity's cache when a cached version already exists and otherwise
 * from a server URL, and reports the result through LoadCompleted. LoadAsync checks the name and
 * that the loader is Idle, builds the URL, checks the cache and calls PerformDownload.
 * PerformDownload sends the request with OnAssetBundleDownloadComplete as its callback. That
 * callback either finishes with success or goes to BundleDownloadFailed, which either starts
 * WaitAndRepeatRequest (leading back to PerformDownload) or finishes with failure. _startTime and
 * _savedTime add up download time without counting app pauses. CompleteLoading destroys the game
 * object, so each instance handles a single bundle.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{	
  /// <summary>
  /// Class that sequentially performs full downloading and caching process of one AssetBundle
  /// (first try and subsequence repeats if needed) with all the analytics and logging.
  /// </summary>
	public class CrossBundleLoader : MonoBehaviour
	{
		/// <summary>
		/// Fixed hash passed unchanged to GetAssetBundle on every attempt.
		/// </summary>
		private readonly Hash128 _hashSet = new Hash128(1, 1, 1, 1);

		/// <summary>
		/// Retry delay in seconds, read from remote settings each time it is used, with a default
		/// of 300 when the key is absent.
		/// </summary>
		private int _repeatFailedRequestDelay {
			get {
				return RemoteSettings.GetInt(CPRemoteSettings.bundleRequestDelayKey, __repeatFailedRequestDelay);
			}
		}
		private AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings {
			get {
				return AppSettings.instance.promo.loadingBundlesLog;
			}
		}
		/// <summary>
		/// Stage analytics go out only for server downloads, and then only on attempt 1 unless
		/// extended analytics is on; for example, attempt 3 without extended analytics sends
		/// nothing.
		/// </summary>
		private bool _sendRepeatedStageAnalytics { get { return !_loadBundleFromCache && (_sendExtendedAnalytics || _attempt == 1); } }

		#region get/set/request data

		private string _bundleName;
		private string _url;
		private bool _loadBundleFromCache;
		/// <summary>
		/// Starts as Idle, the default value; LoadAsync proceeds only from Idle, and
		/// PerformDownload returns early while Downloading.
		/// </summary>
		private LoadState _state;

		// checks whether CPRemoteSettings.extendedBundleAnalyticsKey value for this bundle has been taken [only once at the first bundle request]
		private bool _sendExtendedAnalytics;
		// bundle name without @hashCode and .unity3d ending, to use it within analytics and for logging
		private string _analyticsBundleName;
		/// <summary>
		/// Incremented by PerformDownload before each request, so the first request is attempt 1;
		/// it appears in logs, analytics and event args.
		/// </summary>
		private int _attempt;

		// time spending
		private float _startTime;
		/// <summary>
		/// Seconds already spent downloading before the app was paused;
		/// OnAssetBundleDownloadComplete adds this to the time since _startTime.
		/// </summary>
		private float _savedTime;

		private const int __repeatFailedRequestDelay = 300; // in seconds
		#endregion

		/// <summary>
		/// The LoadState.
		/// </summary>
		private enum LoadState {
			Idle,
			Downloading,
			WaitingToRepeateRequest,
			Completed
		}

		#region Load bundle from cache or download it from server (in case it is an initial run)

		/// <summary>
		/// An empty name completes with failure at once, which fires LoadCompleted and destroys the
		/// object; a call while not Idle is only logged, with no event.
		/// </summary>
		public void LoadAsync(string bundleName)
		{
			_bundleName = bundleName;
			if (string.IsNullOrEmpty (_bundleName)) {
				LogMessage (CrossLogger.MessageType.Error, "received empty bundle name, download will be cancelled!");
				LoadCompletedWithFailure (string.Empty, "wrong bundle name");
				return;
			}
			if (_state != LoadState.Idle) {
				LogMessage (CrossLogger.MessageType.Error, _bundleName, "- loader is already running, new download request is useless!");
				return;
			}

			// Keeps the loader alive across scene loads so the callback and any retry coroutine
			// can still run; the object is destroyed in CompleteLoading.
			DontDestroyOnLoad (gameObject);

			string bundleNameWithEnding = bundleName + ".unity3d";
			// Produces "<container>/release/<app tag>/<name>.unity3d", the value used as the
			// request URL.
			_url = string.Format(
				"{0}/{1}/{2}/{3}", 
				FileStorage.Client.AppCommunicationContainer,
				"release", 
				StringUtils.GetAppTag(bundleName), 
				bundleNameWithEnding
			);
			var cachedVersions = new System.Collections.Generic.List<Hash128>();
			Caching.GetCachedVersions (bundleNameWithEnding, cachedVersions);
			// Any cached version switches to cache mode, and the server-only setup below is then
			// skipped: no counter, no analytics name and no extended flag.
			_loadBundleFromCache = cachedVersions != null && cachedVersions.Count > 0;
			if (!_loadBundleFromCache) {
				LogMessage (CrossLogger.MessageType.Info, bundleNameWithEnding, " - starting download from server.");
				CPBundleLoadingAnalytics.IncreaseBundlesToLoadCounter ();
				_analyticsBundleName = StringUtils.GetAnalyticsBundleName (bundleName);
				_sendExtendedAnalytics = RemoteSettings.GetBool (CPRemoteSettings.extendedBundleAnalyticsKey, false);
			} else {
				LogMessage (CrossLogger.MessageType.Info, bundleNameWithEnding, " - starting download from cache.");
			}

			PerformDownload ();
		}

		/// <summary>
		/// Resets the timer for each attempt, so retry delays are never counted as download time.
		/// </summary>
		private void PerformDownload()
		{
			if (_state == LoadState.Downloading)
				return;
			
			_state = LoadState.Downloading;

			_attempt++;
			_savedTime = 0f;
			_startTime = Time.realtimeSinceStartup;

			if (!_loadBundleFromCache)
				Log ("requesting download. Folder hierarchy = ", _url, ".");
			else
				Log ("requesting download.");
			
			if (_sendRepeatedStageAnalytics)
				CPBundleLoadingAnalytics.SendStageAnalytics (_analyticsBundleName, "request", _attempt, CrossStorageUtils.GetCurrentStorageType());

			FileStorage.FileLoader.GetAssetBundle(FileStorage.FileLoader.LoadSet.CROSS_PROMO, OnAssetBundleDownloadComplete, _url, _hashSet);
		}

		private void OnAssetBundleDownloadComplete(RESTClient.IRestResponse<AssetBundle> response)
		{
			string storageType = CrossStorageUtils.GetStorageTypeFromUrl(response.Url);
			// Example: a request starts at 10 s, the app pauses at 12 s (_savedTime 2) and resumes
			// at 50 s (_startTime 50), and the download finishes at 53 s: 53 − 50 + 2 = 5 s.
			float downloadTime = Time.realtimeSinceStartup - _startTime + _savedTime;
			if (response.IsError) {
				string responceError = CrossStorageUtils.ParseErrorFromServerResponce (response.StatusCode, response.ErrorMessage);
				LogError ("received server responce with error. Responce error status = ", responceError, ". Url = ", response.Url);
				// A 404 is final and ends with failure; any other error status is retried.
				BundleDownloadFailed (storageType, responceError, response.StatusCode != System.Net.HttpStatusCode.NotFound);
			}
			else {
				AssetBundle bundle = (AssetBundle)response.Data;
				if (bundle == null) {
					// can't process data received froms server
					LogError ("failed to process responce content (empty data). Url = ", response.Url);
					BundleDownloadFailed(storageType, "emptyContent", true);
				} else {
					string failedCalculationReason = string.Empty;
					// Cache loads report an empty storage type.
					if (_loadBundleFromCache)
						storageType = string.Empty;
					
					if (_loadBundleFromCache) {
						Log ("cache download finished successfully! Download time = ", downloadTime, " sec.");
					} else if (downloadTime <= 0f || response.Size == 0) {
						if (downloadTime <= 0f) {
							failedCalculationReason = "zeroTime";
							LogWarning ("download finished successfully, but download timer failed to follow bundle loading process, so no download speed data available. Url = ", response.Url);
						}
						if (response.Size == 0) {
							if (!string.IsNullOrEmpty (failedCalculationReason))
								failedCalculationReason += "AndSize";
							else 
								failedCalculationReason = "zeroSize";
							
							LogWarning ("download finished successfully, but bundle size is 0, so no download speed data available. Url = ", response.Url);
						}

					} else {
						// Example: 2,097,152 bytes gives 2048 KB, and over 4 s that is 512 KB/sec,
						// which GetDownloadSpeedRange maps to "(256, 512] KB/sec".
						double bundleSize = response.Size / 1024.0; // in KB
						double downloadSpeed = bundleSize / downloadTime; // in KB/sec
						Log ("server download finished successfully! Bundle size = ", bundleSize, " KB; download time = ", downloadTime, " sec; download speed = ", downloadSpeed, " KB/sec. Url = ", response.Url);
						failedCalculationReason = GetDownloadSpeedRange(downloadSpeed);
					}
						
					LoadCompletedSuccessfully(storageType, failedCalculationReason, bundle);
				}
			}			
		}
		
		#endregion

		// It is purely analytical method which divides download speed values among specific ranges.
		private string GetDownloadSpeedRange(double speed) // speed in KB/sec
		{
			string result = ">100 MB";
			if (speed <= 128) {
				result = "<=128 KB";
			} else if (speed <= 256) {
				result = "(128, 256] KB";
			} else if (speed <= 512) {
				result = "(256, 512] KB";
			} else if (speed <= 1024) {
				result = "(512, 1024] KB";
			} else if (speed <= 2048) {
				result = "(1, 2] MB";
			} else if (speed <= 10240) {
				result = "(2, 10] MB";
			} else if (speed <= 51200) {
				result = "(10, 50] MB";
			} else if (speed <= 102400) {
				result = "(50, 100] MB";
			}
			result += "/sec";
			return result;
		}
		
		#region repeat failed attempts & dispose

		/// <summary>
		/// When reload is true, FirstLoadFailed fires only after attempt 1 and a retry is
		/// scheduled; otherwise loading ends with failure and the object is destroyed.
		/// </summary>
		private void BundleDownloadFailed(string server, string reason, bool reload)
		{
			if (_sendRepeatedStageAnalytics)
				CPBundleLoadingAnalytics.SendFailedLoadAnalytics(_analyticsBundleName, _attempt, server, reason);
			
			if (reload) {
				if (_attempt == 1 && FirstLoadFailed != null)
					FirstLoadFailed(this, new PromoBundleLoadEventArgs(_bundleName, server, _attempt, reason));
				_state = LoadState.WaitingToRepeateRequest;
				// The coroutine is started by its method name string, so renaming
				// WaitAndRepeatRequest also needs this literal changed.
				StartCoroutine("WaitAndRepeatRequest");
			} else {
				LoadCompletedWithFailure(server, reason);
			}
		}

		/// <summary>
		/// Waits for the delay, then calls PerformDownload, which increments _attempt and sends the
		/// same request again.
		/// </summary>
		System.Collections.IEnumerator WaitAndRepeatRequest()
		{
			Log ("waiting ", _repeatFailedRequestDelay, " seconds to repeat request.");
			yield return new WaitForSeconds(_repeatFailedRequestDelay);
			PerformDownload();
		}

		public event System.EventHandler<PromoBundleLoadEventArgs> FirstLoadFailed;

		private void LoadCompletedSuccessfully(string server, string downloadSpeed, AssetBundle bundle)
		{
			_state = LoadState.Completed;
			LogMessage (CrossLogger.MessageType.Info, _bundleName, " - loading finished successfully.");
			CompleteLoading (new PromoBundleLoadEventArgs(_bundleName, server, _attempt, downloadSpeed, bundle));
		}
		private void LoadCompletedWithFailure(string server, string error)
		{
			_state = LoadState.Completed;
			LogMessage (CrossLogger.MessageType.Info, _bundleName, " - loading finished with failure.");
			CompleteLoading (new PromoBundleLoadEventArgs(_bundleName, server, _attempt, error));
		}
		/// <summary>
		/// Listeners run before Destroy is called, so they receive the event args while the loader
		/// still exists.
		/// </summary>
		private void CompleteLoading(PromoBundleLoadEventArgs eventData)
		{
			if (LoadCompleted != null)
				LoadCompleted (this, eventData);

			Destroy (gameObject);
		}

		#endregion
		
		public event System.EventHandler<PromoBundleLoadEventArgs> LoadCompleted;
		
		#region application pause/resume

		/// <summary>
		/// Only a running download is tracked: pausing adds the elapsed time to _savedTime, and
		/// resuming resets _startTime so the paused interval is left out.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (_state != LoadState.Downloading)
				return;
				
			if (pause) {
				_savedTime += Time.realtimeSinceStartup - _startTime;
			} else {
				_startTime = Time.realtimeSinceStartup;
			}
		}

		#endregion
		
		#region logging

		private void Log (params object[] text)
		{
			LogStageMessage (CrossLogger.MessageType.Info, text);
		}

		private void LogError (params object[] text)
		{
			LogStageMessage (CrossLogger.MessageType.Error, text);
		}

		private void LogWarning (params object[] text)
		{
			LogStageMessage (CrossLogger.MessageType.Warning, text);
		}

		/// <summary>
		/// Adds the bundle name and attempt number in front of the message and rounds doubles and
		/// floats to two decimals away from zero; for example, 0.125 becomes 0.13.
		/// </summary>
		private void LogStageMessage (CrossLogger.MessageType msgType, params object[] text)
		{
			if (!_logSettings.processing.enabled)
				return;

			// The first four slots hold the prefix, so each argument goes at index i + 4.
			object[] updatedText = new object[text.Length + 4];
			updatedText [0] = _bundleName;
			updatedText [1] = " (attempt #";
			updatedText [2] = _attempt;
			updatedText [3] = ") - ";
			for (int i = 0; i < text.Length; i++) 
			{
				var textType = text [i].GetType();
				if (textType == typeof(double))
					updatedText [i + 4] = System.Math.Round ((double)text [i], 2, System.MidpointRounding.AwayFromZero);
				else if (textType == typeof(float))
					updatedText [i + 4] = System.Math.Round(System.Convert.ToDouble(text [i]), 2, System.MidpointRounding.AwayFromZero);
				else 
					updatedText [i + 4] = text [i];
			}
			LogMessage (msgType, updatedText);
		}

		/// <summary>
		/// Both logging paths are switched off by processing.enabled in the bundle-log settings.
		/// </summary>
		private void LogMessage (CrossLogger.MessageType msgType, params object[] text)
		{
			if (!_logSettings.processing.enabled)
				return;

			CrossLogger.LogMsg (msgType, _logSettings.processing.messageColor, "CrossBundleLoader", text);
		}

		#endregion
	}
}
