/*
 * At start, if the stored Total/RewardError flag equals 1, broadcasts Total/NoRewardVideo to every
 * PlayMaker FSM.
 */
using UnityEngine;

public class RN_CheckRewardIsLoaded : MonoBehaviour {
    void Start()
    {
        if (PlayerPrefs.GetInt("Total/RewardError") == 1)
        {
            PlayMakerFSM.BroadcastEvent("Total/NoRewardVideo");
        }
    }
}
