// Stand-in for UnityEngine.SystemInfo: the machine this runs on, no graphics device (nothing is drawn), and a device id made once and kept under Application.persistentDataPath.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>32 hex digits made on first use and kept in the persistent-data folder, so they stay the same for that folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "DeviceUniqueIdentifier.txt");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }

        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Application.platform == RuntimePlatform.Android ? "Android OS 9 / API-28 (" + RuntimeInformation.OSDescription + ")" : RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
    }

    public static partial class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>Accepted; on the next frame the callback hears that no advertising id is available here.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            EngineHost.After(1, () => delegateMethod("", false, "Advertising identifier is not available"));
            return true;
        }
    }
}
