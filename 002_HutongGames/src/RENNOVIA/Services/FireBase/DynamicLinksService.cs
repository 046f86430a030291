/*
 * Static dynamic-link entry point. Init has an empty body, isInited is never set to true, and
 * CreateAppStoreLink returns an empty string for any input.
 */
using RENNOVIA.Services.CrossPromotion;

namespace RENNOVIA.Services.FireBase
{
    public static class DynamicLinksService
    {
        static AppSettings appSettings;
        
        public static bool isInited { get; private set; }
        
        public static void Init()
        {            
        }

        public static string CreateAppStoreLink(string app_id, CyreDorReferalsSource referalsSource)
        {
            return string.Empty;
        }
    }
}
