/*
 * Serializable record of one store product, keyed by its bundle string. Only bundle and
 * isBoughtOrActive are serialized; price, texts and transaction fields exist only at runtime. The
 * two copy methods move the same fields in opposite directions. Both can refuse a bundle mismatch,
 * overwrite the bundle, and either replace the bought flag or merge it with OR.
 */
using UnityEngine;
using System;

namespace RENNOVIA.Services.IAP
{
    [Serializable]
    public class IAPBaseProduct
    {
        public string bundle = string.Empty;

        /// <summary>
        /// NonSerialized fields are skipped by Unity serialization, so they are empty again after
        /// loading and must be filled from store data each run.
        /// </summary>
        [NonSerialized, HideInInspector]
        public string priceString = string.Empty;

        [NonSerialized, HideInInspector]
        public string description = string.Empty;

        [NonSerialized, HideInInspector]
        public string title = string.Empty;

        /// <summary>
        /// Hidden from the Inspector but still serialized, so a purchase flag persists with the
        /// object.
        /// </summary>
        [HideInInspector]
        public bool isBoughtOrActive = false;

        /// <summary>
        /// Starts as null, but CleanData sets it and the other transaction fields to empty strings,
        /// so code reading them may see either value.
        /// </summary>
        [NonSerialized, HideInInspector]
        public string autoRenewing = null;

        [NonSerialized, HideInInspector]
        public string orderId = null;

        [NonSerialized, HideInInspector]
        public string purchaseTime = null;

        [NonSerialized, HideInInspector]
        public string transactionID = null;

        /// <summary>
        /// A null or empty argument becomes "dummy", so this constructor never leaves bundle empty.
        /// </summary>
        public IAPBaseProduct( string bundle = "dummy")
        {
            this.bundle = !string.IsNullOrEmpty(bundle) ? bundle : "dummy";

        }

        /// <summary>
        /// Copies every field, including bundle and the bought flag. A null source throws
        /// NullReferenceException.
        /// </summary>
        public IAPBaseProduct(IAPBaseProduct source)
        {
            this.bundle = source.bundle;

            this.isBoughtOrActive = source.isBoughtOrActive;
            this.priceString = source.priceString;

            this.description = source.description;
            this.title = source.title;

            this.autoRenewing = source.autoRenewing;

            this.orderId = source.orderId;
            this.purchaseTime = source.purchaseTime;
            this.transactionID = source.transactionID;

        }

        /// <summary>
        /// Leaves bundle untouched, so the product keeps its identity while all purchase and store
        /// data is reset.
        /// </summary>
        public void CleanData()
        {
            this.isBoughtOrActive = false;

            this.priceString = string.Empty;
            this.description = string.Empty;
            this.title = string.Empty;
            this.autoRenewing = string.Empty;
            this.orderId = string.Empty;
            this.purchaseTime = string.Empty;
            this.transactionID = string.Empty;

        }

        /// <summary>
        /// Copies from this to <paramref name="destination"/>
        /// </summary>
        public bool CopyTo(IAPBaseProduct destination, bool checkBundle = true, bool replayceBundle = false, bool overrideIsBought = false)
        {
            // The comparison is ordinal and case-sensitive. For example, "gold" against "Gold"
            // returns false and copies nothing.
            if (checkBundle && string.CompareOrdinal(this.bundle, destination.bundle) != 0)
                return false;

            if (replayceBundle)
                destination.bundle = this.bundle;

            // For example, with destination true and source false, the merge keeps true while
            // override sets false. A merge can therefore only turn the flag on.
            if (overrideIsBought)
                destination.isBoughtOrActive = this.isBoughtOrActive;
            else
                destination.isBoughtOrActive |= this.isBoughtOrActive;

            destination.priceString = this.priceString;
            destination.description = this.description;
            destination.title = this.title;
            destination.autoRenewing = this.autoRenewing;
            destination.orderId = this.orderId;
            destination.purchaseTime = this.purchaseTime;
            destination.transactionID = this.transactionID;

            return true;
        }

        /// <summary>
        /// Copies data from <paramref name="source"/> to this.
        /// </summary>
        public bool CopyDataFrom(IAPBaseProduct source, bool checkBundle = true, bool replayceBundle = false, bool overrideIsBought = false)
        {
            // Mirror of CopyTo with the roles reversed. The same bundle check and bought-flag
            // rules apply, with this object as the destination.
            if (checkBundle && string.CompareOrdinal(source.bundle, this.bundle) != 0)
                return false;

            if (replayceBundle)
                this.bundle = source.bundle;

            if (overrideIsBought)
                this.isBoughtOrActive = source.isBoughtOrActive;
            else
                this.isBoughtOrActive |= source.isBoughtOrActive;

            this.priceString = source.priceString;
            this.description = source.description;
            this.title = source.title;
            this.autoRenewing = source.autoRenewing;
            this.orderId = source.orderId;
            this.purchaseTime = source.purchaseTime;
            this.transactionID = source.transactionID;

            return true;
        }

        /// <summary>
        /// Builds one "name:value;" line per field, so null transaction fields appear with nothing
        /// after the colon.
        /// </summary>
        public override string ToString()
        {
            string msg = string.Empty;

            msg = msg + "bundle: " + bundle + ";\n";
            msg = msg + "isBoughtOrActive:" + isBoughtOrActive + ";\n";
            msg = msg + "priceString:" + priceString + ";\n";
            msg = msg + "description:" + description + ";\n";
            msg = msg + "title:" + title + ";\n";
            msg = msg + "autoRenewing:" + autoRenewing + ";\n";
            msg = msg + "orderId:" + orderId + ";\n";
            msg = msg + "purchaseTime:" + purchaseTime + ";\n";
            msg = msg + "transactionID:" + transactionID + ";\n";


            return msg;
        }

    }



} // namespace RENNOVIA.Services.IAP
