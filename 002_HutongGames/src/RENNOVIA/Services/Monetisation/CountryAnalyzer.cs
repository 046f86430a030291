/*
 * Works out which country the user is in and keeps it for the session, saving it to local prefs
 * only when it comes straight from remote settings. The static constructor seeds the stored
 * country config JSON from a bundled resource. It then waits for both RemoteSettings.Updated and
 * AppState.OnInited, in either order, and the second of them starts a version check that may
 * download a newer config to replace the stored JSON. The userCountry property resolves the code
 * on first read, either from local prefs or through CheckCountry. CheckCountry tries the remote
 * setting, then the device currency, system language and UTC offset against the config, and falls
 * back to UN.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using RENNOVIA;
using RENNOVIA.Services.Analytics;
using RENNOVIA.FileStorage;

using RestResponse = RESTClient.RestResponse;
using Debug = UnityEngine.Debug;

namespace RENNOVIA.Services.Monetisation
{
	/// <summary>
	/// Class to determine country of App users
	/// </summary>
	public static class CountryAnalyzer
	{

        /// <summary>
        /// имя файла, в котором хранится json, описывающий алгоритм 
        /// </summary>
        public const string CONFIG_FILENAME = "country_config.json"; 

        /// <summary>
        /// local resource file
        /// </summary>
        private const string RESOURCE_CONFIG_NAME = "ad/country_config";

        private static readonly string RS_USER_COUNTRY_CONFIG_VERSION;
        private static readonly string RS_USER_COUNTRY;
        /// <summary>
        /// Local prefs key under which a country code taken from remote settings is saved;
        /// GetCountryCodeFromLocalPrefs reads it back as a CyreDorCountryCode name.
        /// </summary>
        private const string KEY_USER_COUNTRY = "userCountry";
        /// <summary>
        /// Local prefs key holding the raw JSON of the country config, read by StartLoadFile and
        /// CheckCountry and overwritten by LoaderCallback.
        /// </summary>
        private const string KEY_USER_COUNTRY_CONFIG = "userCountryJson";


        private static CyreDorCountryCode _country;
		/// <summary>
		/// Set once userCountry has resolved _country, so later reads return the kept value without
		/// touching prefs or analytics again.
		/// </summary>
		private static bool _countryWasChecked = false;
        /// <summary>
        /// Together with _appStateWasInited, lets whichever of the two events fires second start
        /// the config load.
        /// </summary>
        private static bool _rsWasUpdated = false;
        private static bool _appStateWasInited = false;
        private static MgLocalPrefs _localPrefs;
        /// <summary>
        /// Collects the inputs and the conclusion of one CheckCountry run for the analytics event,
        /// with each key added once because the run happens at most once per session.
        /// </summary>
        private static Dictionary<string, object> _paramsForAnalytics = new Dictionary<string, object>();

		/// <summary>
		/// Статической конструктор
		/// </summary>
		static CountryAnalyzer()
		{
            _localPrefs = MgLocalPrefs.instance;
            // When a country is already stored, the constructor stops here, so the config seeding
            // and event subscriptions below run only while no country has been saved.
            if (_localPrefs.HasKey(KEY_USER_COUNTRY)) {
                return;
            }
            RS_USER_COUNTRY_CONFIG_VERSION = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "configCountryVersion"));
            RS_USER_COUNTRY = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", KEY_USER_COUNTRY));

            // Seeds the config from the bundled resource only when no config is stored yet, so a
            // stored or downloaded config is not overwritten here.
            if(!_localPrefs.HasKey(KEY_USER_COUNTRY_CONFIG)) {
                TextAsset txtResource = Resources.Load<TextAsset>(RESOURCE_CONFIG_NAME);
                if(txtResource != null) {
                    _localPrefs.SetValue(KEY_USER_COUNTRY_CONFIG, txtResource.text);
                }
            }
            RemoteSettings.Updated += rsUpdated;
            AppState.OnInited += AppStateInited;
        }


        /// <summary>
        /// Возвращает страну пользователя 
        /// </summary>
        public static CyreDorCountryCode userCountry
        {
            get
            {
                // A code in local prefs takes priority; a stored name that fails to parse leaves
                // the flag false and falls through to CheckCountry.
                if(!_countryWasChecked && GetCountryCodeFromLocalPrefs(ref _country)) {
                    _countryWasChecked = true;
                }
                if(!_countryWasChecked) {
                    CheckCountry();
                    _countryWasChecked = true;
                    // The analytics event is sent only when the country had to be computed, not
                    // when it came from prefs.
                    _paramsForAnalytics.Add("gameLaunchNumber", RennoviaSomeAnalytics.GameLaunchCount);
                    _paramsForAnalytics.Add("minutesAfterFirstLaunch", RennoviaSomeAnalytics.TimeSinceFirstLaunch);
                    _paramsForAnalytics.Add("conclusion", _country.ToString());
                    var resultEventName = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", KEY_USER_COUNTRY).SetStore());
                    AnalyticsService.instance.TrackEvent(resultEventName, _paramsForAnalytics);
                }
                return _country;
            }
        }


        /// <summary>
        /// for explicit run static constructor
        /// </summary>
        public static void Init() { }


        /// <summary>
        /// Reads the stored country code from local prefs
        /// </summary>
        /// <returns>
        /// true if country code was get from local prefs
        /// false in other cases
        /// </returns>
        private static bool GetCountryCodeFromLocalPrefs(ref CyreDorCountryCode country) {
            string strCode = null;
            if(!_localPrefs.GetValue<string>(KEY_USER_COUNTRY, ref strCode)) {
                return false;
            }
            bool returnValue;
            try {
                // Enum.Parse is case-sensitive and also accepts numeric strings; any failure is
                // caught and reported as false.
                country = (CyreDorCountryCode)Enum.Parse(typeof(CyreDorCountryCode), strCode);
                returnValue = true;
            }catch {
                returnValue = false;
                Debug.LogError("CountryAnalyzer: cann't convert \"" + strCode + "\" to CyreDorCountryCode");
            }
            return returnValue;
        }


        #region CheckCountry

        /// <summary>
        /// вызывается по событию RemoteSetting.Updated
        /// </summary>
        private static void rsUpdated()
        {
            // Each handler unsubscribes itself, so with both flags in play StartLoadFile is
            // reached once per process.
            RemoteSettings.Updated -= rsUpdated;
            _rsWasUpdated = true;
            if(_appStateWasInited) {
                StartLoadFile();
            }
        }


        /// <summary>
        /// вызывается по событию AppState.OnInited
        /// </summary>
        private static void AppStateInited()
        {
            AppState.OnInited -= AppStateInited;
            _appStateWasInited = true;
            if (_rsWasUpdated) {
                StartLoadFile();
            }
        }


        /// <summary>
        /// запускает процесс загрузки файла с алгоритмом определения страны пользователя
        /// </summary>
        private static void StartLoadFile() {
            // When the version setting is missing, the default -1 comes back and the update is
            // skipped entirely.
            int confugIntHash = RemoteSettings.GetInt(RS_USER_COUNTRY_CONFIG_VERSION, -1);
            if(confugIntHash == -1) {
                return;
            }

            // если загруженная конфигурация устарела - загружаем новую
            string configJson = null;
            _localPrefs.GetValue<string>(KEY_USER_COUNTRY_CONFIG, ref configJson);
            CountryChecker currentConfigCC = null;
            try {
                currentConfigCC = JsonUtility.FromJson<CountryChecker>(configJson);
            }catch { }

            // A stored config that is missing or unparsable is replaced by the download, since
            // currentConfigCC stays null.
            if(currentConfigCC == null || confugIntHash > currentConfigCC.version) {
                // Example: stored version 3 and remote version 4 start a download, while a remote
                // version of 3 or lower keeps the stored config.
                string fileUrl = Client.AppConfigContainer + "/release/country_config.json";
                // The load finishes later in LoaderCallback, so the new config affects only
                // CheckCountry runs that happen after it has been stored.
                FileLoader.GetTextBlob(FileLoader.LoadSet.release, LoaderCallback, fileUrl);
            }
        }


        private static void LoaderCallback(RestResponse response)
        {
            if(response.IsError || response.Content == null) {
                return;
            }
            // Drops anything before the first '{' so that only the JSON object is kept, and
            // rejects a body with no '{' at all.
            int jsonStart = response.Content.IndexOf('{');
            if(jsonStart < 0) {
                Debug.LogError("Bad json for CountryAnalyther");
                return;
            }
            string configJson = response.Content.Substring(jsonStart);
            try {
                var country = JsonUtility.FromJson<CountryChecker>(configJson);
                // FromJson can return null without throwing, so null is sent down the same
                // rejection path.
                if (country == null) {
                    throw new Exception();
                }
            }catch(Exception){
                Debug.LogError("Bad json for CountryAnalyther");
                return;
            }
            // Only JSON that parses reaches the store, and Save(true) follows right after.
            _localPrefs.SetValue<string>(KEY_USER_COUNTRY_CONFIG, configJson);
            _localPrefs.Save(true);
        }


        /// <summary>
        /// определить страну пользователя по данным Remote Settings, валюты, системного языка и часового пояса
        /// </summary>
        private static void CheckCountry()
		{
            string strCountry = RemoteSettings.GetString(RS_USER_COUNTRY, null);
            _paramsForAnalytics.Add("rsResult", strCountry);
            // "RestOfWorld" and "AllCurrentUsers" are treated like an empty value and fall through
            // to the device-based checks.
            if (!string.IsNullOrEmpty(strCountry) && strCountry != "RestOfWorld" && strCountry != "AllCurrentUsers") {
                try { 
                    _country = (CyreDorCountryCode)Enum.Parse(typeof(CyreDorCountryCode), strCountry);
                }catch(Exception) {
                    // An unknown name sets UN and returns without saving, so the next session
                    // tries again.
                    _country = CyreDorCountryCode.UN;
                    return;
                }
                // Only this remote-settings path saves the country; results from the device checks
                // below are computed again each session.
                _localPrefs.SetValue<string>(KEY_USER_COUNTRY, _country.ToString());
                return; 
            }
            #region setup cournties

            string countriesJson = null;
            _localPrefs.GetValue<string>(KEY_USER_COUNTRY_CONFIG, ref countriesJson);

            CountryChecker cc = null;
            try {
                // With no stored config countriesJson is null and cc may be null, which gives UN
                // below.
                cc = JsonUtility.FromJson<CountryChecker>(countriesJson);
            } catch (Exception ex)
            {
                _country = CyreDorCountryCode.UN;
                _paramsForAnalytics.Add("badParseJson", ex.Message);
                return;
            }
            if (cc == null) {
                _country = CyreDorCountryCode.UN;
                return;
            }

            // cByCurrency maps each currency name to every country code that lists it, in config
            // order, while cByCode keeps the last entry for a repeated code.
            Dictionary<string, List<string>> cByCurrency = new Dictionary<string, List<string>>();
            Dictionary<string, CountryChecker.Country> cByCode = new Dictionary<string, CountryChecker.Country>();
            foreach (var item in cc.countries)
            {
                foreach (var jItem in item.currencyName)
                {
                    if (!cByCurrency.ContainsKey(jItem))
                    {
                        cByCurrency[jItem] = new List<string>();
                    }
                    cByCurrency[jItem].Add(item.code);
                }
                cByCode[item.code] = item;
            }
            #endregion

            // If the config has no country for this currency, the else branch matches all
            // countries by language and offset instead.
            string curCode = RENNOVIA.Services.Monetisation.IAPProxyController.instance.getIsoCurrencyCode();
            _paramsForAnalytics.Add("userCurrency", curCode);
            if (cByCurrency.ContainsKey(curCode)) {
                var cList = cByCurrency[curCode];
                // A currency used by exactly one configured country decides the result without
                // looking at language or time zone.
                if (cList.Count == 1) {
                    try {
                        _country = (CyreDorCountryCode)Enum.Parse(typeof(CyreDorCountryCode), cList[0]);
                    }catch (Exception) {
                        _country = CyreDorCountryCode.UN;
                        return;
                    }
                    return;
                }

                var lang = Application.systemLanguage.ToString();
                // TimeSpan.ToString gives text such as "03:00:00" or "-05:00:00", and lang is a
                // SystemLanguage name such as "English", so the config lists must hold exactly
                // these forms to match.
                var tz = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();

                _paramsForAnalytics.Add("userLanguage", lang);
                _paramsForAnalytics.Add("userUtcOffset", tz);
                // Among countries sharing the currency, the first in config order whose language
                // list and offset list both contain the device values wins; for example, two
                // entries with the same currency where only the second lists the device language
                // give the second code.
                foreach (var c in cList) {
                    CountryChecker.Country country;
                    if (!cByCode.TryGetValue(c, out country))
                        continue;

                    if (!country.systemLanguage.Contains(lang)) 
                        continue;

                    if (!country.utcOffset.Contains(tz)) 
                        continue;

                    try {
                        _country = (CyreDorCountryCode)Enum.Parse(typeof(CyreDorCountryCode), country.code);
                    }catch (Exception) {
                        _country = CyreDorCountryCode.UN;
                        return;
                    }
                    return;
                }
            }
            else {
                var lang = Application.systemLanguage.ToString();
                var tz = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();

                _paramsForAnalytics.Add("userLanguage", lang);
                _paramsForAnalytics.Add("userUtcOffset", tz);
                // Applies the same language-and-offset match to every configured country, in
                // config order, when the config does not know the currency.
                foreach (var country in cc.countries) {
                    if (!country.systemLanguage.Contains(lang))
                        continue;

                    if (!country.utcOffset.Contains(tz)) 
                        continue;

                    try {
                        _country = (CyreDorCountryCode)Enum.Parse(typeof(CyreDorCountryCode), country.code);
                    }catch (Exception) {
                        _country = CyreDorCountryCode.UN;
                        return;
                    }
                    return;
                }
            }

            // Reached when no candidate matched in either branch.
            _country = CyreDorCountryCode.UN;
        }


        /// <summary>
        ///  утилитарный класс для json файла со странами
        /// </summary>
        public class CountryChecker
        {
            /// <summary>
            /// Compared with the remote configCountryVersion setting in StartLoadFile to decide
            /// whether a newer file should be downloaded.
            /// </summary>
            public int version;
            public Country[] countries;

            /// <summary>
            /// JsonUtility fills the countries array only because this struct is marked
            /// [Serializable]; without it the array would not be filled.
            /// </summary>
            [Serializable]
            public struct Country
            {
                public string code;
                public string[] systemLanguage;
                public string[] utcOffset;
                public string[] currencyName;
            }

        }

        #endregion
    }
}
