/*
 * Loads promo asset bundles that each hold one prefab, tracks each bundle's state, and queues
 * callers' callbacks until a prefab can be handed out. GetPrefabAsync stores the callbacks and
 * then does one of three things: it starts a CrossBundleLoader, waits for a load already in
 * flight, or builds the prefab from a bundle already loaded. The loader's events come back through
 * OnLoadCompleted and OnFirstLoadFailed, which update the shared _bundles entry and then either
 * run GetPrefabFromBundleAsync or notify the subscribers of failure. GetPrefabFromBundleAsync
 * gives one new instance to each queued success callback and then marks the bundle Available; any
 * failure unloads the bundle and marks it Unavailable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;

namespace RENNOVIA.Services.CrossPromotion
{
  public class CrossBundleManager : MonoBehaviour
  {
    public const string markerObjName = "(tech)serverMarker";
    private const string _cacheStorageName = "cache";
    /// <summary>
    /// Backing field for _bundleStorageMarkersColors; null means the map has not been built yet.
    /// </summary>
    private Dictionary<string, Color> __bundleStorageMarkersColors;
    /// <summary>
    /// An entry is added the first time a bundle is requested and is never removed here, so a
    /// bundle's state outlives all of its requests.
    /// </summary>
    private Dictionary<string, BundleData> _bundles = new Dictionary<string, BundleData>();
    /// <summary>
    /// Success callbacks are used once each; failure callbacks are cleared after each failure
    /// broadcast.
    /// </summary>
    private Dictionary<string, PrefabRequestCallbacks> _prefabsRequestCallbacks = new Dictionary<string, PrefabRequestCallbacks>();

    /// <summary>
    /// Removes from the first Unity cache every subfolder whose name matches the pattern. Any
    /// exception is caught and logged, so callers never see a failure.
    /// </summary>
    public static void DeleteCachedBundles()
    {
      string logTag = "CrossBundleManager";

      try
      {
        Cache cache = Caching.GetCacheAt(0);
        var cacheDir = new DirectoryInfo(cache.path);
        // Match is unanchored, so a folder qualifies if the store prefix, "-prefab-", any text,
        // "-ico-" or "-banner-", and more text appear anywhere in its name.
        string pattern = String.Format("{0}-prefab-.*-(ico|banner)-.*", MgUnityExtension.AutoDetect(CyreDorStore.std));
        var r = new Regex(pattern);
        CrossLogger.LogInfoMsg(logTag, "Deleting cp bundles at ", cacheDir.FullName, ":"); 

        foreach (DirectoryInfo subdir in cacheDir.GetDirectories())
        {
          if (r.Match(subdir.Name).Success)
          {
            Directory.Delete(subdir.FullName, true);
            CrossLogger.LogInfoMsg(logTag, "Deleted bundle named ", subdir.Name, ";");
          }
        }

        CrossLogger.LogInfoMsg(logTag, "Finished deleting cp bundles.");
      }
      catch (Exception e)
      {
        CrossLogger.LogErrorMsg(logTag, "Failed to delete cp bundles: ", e.Message, ".");
      }
    }

    /// <summary>
    /// Builds the storage-to-color map on first access and keeps it, so later changes to the remote
    /// settings are not seen. Values that do not parse as HTML colors are skipped.
    /// </summary>
    private Dictionary<string, Color> _bundleStorageMarkersColors
    {
      get
      {
        if (__bundleStorageMarkersColors == null)
        {
          __bundleStorageMarkersColors = new Dictionary<string, Color>();
          Dictionary<string, string> dict = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.showBundleStorageKey);

          foreach (KeyValuePair<string, string> data in dict)
          {
            if (__bundleStorageMarkersColors.ContainsKey(data.Key))
              continue;
            Color color;
            if (ColorUtility.TryParseHtmlString(data.Value, out color))
            {
              __bundleStorageMarkersColors.Add(data.Key, color);
            }
          }
        }

        return __bundleStorageMarkersColors;
      }
    }

    /// <summary>
    /// What happens depends on the bundle's state. For an unknown bundle, the callbacks are queued
    /// and a loader is started on a new GameObject. During InitialDownload or Processing, the
    /// callbacks are only queued. During RepeatedDownload, the failure handler fires at once with
    /// false (a reload is coming) and the success handler waits in the queue. When Unavailable, the
    /// failure handler fires with true and the success handler is dropped. When Available, the
    /// callbacks are queued and the prefab is built again.
    /// </summary>
    public void GetPrefabAsync(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
    {
      if (_bundles.ContainsKey(bundleName))
      {
        switch (_bundles[bundleName].state)
        {
          case (BundleState.InitialDownload):
          case (BundleState.Processing):
            AddCallbacks(bundleName, successHandler, failureHandler);
            break;
          case (BundleState.RepeatedDownload):
            if (failureHandler != null)
            {
              failureHandler.Invoke(new PromoPrefabLoadEventArgs(bundleName, false, null));
            }
            AddCallbacks(bundleName, successHandler, null);
            break;
          case (BundleState.Unavailable):
            if (failureHandler != null)
            {
              failureHandler.Invoke(new PromoPrefabLoadEventArgs(bundleName, true, null));
            }
            break;
          case (BundleState.Available):
            AddCallbacks(bundleName, successHandler, failureHandler);
            // The coroutine sets the state to Processing straight away, so requests made meanwhile
            // only queue and do not start a second coroutine.
            StartCoroutine(GetPrefabFromBundleAsync(bundleName, _bundles[bundleName].bundle));
            break;
        }
      }
      else
      {
        AddCallbacks(bundleName, successHandler, failureHandler);
        // A new BundleData starts in InitialDownload, the enum's zero value, so later requests
        // queue until the loader reports back.
        _bundles.Add(bundleName, new BundleData());
        GameObject holder = new GameObject(StringUtils.GetBundleLoaderGObjName(bundleName));
        CrossBundleLoader loader = holder.AddComponent<CrossBundleLoader>();
        loader.LoadCompleted += OnLoadCompleted;
        loader.FirstLoadFailed += OnFirstLoadFailed;
        loader.LoadAsync(bundleName);
      }
    }

    /// <summary>
    /// An empty storage name falls back to "cache". A null bundle makes the entry Unavailable and
    /// fails subscribers with no reload coming. Passing initialTest true turns on analytics and the
    /// first-load log messages.
    /// </summary>
    private void OnLoadCompleted(object sender, PromoBundleLoadEventArgs eventArgs)
    {
      if (!_bundles.ContainsKey(eventArgs.bundleName))
      {
        LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
        _bundles.Add(eventArgs.bundleName, new BundleData());
      }
      _bundles[eventArgs.bundleName].storage = !string.IsNullOrEmpty(eventArgs.storage) ? eventArgs.storage : _cacheStorageName;

      if (eventArgs.bundle != null)
      {
        StartCoroutine(GetPrefabFromBundleAsync(eventArgs.bundleName, eventArgs.bundle, true, eventArgs.attempt, eventArgs.downloadSpeed));
      }
      else
      {
        _bundles[eventArgs.bundleName].state = BundleState.Unavailable;
        SendFailureEventsToSubscribers(eventArgs.bundleName, false);
      }
    }

    /// <summary>
    /// The loader will retry. Failure callbacks are told a reload follows and are then cleared,
    /// while queued success callbacks stay for a later OnLoadCompleted.
    /// </summary>
    private void OnFirstLoadFailed(object sender, PromoBundleLoadEventArgs eventArgs)
    {
      if (!_bundles.ContainsKey(eventArgs.bundleName))
      {
        LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
        _bundles.Add(eventArgs.bundleName, new BundleData());
      }
      _bundles[eventArgs.bundleName].state = BundleState.RepeatedDownload;
      SendFailureEventsToSubscribers(eventArgs.bundleName, true);
    }

    private void AddCallbacks(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
    {
      if (!_prefabsRequestCallbacks.ContainsKey(bundleName))
      {
        _prefabsRequestCallbacks.Add(bundleName, new PrefabRequestCallbacks(bundleName));
      }
      _prefabsRequestCallbacks[bundleName].AddCallbacks(successHandler, failureHandler);
    }

    /// <summary>
    /// Loads the asset named by the bundle's app tag and instantiates it once to check that it is
    /// usable. Each failure branch sends analytics only on the first test and then calls
    /// BundleProcessingFailed. Success analytics are sent only on the first test and only when the
    /// storage is not the cache.
    /// </summary>
    private IEnumerator GetPrefabFromBundleAsync(string bundleName, AssetBundle bundle, bool initialTest = false, int downloadAttempt = -1, string downloadSpeed = "")
    {
      _bundles[bundleName].state = BundleState.Processing;

      if (bundle == null)
      {
        LogError("Lost bundle ", bundleName, " somewhere. Does not suppose to happen.");
        if (initialTest)
        {
          CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
        }
        BundleProcessingFailed(bundleName, bundle);
        yield break;
      }

      AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(StringUtils.GetAppTag(bundleName));
      yield return request;

      if (request.asset == null)
      {
        if (initialTest)
        {
          LogError(
            "Bundle ", bundleName,
            " is supposed to contain asset named ", StringUtils.GetAppTag(bundleName),
            " so we can process it, but it does not contain it. Bundle is unusable and won't be reloaded.");
          CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
        }
        else
        {
          LogError("Bundle ", bundleName, " somehow lost its content even though it was fine previously. Does not suppose to happen.");
        }
        BundleProcessingFailed(bundleName, bundle);
        yield break;
      }

      GameObject prefab = Instantiate(request.asset) as GameObject;
      if (prefab == null)
      {
        if (initialTest)
        {
          LogError("Can not instantiate bundle's ", bundleName, " content. Bundle is unusable and won't be reloaded.");
          CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
        }
        else
        {
          LogError("Can not instantiate bundle's ", bundleName, " content even though it was fine previously. Does not suppose to happen.");
        }
        BundleProcessingFailed(bundleName, bundle);
        yield break;
      }

      if (initialTest && _bundles[bundleName].storage != _cacheStorageName)
      {
        CPBundleLoadingAnalytics.SendSuccessfulLoadAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage, downloadSpeed);
      }

      // If nobody is waiting, the check instance is thrown away, but the bundle still becomes
      // Available below.
      if (!_prefabsRequestCallbacks.ContainsKey(bundleName) || !_prefabsRequestCallbacks[bundleName].hasSuccessCallbacks)
      {
        Destroy(prefab);
      }
      else
      {
        // Each callback gets its own instance: the first reuses the check instance and later ones
        // are built new. For example, three queued callbacks use one reused instance and two new
        // ones. If PerformNextSuccessCallback returns false, the unused instance is destroyed.
        while (_prefabsRequestCallbacks[bundleName].hasSuccessCallbacks)
        {
          if (prefab == null)
          {
            prefab = Instantiate(request.asset) as GameObject;
          }
          PreparePrefabForUse(bundleName, prefab);
          if (!_prefabsRequestCallbacks[bundleName].PerformNextSuccessCallback(prefab))
          {
            Destroy(prefab);
          }
          prefab = null;
        }
      }

      // The bundle is stored only after success, so later requests take the Available path without
      // loading again.
      _bundles[bundleName].bundle = bundle;
      _bundles[bundleName].state = BundleState.Available;
    }

    /// <summary>
    /// Parents the instance under this manager and adds the shader component. If remote settings
    /// give a color for this bundle's storage, it attaches an inactive colored marker child named
    /// markerObjName. A missing resource, renderer or _Color property ends the method without a
    /// marker.
    /// </summary>
    private void PreparePrefabForUse(string bundleName, GameObject prefabObj)
    {
      CrossUtils.SetParent(prefabObj.transform, this.transform, true);
      CrossUtils.SafeAddComponent<ReApplyShadersBehaviour>(prefabObj);

      if (_bundleStorageMarkersColors.Count == 0) return;
      if (!_bundleStorageMarkersColors.ContainsKey(_bundles[bundleName].storage)) return;

      Color color = _bundleStorageMarkersColors[_bundles[bundleName].storage];
      GameObject markerPrefab = Resources.Load<GameObject>("UI/bundleServerMark");
      if (markerPrefab == null) return;
      markerPrefab = Instantiate<GameObject>(markerPrefab);
      if (markerPrefab == null) return;
      markerPrefab.name = markerObjName;
      Renderer r = markerPrefab.GetComponent<Renderer>();
      // A marker whose color cannot be set is destroyed rather than left without its color.
      if (r == null || r.material == null || !r.material.HasProperty("_Color"))
      {
        Destroy(markerPrefab);
        return;
      }
      r.material.SetColor("_Color", color);
      markerPrefab.transform.parent = prefabObj.transform;
      markerPrefab.transform.localPosition = Vector3.zero;
      markerPrefab.SetActive(false);
    }

    /// <summary>
    /// Unload(true) also unloads the assets loaded from the bundle. Subscribers are told that no
    /// reload will follow.
    /// </summary>
    private void BundleProcessingFailed(string bundleName, AssetBundle bundle)
    {
      if (bundle != null)
      {
        bundle.Unload(true);
        bundle = null;
      }
      _bundles[bundleName].state = BundleState.Unavailable;
      _bundles[bundleName].bundle = null;
      SendFailureEventsToSubscribers(bundleName, false);
    }

    private void LogError(params object[] text)
    {
      CrossLogger.LogErrorMsg("CrossBundleManager", text);
    }

    /// <summary>
    /// Does nothing if no callbacks were ever registered for the bundle.
    /// </summary>
    private void SendFailureEventsToSubscribers(string bundleName, bool willbeReloaded)
    {
      if (_prefabsRequestCallbacks.ContainsKey(bundleName))
      {
        _prefabsRequestCallbacks[bundleName].PerformFailureCallbacks(willbeReloaded);
      }
    }

    /// <summary>
    /// InitialDownload is the zero value, so it is the state of every new BundleData.
    /// </summary>
    enum BundleState
    {
      InitialDownload,
      RepeatedDownload,
      Processing,
      Unavailable,
      Available,
    }

    /// <summary>
    /// storage holds the name of the place the bundle was loaded from; it is used for analytics and
    /// to look up the marker color.
    /// </summary>
    private class BundleData
    {
      public BundleState state;
      public AssetBundle bundle;
      public string storage = string.Empty;
    }

    /// <summary>
    /// Success callbacks run first in, first out, each once with its own prefab. On failure, every
    /// stored failure callback runs and then the list is emptied.
    /// </summary>
    private class PrefabRequestCallbacks
    {
      readonly string _bundleName;
      private Queue<Action<PromoPrefabLoadEventArgs>> _success = new Queue<Action<PromoPrefabLoadEventArgs>>();
      private List<Action<PromoPrefabLoadEventArgs>> _failure = new List<Action<PromoPrefabLoadEventArgs>>();

      public PrefabRequestCallbacks(string bundleName)
      {
        _bundleName = bundleName;
      }

      public bool hasSuccessCallbacks { get { return _success.Count > 0; } }

      public void AddCallbacks(Action<PromoPrefabLoadEventArgs> successCallback, Action<PromoPrefabLoadEventArgs> failureCallback)
      {
        if (successCallback != null)
        {
          _success.Enqueue(successCallback);
        }
        if (failureCallback != null)
        {
          _failure.Add(failureCallback);
        }
      }

      /// <summary>
      /// Returns false when the queue is empty or the dequeued callback is null; the caller then
      /// destroys the prefab.
      /// </summary>
      public bool PerformNextSuccessCallback(GameObject prefabObj)
      {
        if (hasSuccessCallbacks)
        {
          Action<PromoPrefabLoadEventArgs> callback = _success.Dequeue();
          if (callback != null)
          {
            callback.Invoke(new PromoPrefabLoadEventArgs(_bundleName, true, prefabObj));
            return true;
          }
        }
        return false;
      }

      public void PerformFailureCallbacks(bool willbeReloaded)
      {
        foreach (Action<PromoPrefabLoadEventArgs> callback in _failure)
        {
          if (callback != null)
          {
            // The flag is the inverse of willbeReloaded, so false tells the subscriber another
            // attempt is coming, while true (also used on success) marks a final result.
            callback.Invoke(new PromoPrefabLoadEventArgs(_bundleName, !willbeReloaded, null));
          }
        }
        _failure.Clear();
      }
    }
  }
}
