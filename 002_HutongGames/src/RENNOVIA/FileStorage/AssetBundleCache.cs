/*
 * Keeps loaded AssetBundles in memory, keyed by name. Lookups scan the entries one by one,
 * comparing keys with string.Compare, and drop entries whose bundle has become null. Under Unity's
 * overloaded equality, that includes bundles destroyed or unloaded elsewhere.
 */
using System.Collections.Generic;

using UnityEngine;


namespace RENNOVIA.FileStorage
{
    public class AssetBundleCache
    {
        private Dictionary<string, AssetBundle> _cache = new Dictionary<string, AssetBundle>(20);

        public AssetBundleCache() { }

        /// <summary>
        /// Adds the assetbundle to cache.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="assetBundle"></param>
        public void Add(string name, AssetBundle assetBundle)
        {
            // Empty names and null bundles are ignored without notice. Dictionary.Add throws if
            // the name is already present, so each name can be added only once.
            if (string.IsNullOrEmpty(name) || assetBundle == null)
            {
                return;
            }

            _cache.Add(name, assetBundle);
        }

        /// <summary>
        /// Gets AssetBundle from cache. Does not load assetbundle automatically.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AssetBundle Get(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Iterates over a copy so that stale entries can be removed from the dictionary during
            // the loop; entries after a match are not checked.
            foreach (var item in new List<KeyValuePair<string, AssetBundle>>(_cache))
            {
                if (item.Value == null)
                {
                    _cache.Remove(item.Key);
                    continue;
                }

                if (string.Compare(item.Key, name) == 0)
                {
                    return item.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Has AssetBundle in cache? Does not load assetbundle automatically.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Has(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Same scan and pruning as Get, returning whether a live entry with this name exists.
            foreach (var item in new List<KeyValuePair<string, AssetBundle>>(_cache))
            {
                if (item.Value == null)
                {
                    _cache.Remove(item.Key);
                    continue;
                }

                if (string.Compare(item.Key, name) == 0)
                {
                    return true;
                }
            }

            return false;
        }


        ~AssetBundleCache()
        {
            _cache.Clear();
            _cache = null;
        }
    }
}
