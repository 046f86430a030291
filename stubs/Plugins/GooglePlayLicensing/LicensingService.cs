// Stand-in for the Google Play Licensing library (LVL) that the licence check calls: every check is answered "not licensed", on a later frame.
using System;
using UnityEngine;

namespace GooglePlayLicensing
{
    public static class LicensingService
    {
        /// <summary>The licensing server's response codes.</summary>
        public const int LICENSED = 0x0100;
        public const int NOT_LICENSED = 0x0231;

        /// <summary>Asks whether this install is licensed; the answer comes on a later frame, and here it is always NOT_LICENSED.</summary>
        public static void CheckAccess(string publicKey, Action<int> onResponse)
        {
            Debug.Log("GooglePlayLicensing: CheckAccess");
            EngineHost.After(1, () =>
            {
                Debug.Log("GooglePlayLicensing: NOT_LICENSED");
                onResponse(NOT_LICENSED);
            });
        }
    }
}
