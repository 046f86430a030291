/*
 * Sends one ad event as an ad type string plus a state string.
 */
namespace Beldero.ToolKit.AdMob
{
    public interface IAnalyticsSender
    {
        void SendPackage(string adType, string state);
    }
}
