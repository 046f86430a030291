/*
 * Event payload pairing a tag string with a GameObject, both set only at construction.
 */
using System;
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion {
    public class PromoItemEventArgs : EventArgs {
        public PromoItemEventArgs(string tagValue, GameObject gameObjectValue) {
            tag = tagValue;
            gameObject = gameObjectValue;
        }

        public string tag {
            get;
            private set;
        }

        public GameObject gameObject {
            get;
            private set;
        }
    }
}
