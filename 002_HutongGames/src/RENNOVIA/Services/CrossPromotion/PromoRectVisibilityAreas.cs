/*
 * Turns a proportion of a rect's area into two thresholds: the minimum area that must stay visible
 * and the most area that may be overlapped, which always add up to the full area. Refresh must be
 * called with the current area before either is read; until then both are zero.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public class PromoRectVisibilityAreas {
        private float _proportion;

        private float _minVisibleArea;
        private float _maxOverlappedArea;


        public PromoRectVisibilityAreas(float proportion) {
            _proportion = proportion;
        }


        public float minVisibleArea {
            get {
                return _minVisibleArea;
            }
        }


        public float maxOverlappedArea {
            get {
                return _maxOverlappedArea;
            }
        }


        public void Refresh(float fullArea) {
            RefreshAreas(fullArea);
        }


        /// <summary>
        /// Worked example: proportion 0.25 and area 200 give minVisibleArea 50 and
        /// maxOverlappedArea 150.
        /// </summary>
        private void RefreshAreas(float fullArea) {
            _minVisibleArea = _proportion * fullArea;
            _maxOverlappedArea = fullArea - _minVisibleArea;
        }
    }
}
