/*
 * Serializable settings for promo animation, with separate switches for an intro and a background
 * animation, each with a delay range. Animation counts as disabled when neither is enabled. The
 * switch delay applies only when both are enabled and its range max is above zero. The background
 * delay applies whenever its max is above zero.
 */
using System;

namespace RENNOVIA.Services.CrossPromotion {
    [Serializable]
    public class PromoAnimationSettings {
        public bool useIntro;
        public FloatInterval switchDelay;
        public bool useBckg;
        public FloatInterval bckgDelay;


        public bool disabled {
            get {
                return !useIntro && !useBckg;
            }
        }


        public bool useSwitchDelay {
            get {
                return useIntro && useBckg && switchDelay.max > 0f;
            }
        }


        public bool useBckgDelay {
            get {
                return bckgDelay.max > 0f;
            }
        }
    }
}
