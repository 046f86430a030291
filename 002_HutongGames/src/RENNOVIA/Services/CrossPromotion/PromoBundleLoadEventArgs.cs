/*
 * Immutable event payload for one attempt to load an asset bundle: the bundle name, storage,
 * attempt number, and either the loaded bundle with its download speed or an error message. The
 * constructor chosen fixes the outcome: on success error is empty, and on failure bundle is null
 * and downloadSpeed is empty. A handler can therefore tell the outcome from either field.
 */
using System;
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion {
    public class PromoBundleLoadEventArgs : EventArgs {
        private AssetBundle _bundle;
        private string _bundleName = string.Empty;
        private string _storage = string.Empty;
        private int _attempt = -1;
        private string _downloadSpeed = string.Empty;
        private string _error = string.Empty;


        /// <summary>
        /// Success form: error is forced to empty, so a non-empty error never accompanies a bundle
        /// created this way.
        /// </summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string downloadSpeed, AssetBundle bundle) {
            _bundleName = bundleName;
            _storage = storage;
            _attempt = attempt;
            _downloadSpeed = downloadSpeed;
            _bundle = bundle;
            _error = string.Empty;
        }


        /// <summary>
        /// Failure form: bundle is null and downloadSpeed is empty no matter what the caller had.
        /// </summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string error) {
            _bundleName = bundleName;
            _storage = storage;
            _attempt = attempt;
            _downloadSpeed = string.Empty;
            _bundle = null;
            _error = error;
        }


        public string bundleName {
            get {
                return _bundleName;
            }
        }


        public string storage {
            get {
                return _storage;
            }
        }


        public int attempt {
            get {
                return _attempt;
            }
        }


        public string downloadSpeed {
            get {
                return _downloadSpeed;
            }
        }


        public AssetBundle bundle {
            get {
                return _bundle;
            }
        }


        public string error {
            get {
                return _error;
            }
        }
    }
}
