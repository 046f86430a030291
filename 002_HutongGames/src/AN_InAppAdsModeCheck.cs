/*
 * Removes or hides the lock and reward icons on each child of this object at scene start, pairing
 * child i with character i of a flag string in PlayerPrefs. ShowReward picks the branch from
 * purchases and ad settings. When reward ads are off for this player, every reward icon goes, and
 * locks go wherever the level is open anyway. Otherwise a flagged level stays unlocked until
 * CheckRepeatRewardTime finds its stored time too old. DoUnlockProduct is registered in Awake and
 * removed in OnDestroy, and it clears the remaining reward icons after a purchase.
 */
using UnityEngine;

#pragma warning disable 649
public class AN_InAppAdsModeCheck : MonoBehaviour
{
    private GameObject reward;

    private void Awake()
    {
        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProduct);
    }

    /// <summary>
    /// Both arguments are ignored, so any completed unlock removes the reward icon from every
    /// child. If a child has no reward object, Find returns null, the .gameObject access throws and
    /// the empty catch moves on to the next child.
    /// </summary>
    private void DoUnlockProduct(string str, GameObject go)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            try
            {
                GameObject r = transform.GetChild(i).Find("reward").gameObject;
                if (r != null)
                {
                    Destroy(r);
                }
            }
            catch (System.Exception e) { }
        }
    }

    private GameObject locks;

    void Start()
    {
        // Each character belongs to one child, and '1' marks a level unlocked through a rewarded
        // ad.
        string str = PlayerPrefs.GetString("Total/RewardGames");
        char[] charr = str.ToCharArray();

        bool destroyInApp;
        // destroyInApp is true when alllevels is bought. ShowReward also returns false when either
        // product in IsPurchased's default list is owned.
        if (!ShowReward(out destroyInApp))
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                try
                {
                    Destroy(transform.GetChild(i).Find("reward").gameObject);
                    // The lock goes when all levels are bought, or outside in-app mode, or when
                    // reward ads run in in-app mode and this level's flag is '1'. Example:
                    // InAppMode is on, nothing is bought and OnRewardAdWhenInAppMode is off, so
                    // the lock stays.
                    if (destroyInApp || !Beldero.ToolKit.AdMob.AdSettings.InAppMode ||
                        (Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode && (charr[i] == '1')))
                    {
                        Destroy(transform.GetChild(i).Find("lock").gameObject);
                    }
                }
                catch (System.Exception e) { }
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (charr[i] == '1')
                {
                    if (PlayerPrefs.HasKey("Total/RewardedTime" + i))
                    {
                        // The unlock has expired, so the flag is cleared and saved and the
                        // timestamp is deleted.
                        if (CheckRepeatRewardTime(i))
                        {
                            charr[i] = '0';
                            PlayerPrefs.SetString("Total/RewardedGames", new string(charr));
                            PlayerPrefs.DeleteKey("Total/RewardedTime" + i);
                        }
                        else
                        {
                            // The unlock is still active, so both icons go. If either icon is
                            // missing, the catch skips the rest of this child.
                            try
                            {
                                Destroy(transform.GetChild(i).Find("reward").gameObject);
                                Destroy(transform.GetChild(i).Find("lock").gameObject);
                            }
                            catch (System.Exception e)
                            {
                                continue;
                            }
                        }
                    }
                    // Every flagged child reaches this step unless the catch above skipped it,
                    // including one whose timer just expired. Child index 1 is shown and the lock
                    // is removed.
                    try
                    {
                        transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
                        Destroy(transform.GetChild(i).Find("lock").gameObject);
                    }
                    catch (System.Exception e) { }
                }
                else
                {
                    // For an unflagged level, both icons go outside in-app mode. In in-app mode
                    // only the reward icon goes and the lock stays.
                    if (!Beldero.ToolKit.AdMob.AdSettings.InAppMode)
                    {
                        try
                        {
                            Destroy(transform.GetChild(i).Find("reward").gameObject);
                            Destroy(transform.GetChild(i).Find("lock").gameObject);
                        }
                        catch (System.Exception e) { }
                    }
                    else
                    {
                        try
                        {
                            Destroy(transform.GetChild(i).Find("reward").gameObject);
                        }
                        catch (System.Exception e) { }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Returns true once at least CountHoursOfFreeContent minutes have passed since the stored
    /// local time. Example: a time stored 40 min ago against a limit of 30 gives 40 &gt;= 30, so the
    /// result is true.
    /// </summary>
    private bool CheckRepeatRewardTime(int index)
    {
        System.DateTime time1 = System.DateTime.Parse(PlayerPrefs.GetString("Total/RewardedTime" + index));
        float timeSpan1 = (float)(System.DateTime.Now - time1).TotalMinutes;
        if (timeSpan1 >= (float)Beldero.ToolKit.AdMob.AdSettings.CountHoursOfFreeContent)
            return true;
        return false;
    }

    /// <summary>
    /// Reward icons are offered only when rewarded ads are enabled, neither alllevels nor noads is
    /// owned, and CheckOnlyIapMode is false.
    /// </summary>
    private bool ShowReward(out bool destroyInApp)
    {
        string[] iaps = new string[] { "alllevels" };
        destroyInApp = IsPurchased(iaps);
        if (Beldero.ToolKit.AdMob.AdSettings.RewardEnable && !IsPurchased(null) && !CheckOnlyIapMode())
            return true;
        else
            return false;
    }

    /// <summary>
    /// Returns true when in-app rules apply and rewarded ads are not allowed in that mode. In-app
    /// rules apply when InAppMode is set, or when IsWrongCountry is true while
    /// ShowAdIfCountryUnknown is on.
    /// </summary>
    private bool CheckOnlyIapMode()
    {
        if (Beldero.ToolKit.AdMob.AdSettings.InAppMode ||
            (FFAdSettings.IsWrongCountry() && Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown))
        {
            if (!Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true at the first listed product that is unlocked. A null list checks alllevels and
    /// noads, and an empty array gives false.
    /// </summary>
    private bool IsPurchased(string[] iaps)
    {
        InAppProducts products = InAppProducts.instance;
        if (iaps == null)
            iaps = new string[] { "alllevels", "noads" };

        for (int i = 0; i < iaps.Length; i++)
            if (products.GetUnlock(iaps[i])) return true;

        return false;
    }
    public void OnDestroy()
    {
        Messenger.RemoveListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProduct);
    }
}
