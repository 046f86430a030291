/*
 * Exposes whether an in-app product has already been purchased.
 */
namespace Beldero.ToolKit.AdMob
{
    public interface IInAppProductStatus
    {
        bool IsPurchased { get; }
    }
}
