/*
 * NeedLoad gate that is always true, used by Configure when no interstitial gate is passed.
 */
namespace Beldero.ToolKit.AdMob
{
    public class DefaultNeedLoadInterstitialAd : INeedLoadInterstitialAd
    {
        public DefaultNeedLoadInterstitialAd() => NeedLoad = true;
        public bool NeedLoad { get; private set; }
    }
}
