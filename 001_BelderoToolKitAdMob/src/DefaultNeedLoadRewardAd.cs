/*
 * NeedLoad gate that is always true, used by Configure when no reward gate is passed.
 */
namespace Beldero.ToolKit.AdMob
{
    public class DefaultNeedLoadRewardAd : INeedLoadRewardAd
    {
        public DefaultNeedLoadRewardAd() => NeedLoad = true;
        public bool NeedLoad { get; private set; }
    }
}
