// Stand-in for the maker's Java plug-ins on the device, which the game reaches through AndroidJavaClass by these class
// names: the install-referrer service, the info share between the maker's apps and the messenger between them. Only the
// members the game calls. What the device answers (the referrer of the install, what the maker's other apps shared or
// sent) is set by the host; what the game writes is kept. A reset gives a new device.
using System.Collections.Generic;
using UnityEngine;

namespace com.beldero.installreferrer
{
    /// <summary>
    /// Asks Google Play for the referrer of the install; the answer is in the static fields once IsDone.
    /// </summary>
    public static class InstallReferrerService
    {
        public static bool IsDone;
        public static string FailReason;

        /// <summary>
        /// Set by the host: the referrer link that Google Play holds for the install and its click and install times in
        /// Unix seconds. Without a link, Play's referrer service is not available here.
        /// </summary>
        public static string ReferrerLink;
        public static long ReferrerClickTime, ReferrerInstallTime;

        static InstallReferrerService()
        {
            EngineHost.Resetting += () =>
            {
                IsDone = false;
                FailReason = ReferrerLink = null;
                ReferrerClickTime = ReferrerInstallTime = 0;
            };
        }

        /// <summary>
        /// Connects to Play's referrer service, which answers on the next frame.
        /// </summary>
        public static void ConnectToService(AndroidJavaObject activity)
        {
            EngineHost.After(1, () =>
            {
                FailReason = ReferrerLink == null ? "SERVICE_UNAVAILABLE" : null;
                IsDone = true;
            });
        }
    }
}

namespace com.beldero.services.infoshare
{
    /// <summary>
    /// Data that the maker's apps on the device share with each other, by type.
    /// </summary>
    public static class Controller
    {
        /// <summary>
        /// The shared entries by type, oldest first: the host adds those of the other apps, SendData those of this one.
        /// </summary>
        public static readonly Dictionary<string, List<string>> shared = new Dictionary<string, List<string>>();

        static Controller()
        {
            EngineHost.Resetting += () => shared.Clear();
        }

        public static void SendData(AndroidJavaObject activity, string type, string data, object listener)
        {
            if (!shared.ContainsKey(type))
            {
                shared[type] = new List<string>();
            }
            shared[type].Add(data);
        }

        public static string[] GetData(AndroidJavaObject activity, string type)
        {
            return shared.ContainsKey(type) ? shared[type].ToArray() : new string[0];
        }
    }
}

namespace com.mage.messagesevice
{
    /// <summary>
    /// Messages between the maker's apps on the device, on two channels: plain messages and purchase shares.
    /// </summary>
    public static class messenger
    {
        /// <summary>
        /// What this app sent, newest last.
        /// </summary>
        public static readonly List<string> sent = new List<string>();

        /// <summary>
        /// What the other apps sent this one, by channel; set by the host.
        /// </summary>
        public static readonly List<string> messages = new List<string>();
        public static readonly List<string> iapShares = new List<string>();

        static messenger()
        {
            EngineHost.Resetting += () =>
            {
                sent.Clear();
                messages.Clear();
                iapShares.Clear();
            };
        }

        public static void SendMessage(string message, AndroidJavaObject activity)
        {
            sent.Add(message);
        }

        public static string[] GetMessages(AndroidJavaObject activity)
        {
            return messages.ToArray();
        }

        public static string[] GetIAPSHARE(AndroidJavaObject activity)
        {
            return iapShares.ToArray();
        }
    }
}
