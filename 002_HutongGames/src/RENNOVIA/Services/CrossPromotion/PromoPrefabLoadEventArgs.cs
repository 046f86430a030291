/*
 * Immutable event payload reporting a prefab load from a named bundle: a completed flag and the
 * prefab. Both values are fixed at construction.
 */
using System;
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion {
    public class PromoPrefabLoadEventArgs : EventArgs {
        private bool _completed;
        private GameObject _prefab;
        private string _bundleName = string.Empty;


        /// <summary>
        /// completed and prefab are stored independently; nothing here ties a null prefab to
        /// completed being false.
        /// </summary>
        public PromoPrefabLoadEventArgs(string bundleName, bool completed, GameObject prefab) {
            _bundleName = bundleName;
            _completed = completed;
            _prefab = prefab;
        }


        public string bundleName {
            get {
                return _bundleName;
            }
        }

        public bool completed {
            get {
                return _completed;
            }
        }

        public GameObject prefab {
            get {
                return _prefab;
            }
        }
    }
}
