/*
 * Reports whether a rewarded ad should be loaded right now.
 */
namespace Beldero.ToolKit.AdMob
{
    public interface INeedLoadRewardAd
    {
        bool NeedLoad { get; }
    }
}
