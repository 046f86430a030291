using UnityEngine;

namespace Beldero.ToolKit.AdMob.Examples
{
    /// <summary>
    /// This class is exampla of AD showing.
    /// </summary>
    public class ShowAdOnEnable : MonoBehaviour
    {
        private void OnEnable()
        {
            // Fully qualified names keep the example independent of using directives.
            if (Beldero.ToolKit.AdMob.AdSettings.InstEnable)
            {
                Beldero.ToolKit.AdMob.AdControllerSingleton<Beldero.ToolKit.AdMob.AdvController>.instance.ShowInterstitialAd();
            }
        }
    }
}
