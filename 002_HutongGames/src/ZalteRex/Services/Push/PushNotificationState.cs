/*
 * Static holder for push banner data: the store identifiers, texts and image that the push scene
 * reads. appID and paidAppID are read-only views of bundleID and paidBundleID. ClearData resets
 * every field to its initial value.
 */
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace ZalteRex.Services.Push
{
    /// <summary>
    /// The class stores internal data and parameters.
    /// </summary>
    public static class PushNotificationState
    {
        /// <summary>
        /// MagePushOpenButton falls back to this identifier when the paid app is not installed.
        /// </summary>
        public static string appID
        {
            get { return bundleID; }
        }

        public static string paidAppID
        {
            get { return paidBundleID; }
        }

        /// <summary>
        /// Reset parameters
        /// </summary>
        public static void ClearData()
        {
            bundleID = string.Empty;
            paidBundleID = string.Empty;
            appleID = string.Empty;
            paidAppleID = string.Empty;
            body = string.Empty;
            title = string.Empty;
            subtitle = string.Empty;
            // The banner is reset to the built-in black texture, matching its initial value, so a
            // reset never leaves it null.
            banner = Texture2D.blackTexture;
        }
        
        /// <summary>
        /// The game bundle
        /// </summary>
        public static string bundleID = string.Empty;

        /// <summary>
        /// The bundle of the paid version of this game
        /// </summary>
        public static string paidBundleID = string.Empty;

        /// <summary>
        /// The ID of the game in Apple Store
        /// </summary>
        public static string appleID = string.Empty;

        /// <summary>
        /// The ID of the paid version of this game in Apple Store
        /// </summary>
        public static string paidAppleID = string.Empty;

        /// <summary>
        /// The text of banner
        /// </summary>
        public static string body = string.Empty;

        /// <summary>
        /// The title of the banner
        /// </summary>
        public static string title = string.Empty;

        /// <summary>
        /// The subtitle of the banner
        /// </summary>
        public static string subtitle = string.Empty;

        /// <summary>
        /// The banner image
        /// </summary>
        public static Texture2D banner = Texture2D.blackTexture;
    }
}
