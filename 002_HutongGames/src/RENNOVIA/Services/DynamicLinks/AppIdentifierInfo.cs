/*
 * Holds one app's tag and store identifiers and lazily derives its brand, item type and install
 * state. Brand and item type are read from the tag once and cached in non-serialized fields. The
 * install state comes from MgCommonUtils.IsAppInstalled with _googlePackageName and is cached
 * until a forced check.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{

    [Serializable]
    public class AppIdentifierInfo
    {
        public enum ItemType
        {
            Unknown = 0,
            App = 1,
            Bundle = 2
        }

        [SerializeField]
        private string _tag;
        [SerializeField]
        private string _googlePackageName;
        [SerializeField]
        private string _amazonPackageName;
        [SerializeField]
        private string _appleId;
        [NonSerialized]
        private bool _isInstalled;
        [NonSerialized]
        private ItemType _itemType;
        [NonSerialized]
        private bool _firstRequest = true;
        [NonSerialized]
        private CyreDorBrand _brand = CyreDorBrand.PUBLISHER;

        public string tag
        {
            get
            {
                return _tag;
            }
        }

        public CyreDorBrand brand
        {
            get
            {
                // PUBLISHER also means "not yet computed". A non-empty tag always maps by prefix
                // to WOOOW, BELDERO or MAGE, while an empty tag keeps PUBLISHER.
                if (_brand == CyreDorBrand.PUBLISHER && !string.IsNullOrEmpty(_tag))
                {
                    if (_tag.StartsWith("wow", StringComparison.OrdinalIgnoreCase))
                    {
                        _brand = CyreDorBrand.WOOOW;
                    }
                    else if (_tag.StartsWith("beldero", StringComparison.OrdinalIgnoreCase))
                    {
                        _brand = CyreDorBrand.BELDERO;
                    }
                    else
                    {
                        _brand = CyreDorBrand.MAGE;
                    }
                }
                return _brand;
            }
        }

        public string appId
        {
            get
            {
                return _googlePackageName;
            }
        }

        /// <summary>
        /// Both this and appId look only at _googlePackageName.
        /// </summary>
        public bool hasCurrentPlatformEntry
        {
            get
            {
                return !string.IsNullOrEmpty(_googlePackageName);
            }
        }

        public ItemType itemType
        {
            get
            {
                if (_itemType == ItemType.Unknown && !string.IsNullOrEmpty(_tag))
                {
                    string[] fields = _tag.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    // The last dash-separated field must equal bundle exactly, case included:
                    // game-bundle is Bundle, while game-Bundle is App. An empty tag stays Unknown.
                    _itemType = ((fields.Length <= 0 || !(fields[fields.Length - 1] == "bundle")) ? ItemType.App : ItemType.Bundle);
                }
                return _itemType;
            }
        }

        public bool IsInstalled(bool forceCheck)
        {
            // Bundles report false without checking. Otherwise only the first call or a forced one
            // queries, and the cached answer is returned in between.
            if (itemType == ItemType.Bundle)
            {
                return false;
            }
            if (_firstRequest || forceCheck)
            {
                _isInstalled = MgCommonUtils.IsAppInstalled(appId);
                _firstRequest = false;
            }
            return _isInstalled;
        }
    }
}
