/*
 * Static Firebase entry point whose Init has an empty body, so isInited keeps its default of
 * false.
 */
using UnityEngine;
namespace RENNOVIA.Services.FireBase
{
    public static class FireBaseSevice
    {
        public static bool isInited { get; private set; }

        public static void Init()
        {         
        }
    }
} // namespace RENNOVIA.Services.FireBase
