/*
 * PlayMaker action that starts downloading the audio bundle for the current language and publishes
 * it in the global "Total/AssetBandleSound" variable. The action finishes straight away, and the
 * bundle arrives later through OnLoadComplete. A coroutine adds up frame time into loadTime until
 * the load succeeds or fails. The first successful load for each language sends an analytics event
 * with the time grouped into a range.
 */
using UnityEngine;
using RENNOVIA.FileStorage;
using System.Collections;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Debug = UnityEngine.Debug;

namespace HutongGames.PlayMaker.Actions
{
    public class Total_LoadSoundBandle : FsmStateAction
    {
        private FsmObject bandle;
		/// <summary>
		/// Seconds spent loading, added up by Timer and read in OnLoadComplete.
		/// </summary>
		private double loadTime;
        private Coroutine timer;

        public override void OnEnter()
        {
            // Cleared first, so readers see no bundle until this load succeeds.
            FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value = null;
			loadTime =0;
            // Re-entering the state stops the previous timer, so two timers never add to loadTime
            // at once.
            if (timer != null)
            {
                StopCoroutine(timer);
            }
            timer = StartCoroutine(Timer(loadTime, 30));
			try
			{
				// "ms-MY" is requested as "msmy"; every other language code is passed through
				// unchanged.
				var downloadingProgress = AudioLoader.GetAssetBundle(LocalizationManager.CurrentLanguageCode=="ms-MY"?"msmy":LocalizationManager.CurrentLanguageCode, 120, 5f);
				if (downloadingProgress != null)
				{
					downloadingProgress.OnComplited += OnLoadComplete;
					// Also called directly so that a download that has already completed is
					// handled now; the event covers a later completion.
					OnLoadComplete(downloadingProgress);
				}
				else
				{
					StopCoroutine(timer);
				}
			}
			catch (Exception exception)
			{
                Debug.Log(exception.Data);
                StopCoroutine(timer);
			}
            // Finishes without waiting, so later states must allow for the bundle arriving after
            // this one.
            Finish();
        }

        private void OnLoadComplete(DownloadingProgress downloadingProgress)
        {
            if (downloadingProgress.result == null)
            {
                Debug.Log(downloadingProgress.responseCode);
                FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value = null;
                // A failed request stops the timer only once it is done; a request still running
                // keeps timing.
                if (downloadingProgress.isDone)
                {
                    StopCoroutine(timer);
                }
            }
            else
            {
                // Rounded to two decimals, so 1.2345 seconds becomes 1.23.
                loadTime = Math.Round(loadTime,2);
                StopCoroutine(timer);
				// A load that completes in the same frame leaves loadTime at 0, and no analytics
				// event is sent.
				if (loadTime > 0)
				{
					Debug.Log("loadTime: " + loadTime);
					// The PlayerPrefs key allows one event per language code for the lifetime of
					// the saved prefs.
					if (!PlayerPrefs.HasKey(LocalizationManager.CurrentLanguageCode + "_audioLoaded"))
					{
						PlayerPrefs.SetString(LocalizationManager.CurrentLanguageCode + "_audioLoaded", "load");
						Analytics.CustomEvent("AudioBundlesLoadStatus", new Dictionary<string, object>()
						{
							{ "AudioBundleLoadingTime", LoadTime(loadTime) },
						});
					}
				}
				FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value = downloadingProgress.result;
            }
        }

	/// <summary>
	/// Each range includes its lower bound and excludes its upper one: 4.99 gives "3&lt;&lt;5", 5.0
	/// gives "5&lt;&lt;8", and 30 or more gives "30&gt;&gt;".
	/// </summary>
	private string LoadTime(double time)
	{
		if (time < 1)
		{
			return "0<<1";
		}
		if (time < 2)
        {
            return "1<<2";
        }
        if (time < 3)
        {
            return "2<<3";
        }
        if (time < 5)
        {
            return "3<<5";
        }
        if (time < 8)
        {
            return "5<<8";
        }
        if (time < 10)
        {
            return "8<<10";
        }
        if (time < 15)
        {
            return "10<<15";
        }
        if (time < 20)
        {
            return "15<<20";
        }
        if (time < 30)
        {
            return "20<<30";
        }
        return "30>>";
    }

        /// <summary>
        /// Adds each frame's deltaTime to loadTime at the end of the frame and never ends by
        /// itself; only StopCoroutine ends it.
        /// </summary>
        private IEnumerator Timer(double time, float duration)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
				loadTime += Time.deltaTime;
            }
        }
    }
}
