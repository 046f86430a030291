/*
 * Shows the ads object and hides the iap object when ads are enabled in the ad settings, otherwise
 * the reverse. Both fields must be assigned.
 */
using UnityEngine;

public class Total_SetRemoteTerm : MonoBehaviour
{
    public GameObject ads;
    public GameObject iap;

    private void Start()
    {
        if (Beldero.ToolKit.AdMob.AdSettings.AdsEnable)
        {
            ads.SetActive(true);
            iap.SetActive(false);
        }
        else
        {
            ads.SetActive(false);
            iap.SetActive(true);
        }
    }
}
