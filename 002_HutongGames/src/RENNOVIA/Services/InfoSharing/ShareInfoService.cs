/*
 * Stores and reads small shared records keyed by a type string, mainly the list of bought in-app
 * products. On Android it goes through the Java bridge; on iPhone it uses a shared KeyChain entry
 * with service "SHAREINFO". On iPhone all records of one type live in a single string joined with
 * "=d=", and each IAP record has the form "appTag:productId". GetSharedIAPBoughtProducts splits
 * those records back into a map from app tag to its product ids. Other platforms fall through
 * every switch, so writes do nothing and reads give null or an empty map.
 */
using System;
using System.Collections.Generic;
using RENNOVIA.Services.IAP;
using RENNOVIA.Services.iOS;
using UnityEngine;

namespace RENNOVIA.Services.InfoSharing
{
    public static class ShareInfoService
    {
        private static readonly string[] DataSeparator = new[] { "=d=" };
        private static readonly string[] IapInfoSeparator = new[] { ":" };
        private const string IapInfoType = "IAPBOUGHT";


        private static void ShareInfo(string type, string data)
        {
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(data))
                return;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    AndroidShareInfoController.SendData(type, data);
                    break;

                case RuntimePlatform.IPhonePlayer:
                    string serviceType = "SHAREINFO";
                    string curData = KeyChain.GetSharedString(type, serviceType);

                    if (string.IsNullOrEmpty(curData))
                    {
                        KeyChain.SetSharedString(type, data, serviceType);
                        break;
                    }
                    // Skips the write when the stored string already contains data as a substring,
                    // so sharing the same product twice adds no second copy.
                    if (curData.Contains(data)) break;

                    KeyChain.SetSharedString(type, curData + DataSeparator[0] + data, serviceType);
                    break;
            }
        }

        private static string[] GetSharedInfo(string type)
        {
            if (string.IsNullOrEmpty(type))
                return null;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return AndroidShareInfoController.GetData(type);

                case RuntimePlatform.IPhonePlayer:
                    string data = KeyChain.GetSharedString(type, "SHAREINFO");
                    // A missing or empty entry, such as after CleanIAP, gives an empty array, and
                    // RemoveEmptyEntries drops blanks left by doubled separators.
                    return string.IsNullOrEmpty(data) ? new string[] { } : data.Split(DataSeparator, StringSplitOptions.RemoveEmptyEntries);
            }
            return null;
        }

        public static void CleanIAP()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    AndroidShareInfoController.CleanData(IapInfoType);
                    break;

                case RuntimePlatform.IPhonePlayer:
                    KeyChain.SetSharedString(IapInfoType, string.Empty, "SHAREINFO");
                    break;
            }
        }

        public static void ShareIAPBoughtProduct(string id)
        {
            // Builds the record as app tag, colon, product id, the same shape that
            // GetSharedIAPBoughtProducts later splits on ":".
            string data = AppSettings.instance.appInfo.appTag + IapInfoSeparator[0] + id;
            ShareInfo(IapInfoType, data);
        }

        public static void RequestShareIAPBoughtProducts()
        {
            AndroidShareInfoController.RequestData(IapInfoType);
        }

        public static Dictionary<string, List<string>> GetSharedIAPBoughtProducts()
        {
            var data = GetSharedInfo(IapInfoType);
            if (data == null || data.Length == 0)
                return new Dictionary<string, List<string>>(0);

            var result = new Dictionary<string, List<string>>();

            foreach (var item in data)
            {
                var id = item.Split(IapInfoSeparator, StringSplitOptions.RemoveEmptyEntries);
                // Skips any entry that does not split into exactly one non-empty tag and one
                // non-empty id, for example "tag:" or "a:b:c".
                if (id.Length != 2) continue;

                // Example: records "t1:p1", "t1:p2", "t1:p1", "t2:p1" give t1 → [p1, p2] and t2 →
                // [p1], because a repeated pair is dropped.
                if (!result.ContainsKey(id[0])) result.Add(id[0], new List<string> { id[1] });
                else
                {
                    if (result[id[0]].Contains(id[1])) continue;
                    result[id[0]].Add(id[1]);
                }
            }

            return result;
        }
    }
}
