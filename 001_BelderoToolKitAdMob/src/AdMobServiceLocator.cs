/*
 * Holds the dependencies the ad code pulls at run time, set through Configure. Each getter throws
 * until its field is non-null. Configure must run before AdSettings is first touched, because the
 * AdSettings static constructor reads CountryAnalyzer. It must also run before AdvController
 * initializes, because InitAd copies these getters into fields.
 */
using System;

namespace Beldero.ToolKit.AdMob
{
    public static class AdMobServiceLocator
    {
        private static IAnalyticsSender _analyticsSender;
        private static IInAppProductStatus _inAppProductStatus;
        private static ICountryAnalyzer _countryAnalyzer;
        private static INeedLoadRewardAd _needLoadRewardAd;
        private static INeedLoadInterstitialAd _needLoadInterstitialAd;

        public static IAnalyticsSender AnalyticsSender
        {
            get => _analyticsSender ?? ThrowBecauseNull<IAnalyticsSender>();
            private set => _analyticsSender = value;
        }

        public static IInAppProductStatus InAppProductStatus
        {
            get => _inAppProductStatus ?? ThrowBecauseNull<IInAppProductStatus>();
            private set => _inAppProductStatus = value;
        }

        public static ICountryAnalyzer CountryAnalyzer
        {
            get => _countryAnalyzer ?? ThrowBecauseNull<ICountryAnalyzer>();
            private set => _countryAnalyzer = value;
        }

        public static INeedLoadRewardAd NeedLoadRewardAd
        {
            get => _needLoadRewardAd ?? ThrowBecauseNull<INeedLoadRewardAd>();
            private set => _needLoadRewardAd = value;
        }

        public static INeedLoadInterstitialAd NeedLoadInterstitialAd
        {
            get => _needLoadInterstitialAd ?? ThrowBecauseNull<INeedLoadInterstitialAd>();
            private set => _needLoadInterstitialAd = value;
        }

        public static void Configure(
            IAnalyticsSender analyticsSender,
            IInAppProductStatus inAppProductStatus,
            ICountryAnalyzer countryAnalyzer,
            INeedLoadInterstitialAd needLoadInterstitialAd = null,
            INeedLoadRewardAd needLoadRewardAd = null
        )
        {
            AnalyticsSender = analyticsSender;
            InAppProductStatus = inAppProductStatus;
            CountryAnalyzer = countryAnalyzer;
            // Only the two load gates get defaults, and their NeedLoad is true. Passing null for
            // the first three leaves those fields null, so their getters still throw.
            NeedLoadInterstitialAd = needLoadInterstitialAd ?? new DefaultNeedLoadInterstitialAd();
            NeedLoadRewardAd = needLoadRewardAd ?? new DefaultNeedLoadRewardAd();
        }

        /// <summary>
        /// Declared as returning T so it can stand on the right of ??. It never returns; it always
        /// throws.
        /// </summary>
        private static T ThrowBecauseNull<T>()
        {
            throw new Exception("AdMod dependencies not initialized. " +
                                "Make sure you called AdMobServiceLocator.Configure() method before this step.");
        }
    }
}
