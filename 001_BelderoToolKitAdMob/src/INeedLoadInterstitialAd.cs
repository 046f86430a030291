/*
 * Reports whether an interstitial ad should be loaded right now.
 */
namespace Beldero.ToolKit.AdMob
{
    public interface INeedLoadInterstitialAd
    {
        bool NeedLoad { get; }
    }
}
