/*
 * Takes the place of UnityEngine.Debug in this namespace; Log and LogError ignore their strings.
 */
using UnityEngine;
using LogType = UnityEngine.LogType;

namespace RENNOVIA.FileStorage
{
    public static class Debug
    {
        public static void Log(params string[] text)
        {
        }

        public static void LogError(params string[] text)
        {
        }
    }
}
