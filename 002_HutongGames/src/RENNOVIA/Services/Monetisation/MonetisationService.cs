/*
 * Sorts the user into a monetisation category once per session, after in-app purchases have
 * initialized. A past purchase shared through IAPProxyController makes the user paying. Otherwise
 * a JSON config from remote settings, or a bundled fallback, gives time thresholds per country
 * group, and the user's total in-game time is compared with the pair for
 * CountryAnalyzer.userCountry. The result is raised through OnUserCategoryChanged, tracked in
 * analytics and stored in local prefs, so that a change from the previous category is reported.
 */
using System;
using System.Linq;

using UnityEngine;

using RENNOVIA.FileStorage;

using RENNOVIA.Services.Analytics;
using Debug = UnityEngine.Debug;

namespace RENNOVIA.Services.Monetisation
{

    public static class MonetisationService
    {
        public enum UserType
        {
            unknown = 0,
            free = 1,
            possiblyPaying = 2,
            paying = 3,
        }

        public class MonetisationConfig
        {
            /// <summary>
            /// Field names must match the JSON keys read by JsonUtility; each Y, Z and W pair gives
            /// the lower and upper time thresholds for one country group, and timeX is the single
            /// threshold for countries in no list.
            /// </summary>
            public int timeX;
            public int timeY1;
            public int timeY2;
            public int timeZ1;
            public int timeZ2;
            public int timeW1;
            public int timeW2;
            public string[] countriesConditionallyPoor;
            public string[] countriesConditionallyRich;
            public string[] countriesRich;
        }

        public class UserCategoryEventArgs : EventArgs
        {
            public UserType userType;
            public UserCategoryEventArgs(UserType userType)
            {
                this.userType = userType;
            }
        }




        /// <summary>
        /// подписаться на завершение инициализации IAP
        /// </summary>
        static MonetisationService()
        {
            RS_MONETISATION_CONFIG = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "configMonetisation"));

            AK_USER_CATEGORY_SET = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "userCategory").SetStore());
            AK_USER_CATEGORY_CHANGED = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "userCategoryChanged").SetStore());

            IAPProxyController.instance.OnInitializeComplite += OnInappInitialized;
        }


        private static void OnInappInitialized()
        {
            // Computes the category two seconds after IAP initialization, going through
            // CalcUserCategoryNow so it still runs only once.
            MgCoroutineHelper.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, () => {
                CalcUserCategoryNow();
            }));
        }

        private static void SendUserCategoryChanged(UserType userType)
        {
            if(OnUserCategoryChanged != null) {
                // The event is raised with a null sender.
                OnUserCategoryChanged(null, new UserCategoryEventArgs(userType));
            }
            // The category event is tracked on every call, and the transition event only when the
            // category differs from the stored one.
            AnalyticsService.instance.TrackEvent(AK_USER_CATEGORY_SET, new System.Collections.Generic.Dictionary<string, object> { { "category", userType.ToString() } });

            int oldCategoryInt = (int)userType;
            // oldCategoryInt starts as the new value, so with nothing stored yet no transition is
            // reported; for example, stored 1 and new paying give "from_free_to_paying".
            MgLocalPrefs.instance.GetInt(KEY_USER_LAST_CATEGORY, ref oldCategoryInt);
            if(oldCategoryInt != (int)userType) {
                AnalyticsService.instance.TrackEvent(AK_USER_CATEGORY_CHANGED, new System.Collections.Generic.Dictionary<string, object> {
                    {"transition", string.Format("from_{0}_to_{1}", ((UserType)oldCategoryInt).ToString(), userType.ToString()) } });
            }

            MgLocalPrefs.instance.SetInt(KEY_USER_LAST_CATEGORY, (int)userType);
            MgLocalPrefs.instance.Save(true);
        }


        public static event EventHandler<UserCategoryEventArgs> OnUserCategoryChanged;


        /// <summary>
        /// Просчитывает категорию пользователя
        /// </summary>
        private static void calcUserCategory()
        {
            // если в IAP был покупки
            string[] arBoughtProducts = IAPProxyController.GetSharedInfo();
            // Any shared purchase record makes the user paying without reading the config at all.
            if (arBoughtProducts != null && arBoughtProducts.Length > 0) {
                SendUserCategoryChanged(UserType.paying);
                return;
            }

            // определяем конфигурацию 
            MonetisationConfig config = null;
            string strConfig = RemoteSettings.GetString(RS_MONETISATION_CONFIG, null);
            if (!string.IsNullOrEmpty(strConfig)) {
                try {
                    config = JsonUtility.FromJson<MonetisationConfig>(strConfig);
                }catch {
                    config = null;
                }
            }

            // Remote JSON that is empty or fails to parse falls back to the bundled resource.
            if(config == null) {
                TextAsset resourceConfig = Resources.Load<TextAsset>(RESOURCE_CONFIG_NAME);
                if(resourceConfig != null) {
                    try {
                        config = JsonUtility.FromJson<MonetisationConfig>(resourceConfig.text);
                    }catch {
                        config = null;
                    }
                }
            }

            if (config == null) {
                Debug.LogError("MonetisationService: cann't load config. So user category defined as unknown");
                SendUserCategoryChanged(UserType.unknown);
                return;
            }


            int x1, x2;
            string countryCode = CountryAnalyzer.userCountry.ToString();
            // Groups are checked in this order, so a code listed in several groups uses the first
            // of them.
            if (config.countriesConditionallyPoor.Contains(countryCode)) {
                x1 = config.timeY1;
                x2 = config.timeY2;
            } else if (config.countriesConditionallyRich.Contains(countryCode)) {
                x1 = config.timeZ1;
                x2 = config.timeZ2;
            } else if (config.countriesRich.Contains(countryCode)) {
                x1 = config.timeW1;
                x2 = config.timeW2;
            } else {
                // Countries in no list get x1 = 0, so they are free at timeX or more and possibly
                // paying below it, as long as the time is not negative.
                x2 = config.timeX;
                x1 = 0;
            }
            // Example: x1 = 10 and x2 = 30 give free for a time of 35, possiblyPaying for 20 and
            // paying for 5.
            if (RennoviaSomeAnalytics.TotalInGameTime >= x2) {
                SendUserCategoryChanged(UserType.free);
            }else if (RennoviaSomeAnalytics.TotalInGameTime >= x1) {
                SendUserCategoryChanged(UserType.possiblyPaying);
            }else {
                SendUserCategoryChanged(UserType.paying);
            }
        }


        private static readonly string RS_MONETISATION_CONFIG;
        private const string RESOURCE_CONFIG_NAME = "ad/monetisation_config";
        private static readonly string AK_USER_CATEGORY_SET;
        private static readonly string AK_USER_CATEGORY_CHANGED;
        private const string KEY_USER_LAST_CATEGORY = "userLastCategory";
        /// <summary>
        /// Guards calcUserCategory so it runs at most once per process, whether OnInappInitialized
        /// starts it or a direct CalcUserCategoryNow call does.
        /// </summary>
        private static bool wasInited = false;


        /// <summary>
        /// Has an empty body; calling it only forces the static constructor to run and subscribe to
        /// IAP initialization.
        /// </summary>
        public static void Init() { }

        public static void CalcUserCategoryNow() 
        {
            if(!wasInited) {
                wasInited = true;
                calcUserCategory();
            }
        }
    }
}
