/*
 * Returns Application.version, the version string set in the Unity player settings.
 */
namespace RENNOVIA.Services.iOS {
    public class AppVersion
    {
        public static string GetAppVersion()
        {
            return UnityEngine.Application.version;
        }
    }
}
