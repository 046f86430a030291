/*
 * Describes one purchasable product as a list of alternative store entries (tiers), one of which
 * is current at a time. Read-only properties such as bundle and priceString always read from the
 * current tier, which defaults to the first one. Ownership is kept per tier, and the product
 * counts as bought if it is free or any tier is bought. UpdateCountryCode can switch the current
 * tier to a bundle named in RemoteSettings. Premium products refuse tier switching and purchase
 * marking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace RENNOVIA.Services.IAP
{
    [System.Serializable]
    public class IAPProduct
    {
        public string productName;
        public IAPProductType _productType;
        public bool CanUnlockAll;
        public bool Free;
        public bool Premium;
        /// <summary>
        /// Alternative store entries for this product. Each constructor creates exactly one, and at
        /// least one must exist because currentTire reads index 0.
        /// </summary>
        public List<IAPBaseProduct> tires;

        // hidden
        private IAPBaseProduct _currentTire;
        private CyreDorCountryCode _countryCode;

        public IAPProduct()
        {
            tires = new List<IAPBaseProduct>(1);
            tires.Add(new IAPBaseProduct("dummy"));
        }

        public IAPProduct(string name, IAPProductType productType, IAPBaseProduct baseProduct)
        {
            this.productName = name;
            this._productType = productType;
            tires = new List<IAPBaseProduct>(1);
            tires.Add(new IAPBaseProduct(baseProduct));
        }

        public IAPProduct(string name, IAPProductType productType, string bundle)
        {
            this.productName = name;
            this._productType = productType;
            tires = new List<IAPBaseProduct>(1);
            tires.Add(new IAPBaseProduct(bundle));
        }

        // properties

        public IAPBaseProduct currentTire
        {
            get
            {
                // Falls back to the first tier until UpdateCurrentTire chooses another. An empty
                // list makes tires[0] throw.
                if (this._currentTire == null && tires != null)
                {
                    this._currentTire = tires[0];
                }
                return this._currentTire;
            }
        }

        public bool isFree { get { return this.Free; } }

        public string priceString { get { return currentTire.priceString; } }

        public string description { get { return currentTire.description; } }

        public string bundle { get { return currentTire.bundle; } }

        public IAPProductType productType { get { return _productType; } }

        public bool isBought
        {
            get
            {
                if (this.isFree) return true;
                bool b = false;
                // Any tier marked bought or active makes the whole product count as bought.
                foreach (var t in tires)
                    b |= t.isBoughtOrActive;
                return b;
            }
        }

        private bool isTabletSize
        {
            get
            {
                return SysUtilsProxy.screenSize >= 6.8f;
            }
        }

        private bool UpdateCurrentTire(string newBundle)
        {
            if (Premium)
            {
                return false;
            }
            // Matches tiers by exact ordinal comparison of bundle strings. It returns false when
            // the bundle is unknown or already current, so callers can tell whether anything
            // changed.
            var newTire = tires.Find((obj) => 0 == string.CompareOrdinal(newBundle, obj.bundle));
            if (newTire != null && newTire != currentTire)
            {
                _currentTire = newTire;
                return true;
            }
            return false;
        }

        public bool UpdateCountryCode(CyreDorCountryCode countryCode)
        {
            if (Premium)
            {
                return false;
            }
            this._countryCode = countryCode;
            // With a single tier there is nothing to choose between. The country code is still
            // stored before returning.
            if (tires.Count == 1)
                return false;

            CyreDorStore storeName = PrjSettings.instance.activePlatformSettings.appStore;
            string newBundle = string.Empty;
            string key = string.Empty;

            newBundle = string.Empty;
            // Country-specific key, built as "<store>_iap_<productName>_<country>". It is tried
            // before the store-wide fallback "<store>_iap_<productName>".
            key = storeName.ToString() + "_iap_" + productName + "_" + _countryCode.ConvertToString();
            if (RemoteSettings.HasKey(key))
            {
                newBundle = RemoteSettings.GetString(key, string.Empty);
                if (!string.IsNullOrEmpty(newBundle))
                {
                    // Returns only when the tier really changes. An empty value, an unknown bundle
                    // or the already-current bundle moves on to the fallback key.
                    if (UpdateCurrentTire(newBundle))
                    {
                        return true;
                    }
                }
            }

            newBundle = string.Empty;
            key = storeName.ToString() + "_iap_" + productName;

            if (RemoteSettings.HasKey(key))
            {
                newBundle = RemoteSettings.GetString(key, string.Empty);
                if (!string.IsNullOrEmpty(newBundle))
                {
                    if (UpdateCurrentTire(newBundle))
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        public List<string> GetAllBundles()
        {
            var list = new List<string>(tires.Count);
            foreach (var t in tires)
            {
                list.Add(t.bundle);
            }
            return list;
        }

        public void CleanData()
        {
            foreach (var t in tires)
            {
                t.CleanData();
            }
        }

        public bool Copy(IAPBaseProduct sourse)
        {
            if (sourse == null || string.IsNullOrEmpty(sourse.bundle))
            {
                return false;
            }
            // Only the tier with a matching bundle is updated. For subscriptions, the last CopyTo
            // flag is set to true, which is the one difference between the two branches.
            IAPBaseProduct dest = tires.Find((obj) => 0 == string.CompareOrdinal(obj.bundle, sourse.bundle));
            if (dest != null)
            {
                if (this._productType == IAPProductType.Subscription)
                {
                    sourse.CopyTo(dest, false, false, true);
                }
                else
                {
                    sourse.CopyTo(dest, false, false, false);
                }
                return true;
            }
            return false;
        }

        public IAPBaseProduct GetBaseProduct(string bundle)
        {
            // Returns null when no tier has the bundle. Callers use this null to tell that the
            // bundle belongs to another product.
            return tires.Find((obj) => 0 == string.CompareOrdinal(obj.bundle, bundle));
        }

        public bool SetBundleAsBought(string bundle)
        {
            if (Premium)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(bundle))
            {
                // Marks only the matching tier, and leaves currentTire unchanged.
                IAPBaseProduct baseProduct = tires.Find((obj) => 0 == string.CompareOrdinal(obj.bundle, bundle));
                if (baseProduct != null)
                {
                    baseProduct.isBoughtOrActive = true;
                    return true;
                }
            }
            return false;
        }
    }
}
