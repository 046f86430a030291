/*
 * Lazily provides one IAdMobClient of type T. The first read of instance either reuses a T already
 * present, logging a warning, or creates a new GameObject carrying T that persists across scene
 * loads. Either way the result is cached in a static field.
 */
using System.Linq;
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public class AdControllerSingleton<T> : MonoBehaviour where T : Component, IAdMobClient, new()
    {
        private static IAdMobClient _instance;
        
        public static IAdMobClient instance => _instance ?? CreateInstance();

        internal static void DestroyInstance()
        {
            if (_instance != null)
            {
                // Clearing the cache after destroying the object means the next read of instance
                // finds or creates a controller again.
                Destroy(((AdvController) _instance).gameObject);
                _instance = null;
            }
        }

        private static IAdMobClient CreateInstance()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so a disabled T already in a
            // scene is reused instead of being duplicated.
            var components = Resources.FindObjectsOfTypeAll<T>();
            var component = components.FirstOrDefault();

            if (component != null)
            {
                Debug.LogWarning("AdvController created not from singleton");
                _instance = component as IAdMobClient;
            }
            else
            {
                var obj = new GameObject {name = "AdvController"};
                _instance = obj.AddComponent<T>() as IAdMobClient;
                DontDestroyOnLoad(obj);
            }

            return _instance;
        }
    }
}
