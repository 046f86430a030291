/*
 * Tracks one bundle download to its final result, retrying failures after a delay with freshly
 * built requests. The first constructor sends the request and, on completion, asks it for an
 * AssetBundle with OnResponseResult as the callback. Each response counts an attempt. A failure
 * other than not-found swaps in a request from requestCreator, raises OnRetry and starts
 * ReTryCaller on AppState.instance, which waits AttemptsDelay seconds and calls ReTry to send
 * again. On success, not-found or exhausted attempts, isDone is set, the end time is recorded and
 * OnComplited fires. The second constructor wraps a bundle already in memory as a finished
 * download.
 */
using System;
using System.Collections;
using System.Net;

using UnityEngine;

using RESTClient;
using Debug = RENNOVIA.FileStorage.Debug;


namespace RENNOVIA.FileStorage
{
    public class DownloadingProgress
    {
        public delegate void OnComplitedContainer(DownloadingProgress downloadingProgress);

        public event OnComplitedContainer OnComplited;

        public delegate void OnRetryContainer(DownloadingProgress downloadingProgress);

        public event OnRetryContainer OnRetry;

        private BundleVersion bundleVersion;

        /// <summary>
        /// Counts failed responses that arrived while the device reported no internet reachability;
        /// ConnectionQuality divides it by AttemptsPast.
        /// </summary>
        private int noConnection = 0;

        private RestRequest restRequest;

        /// <summary>
        /// Builds a replacement request for each retry; without it only one attempt is made.
        /// </summary>
        private Func<RestRequest> requestCreator;

        public DownloadingProgress(RestRequest restRequest,
                                   BundleVersion bundleVersion,
                                   Func<RestRequest> requestCreator,
                                   int attempts = 6,
                                   float attemptsDelay = 20f)
        {
            this.restRequest = restRequest;
            isDone = false;
            responseCode = default(HttpStatusCode);

            this.bundleVersion = bundleVersion;

            result = null;

            // With a minimum of 1 and a maximum equal to the input, values below 1 become 1 and
            // larger values stay: 0 gives 1, and 6 gives 6.
            Attempts = Mathf.Clamp(attempts, 1, attempts);
            // Same pattern: a negative delay becomes 0 and other values are kept.
            AttemptsDelay = Mathf.Clamp(attemptsDelay, 0f, attemptsDelay);
            AttemptsPast = 0;

            // Retries need a way to build a new request, so without a creator the download gets a
            // single attempt.
            if (requestCreator == null)
            {
                Attempts = 1;
            }
            else
            {
                this.requestCreator = requestCreator;
            }

            // EndTimeUTC stays at MinValue until the download finishes or is stopped.
            StartTimeUTC = DateTime.UtcNow;
            EndTimeUTC = DateTime.MinValue;

            // Checks Unity's bundle cache for this URL and the version's Hash128 before the
            // request runs, so the flag reflects the cache state at start.
            if (restRequest != null && restRequest.Request != null && !string.IsNullOrEmpty(restRequest.Request.url))
            {
                var newhash = new CachedAssetBundle(restRequest.Request.url, bundleVersion.GetHash128());
                isLoadedFromCache = Caching.IsVersionCached(newhash);
            }

            // The send completes first; only then is the finished request asked to produce the
            // bundle, which is delivered to OnResponseResult.
            this.restRequest.Send().completed += x =>
            {
                restRequest.GetAssetBundle(OnResponseResult);
            };
        }

        /// <summary>
        /// Wraps a bundle already in memory and is done at once. A given bundle yields OK and that
        /// bundle as the result; a null bundle yields a default code and a null result. Start and
        /// end times are equal, so TimePast is zero.
        /// </summary>
        public DownloadingProgress(BundleVersion bundleVersion, AssetBundle assetBundle)
        {
            isDone = true;
            this.bundleVersion = bundleVersion;

            if (assetBundle == null)
            {
                responseCode = default(HttpStatusCode);
                result = null;
            }
            else
            {
                responseCode = HttpStatusCode.OK;
                result = assetBundle;
            }

            AttemptsPast = 0;
            Attempts = 0;
            AttemptsDelay = 0f;
            StartTimeUTC = DateTime.UtcNow;
            EndTimeUTC = StartTimeUTC;
        }

        /// <summary>
        /// Gets value indicating whether the process is done or not.
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// Gets the download progress.
        /// </summary>
        public float progress { get { return restRequest == null || restRequest.Request == null ? (isDone ? 1f : 0f) : restRequest.Request.downloadProgress; } }

        /// <summary>
        /// Gets the response code.
        /// </summary>
        public HttpStatusCode responseCode { get; private set; }

        /// <summary>
        /// Gets the bundle info.
        /// </summary>
        public BundleInfo bundleInfo { get { return new BundleInfo(bundleVersion.Name, bundleVersion.Subpath); } }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string name { get { return bundleVersion.Name; } }

        /// <summary>
        /// Gets the bundle subpath.
        /// </summary>
        public string bundleSubpath { get { return bundleVersion.Subpath; } }

        /// <summary>
        /// Gets the downloaded AssetBundle.
        /// </summary>
        public AssetBundle result { get; private set; }

        /// <summary>
        /// Gets the max count attempts.
        /// </summary>
        public int Attempts { get; private set; }

        /// <summary>
        /// Gets the past count attempts.
        /// </summary>
        public int AttemptsPast { get; private set; }

        /// <summary>
        /// Gets the attempts delay.
        /// </summary>
        public float AttemptsDelay { get; private set; }

        /// <summary>
        /// Gets start time in UTC.
        /// </summary>
        public DateTime StartTimeUTC { get; private set; }

        /// <summary>
        /// Gets end time in UTC.
        /// </summary>
        public DateTime EndTimeUTC { get; private set; }

        /// <summary>
        /// Gets the connection quality 100 - 0.
        /// </summary>
        public int ConnectionQuality
        {
            get
            {
                // With no offline failures this is 100; otherwise it is the share of attempts not
                // counted as offline, so 2 offline among 4 attempts gives 100 - 50 = 50.
                return noConnection == 0 ?
                       100 :
                       (int)Mathf.Clamp(100f - 100f * noConnection / AttemptsPast, 0f, 100f);
            }
        }

        /// <summary>
        /// Gets the total time spent in seconds.
        /// </summary>
        public float TimePastInSeconds { get { return (float)TimePast.TotalSeconds; } }

        /// <summary>
        /// Gets the total time spent.
        /// </summary>
        public TimeSpan TimePast
        {
            get
            {
                // A finished download reports a fixed span; a running one keeps growing with the
                // current time.
                return
                    isDone ?
                    EndTimeUTC.Subtract(StartTimeUTC) :
                    DateTime.UtcNow.Subtract(StartTimeUTC);
            }
        }

        /// <summary>
        /// Is loaded bundle from cache.
        /// </summary>
        public bool isLoadedFromCache { get; private set; }


        ~DownloadingProgress()
        {
            if (restRequest != null)
            {
                restRequest.Dispose();
            }
        }

        /// <summary>
        /// Stops downloading process and disposes all used resources.
        /// </summary>
        public void StopAndDispose()
        {
            EndTimeUTC = DateTime.UtcNow;

            if (restRequest != null)
            {
                restRequest.Dispose();
            }
        }

        /// <summary>
        /// Safe retry loading for the bundle.
        /// </summary>
        private void ReTry()
        {
            if (this == null)
            {
                return;
            }

            // Sends the request that OnResponseResult installed before scheduling this call, and
            // routes its bundle back to OnResponseResult, which continues the loop.
            restRequest.Send().completed += x =>
            {
                restRequest.GetAssetBundle(OnResponseResult);
            };
        }

        /// <summary>
        /// Callback for the OnResponseResult event.
        /// </summary>
        /// <param name="restResponse"></param>
        private void OnResponseResult(IRestResponse<AssetBundle> restResponse)
        {
            if (this == null)
            {
                return;
            }

            // Every response counts, successes included; the retry test below compares this count
            // against Attempts.
            AttemptsPast++;

            responseCode = restResponse.StatusCode;

            if (restResponse.Data == null)
            {
                // A missing file will not appear on retry, so not-found ends the download at once
                // and clears Attempts and AttemptsDelay.
                if (restResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    isDone = true;
                    responseCode = restResponse.StatusCode;
                    result = null;
                    Attempts = 0;
                    AttemptsDelay = 0f;
                    EndTimeUTC = DateTime.UtcNow;

                    Debug.Log("DownloadingProgress: OnResponseResult: failed downloading: file \"", name,"\" was not found .");

                    if (OnComplited != null)
                    {
                        OnComplited(this);
                    }

                    return;
                }

                // Only failures while the device reports no reachability count against
                // ConnectionQuality.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    noConnection++;
                }

                // Retries happen while attempts remain. With Attempts at 6, the sixth failed
                // response gives 6 - 6 = 0 and falls through to completion with a null result, so
                // at most six requests are sent.
                if (Attempts - AttemptsPast > 0 && requestCreator != null)
                {
                    Debug.Log("DownloadingProgress: OnResponseResult: failed downloading \"",
                                 name,
                                 "\". Attempts pas: ",
                                 AttemptsPast.ToString(),
                                 " Response code: ",
                                 restRequest.Request.responseCode.ToString());
                    
                    var newRestRequest = requestCreator();

                    if (newRestRequest != null)
                    {
                        Debug.Log("DownloadingProgress: OnResponseResult: restart downloading \"",
                                     name,
                                     "\" with delay: ",
                                     AttemptsDelay.ToString());

                        // OnRetry runs before restRequest is replaced, so handlers reading
                        // progress still see the failed request.
                        if (OnRetry != null)
                        {
                            OnRetry(this);
                        }

                        restRequest.Dispose();
                        restRequest = newRestRequest;

                        // The new request is sent only after AttemptsDelay seconds, from a
                        // coroutine run by AppState.instance.
                        AppState.instance.StartCoroutine(ReTryCaller());

                        return;
                    }
                    else
                    {
                        // When the creator returns null, control falls through and the download
                        // completes with the failed response.
                        Debug.Log("DownloadingProgress: OnResponseResult: failed downloading \"",
                                     name,
                                     "\". Can not create request.");
                    }
                }
            }
            else
            {
                Debug.Log("DownloadingProgress: OnResponseResult: finish dowloading \"", name, "\".");
            }

            // Reached on success and on failures that will not be retried; in the failure case the
            // result is null.
            isDone = true;
            result = restResponse.Data;
            EndTimeUTC = DateTime.UtcNow;

            if (OnComplited != null)
            {
                OnComplited(this);
            }
        }


        private IEnumerator ReTryCaller()
        {
            yield return new WaitForSeconds(AttemptsDelay);

            if (this != null)
            {
                ReTry();
            }
            else
            {
                Debug.Log("DownloadingProgress: ReTryCaller: failed retry! This object does not exist.");
            }
        }
    }
}
