/*
 * Copies remote configuration values into PlayerPrefs once, when the component starts, so other
 * code can read them locally under its own key names. Most values pass straight through. The two
 * banner counters fall back to 3 when their remote key is missing.
 */
using UnityEngine;

public class AN_GetRemoteSettings : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.SetString("FunnyFoods/Discount", RemoteSettings.GetString("discount"));
        PlayerPrefs.SetInt("FunnyFoods/RTA_FIRST_VIEV", RemoteSettings.GetInt("loopCountStartSystem"));
        PlayerPrefs.SetInt("FunnyFoods/RTA_AFTER_VIEV", RemoteSettings.GetInt("loopCountSystem"));
        PlayerPrefs.SetInt("FunnyFoods/RTA_SISTEM_ENABLE", RemoteSettings.GetInt("enableSystemRateUs"));
        PlayerPrefs.SetInt("FunnyFoods/RTA_CUSTOM_ENABLE", RemoteSettings.GetInt("enableCustomRateUs"));
        PlayerPrefs.SetInt("FunnyFoods/RTA_PARENTAL_GATE_ENABLE", RemoteSettings.GetInt("enableRTAParentalGate"));
        PlayerPrefs.SetInt("FunnyFoods/IAP_Cross_time", RemoteSettings.GetInt("bannerTimeToShow"));
        // The value is written first and then overwritten when the key is absent. A missing
        // "bannerTimeToShow" therefore stores 3, not the 0 that GetInt returns by default.
        if (RemoteSettings.HasKey("bannerTimeToShow") == false)
        {
            PlayerPrefs.SetInt("FunnyFoods/IAP_Cross_time", 3);
        }
        PlayerPrefs.SetInt("FunnyFoods/IAP_Cross_btnBackCnt", RemoteSettings.GetInt("bannerBackBtcClickToShow"));
        if (RemoteSettings.HasKey("bannerBackBtcClickToShow") == false)
        {
            PlayerPrefs.SetInt("FunnyFoods/IAP_Cross_btnBackCnt", 3);
        }
        // An explicit default of 0 is passed here, so a missing "IAP_Sound" key stores 0.
        PlayerPrefs.SetInt("IAP_Sound", RemoteSettings.GetInt("IAP_Sound", 0));
        PlayerPrefs.SetString("crossActivePlace", RemoteSettings.GetString("crossActivePlace"));
        PlayerPrefs.SetFloat("playingTime", RemoteSettings.GetFloat("playingTimeShowIAPBanner"));
        PlayerPrefs.SetInt("playingGameCountShowIAPBanner", RemoteSettings.GetInt("playingGameCountShowIAPBanner"));
        PlayerPrefs.SetInt("showIAPFromMode", RemoteSettings.GetInt("showIAPFromMode"));
        PlayerPrefs.SetFloat("playingTimeLoop", RemoteSettings.GetFloat("playingTimeLoopShowIAPBanner"));
    }
}
