/*
 * Downloads promo icon bundles for one UI language at a time, and loads the matching banner after
 * each icon arrives. RunDownloader starts a coroutine that waits for CrossManager to be
 * initialized. The coroutine then walks the app list from CrossPromoStateController and issues one
 * icon request at a time, until the number of filled places reaches the requested count. The two
 * dictionaries carry the shared state between that coroutine and the asynchronous success and
 * failure callbacks. The callbacks find the language from the bundle name, build a parent object
 * under this loader, and clear the in-flight flag so the next request can go out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;



namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossLoader : MonoBehaviour
    {
        #region events
        /// <summary>
        /// Subscribers receive the control component of each icon, after its parent object has been
        /// built and initialized.
        /// </summary>
        public delegate void IconDownloadEventHandler(PromoIconOriginal iconCtrlComp);

        public event IconDownloadEventHandler DownloadedIconEvent;
        #endregion

        #region vars
        /// <summary>
        /// Presence of a key means a run was requested for that language and has not been cleared.
        /// The value is true only while one icon request for it is in flight.
        /// </summary>
        private Dictionary<CyreDorUILang, bool> _requestedLangsLoaderState = new Dictionary<CyreDorUILang, bool>();
        /// <summary>
        /// Incremented by every successful icon and by failures whose args report completed as
        /// false. The loop stops issuing requests once this reaches numberOfPlaces.
        /// </summary>
        private Dictionary<CyreDorUILang, int> _requestedLangsPlacesState = new Dictionary<CyreDorUILang, int>(); // stores number of places filled with promo gameobjects
        #endregion

        #region public
        public void RunDownloader(CyreDorUILang lang, int numberOfPlaces)
        {
            // A language that already has a run is ignored until ClearLangData removes it, and so
            // is a zero or negative place count.
            if (numberOfPlaces <= 0 || _requestedLangsLoaderState.ContainsKey(lang))
                return;

            // run downloading sequence
            _requestedLangsLoaderState.Add(lang, false);
            _requestedLangsPlacesState.Add(lang, 0);
            StartCoroutine(LoadAllPromosConsequentially(lang, numberOfPlaces));
        }

        /// <summary>
        /// This reports one in-flight icon request, not the whole run. It is false between requests
        /// and after the loop has finished.
        /// </summary>
        public bool IsLoaderRunning(CyreDorUILang lang)
        {
            return (_requestedLangsLoaderState != null && _requestedLangsLoaderState.ContainsKey(lang) && _requestedLangsLoaderState[lang]);
        }

        /// <summary>
        /// Once the keys are gone, the running coroutine breaks at its next check, and late
        /// callbacks for this language skip their counter updates. RunDownloader also accepts the
        /// language again.
        /// </summary>
        public void ClearLangData(CyreDorUILang lang)
        {
            if (_requestedLangsLoaderState.ContainsKey(lang))
                _requestedLangsLoaderState.Remove(lang);
            if (_requestedLangsPlacesState.ContainsKey(lang))
                _requestedLangsPlacesState.Remove(lang);
        }
        #endregion

        #region private
        // load all promo apps for requested lang in a row if limit of places hasn't been exceeded yet
        private IEnumerator LoadAllPromosConsequentially(CyreDorUILang lang, int numberOfPlaces)
        {
            // The app list and the bundle manager are read only after CrossManager reports it is
            // initialized.
            yield return new WaitUntil(() => { return GlobalSingletonBehaviour<CrossManager>.instance.initialized; });

            List<AppBundleInfo> availableTags = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(lang);

            if (AppSettings.instance.promo.promoUsageLog.processing.enabled)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("building loading sequence for ").Append(lang).Append(" language. Here is the list of available apps: ");
                foreach (AppBundleInfo t in availableTags)
                    builder.AppendLine().Append("     * ").Append(t.appTag);
                CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.processing.messageColor, "CrossLoader", builder);
            }

            // Each iteration requests at most one app. For example, with 2 places and 5 apps where
            // every icon loads, apps 0 and 1 fill the places and the third iteration breaks at the
            // place check.
            for (int i = 0; i < availableTags.Count; i++)
            {
                // This serializes the downloads: the next request waits until a callback sets the
                // previous one's flag back to false, or until the language is cleared.
                yield return new WaitWhile(() =>
                {
                    return _requestedLangsLoaderState.ContainsKey(lang) && _requestedLangsLoaderState[lang];
                });

                // The check also breaks the loop when ClearLangData removed the language while the
                // loop was waiting.
                if (!_requestedLangsPlacesState.ContainsKey(lang) || _requestedLangsPlacesState[lang] >= numberOfPlaces)
                    break;

                if (!_requestedLangsLoaderState.ContainsKey(lang))
                    break;
                // The flag is set before the asynchronous request, so the next iteration blocks
                // until one of the two callbacks reports back.
                _requestedLangsLoaderState[lang] = true;
                GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(availableTags[i].GetIconAssetBundleName(lang),
                        OnIconSuccessfulDownload, OnIconFailedDownload);
            }
        }
        
        private void OnIconSuccessfulDownload(PromoPrefabLoadEventArgs args)
        {
            // App tag, language and revision are all parsed from the bundle name, not taken from
            // the loop, so this callback works for any language.
            string appTag = StringUtils.GetAppTag(args.bundleName);
            CyreDorUILang appLang = StringUtils.GetLangFromBundleName(args.bundleName);
            string parentObjName = StringUtils.GetIconObjName(appTag, appLang);
            args.prefab.name = parentObjName;

            // Builds the hierarchy loader → named parent → downloaded prefab, and puts the control
            // component on the parent.
            GameObject parentObj = new GameObject(parentObjName);
            CrossUtils.SetParent(parentObj.transform, transform, true);
            CrossUtils.SetParent(args.prefab.transform, parentObj.transform, true);
            PromoIconOriginal lCtrlComp = CrossUtils.SafeAddComponent<PromoIconOriginal>(parentObj);
            lCtrlComp.Init(appTag, appLang, StringUtils.GetBundleRevisionFromBundleName(args.bundleName));
            // Raised before the counters change; skipped when there is no subscriber.
            if (DownloadedIconEvent != null)
                DownloadedIconEvent(lCtrlComp);

            // notify che loader has completed playbacking !
            if (_requestedLangsPlacesState.ContainsKey(appLang))
                _requestedLangsPlacesState[appLang] += 1;
            // Clearing the flag releases the WaitWhile in the loading coroutine.
            if (_requestedLangsLoaderState.ContainsKey(appLang))
                _requestedLangsLoaderState[appLang] = false;

            // prepare banner only if it is loaded currently
            LoadBanner(appLang, appTag);
        }

        /// <summary>
        /// Only a failure whose completed flag is false uses up a place. The in-flight flag is
        /// cleared in every case, so the loop moves on to the next app.
        /// </summary>
        private void OnIconFailedDownload(PromoPrefabLoadEventArgs args)
        {
            CyreDorUILang appLang = StringUtils.GetLangFromBundleName(args.bundleName);
            if (args.completed == false && _requestedLangsPlacesState.ContainsKey(appLang))
                _requestedLangsPlacesState[appLang] += 1;
            if (_requestedLangsLoaderState.ContainsKey(appLang))
                _requestedLangsLoaderState[appLang] = false;
        }

        /// <summary>
        /// No failure callback is passed, so a banner that fails to load changes neither counter.
        /// </summary>
        private void LoadBanner(CyreDorUILang lang, string appTag)
        {
            GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(
                GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetBannerBundleName(appTag, lang),
                OnBannerSuccessfulDownload, null);
        }

        /// <summary>
        /// Mirrors the icon handling for banners, but sets appTag and bundleRevision directly on
        /// the component and raises no event.
        /// </summary>
        private void OnBannerSuccessfulDownload(PromoPrefabLoadEventArgs args)
        {
            string appTag = StringUtils.GetAppTag(args.bundleName);
            CyreDorUILang appLang = StringUtils.GetLangFromBundleName(args.bundleName);
            string parentObjName = StringUtils.GetBannerObjName(appTag, appLang);
            args.prefab.name = parentObjName;

            GameObject parentObj = new GameObject(parentObjName);
            CrossUtils.SetParent(parentObj.transform, transform, true);
            CrossUtils.SetParent(args.prefab.transform, parentObj.transform, true);
            PromoBannerOriginal lBCtrlComp = CrossUtils.SafeAddComponent<PromoBannerOriginal>(parentObj);
            lBCtrlComp.appTag = appTag;
            lBCtrlComp.bundleRevision = StringUtils.GetBundleRevisionFromBundleName(args.bundleName);
        }
        #endregion
    }
}
