/*
 * Exposes the user's country as a string; no format is fixed here.
 */
namespace Beldero.ToolKit.AdMob
{
    public interface ICountryAnalyzer
    {
        string UserCountry { get; }
    }
}
