/*
 * Bounds of a promo icon that also keep area thresholds for switching visibility: one
 * PromoRectVisibilityAreas for becoming visible and one for becoming hidden. Both are recalculated
 * from the rect's XY area whenever the base Refresh actually recomputes the bounds. The
 * hidden-state proportion is stored as 1 minus the value passed in.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public class PromoIconBounds : PromoObjectBounds {
        private float _toVisibleAreaProportion;
        private PromoRectVisibilityAreas _toVisibleStateArea;

        private float _toHiddenAreaProportion;
        private PromoRectVisibilityAreas _toHiddenStateArea;


        public PromoIconBounds(Bounds bounds, GameObject gObj, float toVisibleAreaProportion, float toHiddenAreaProportion) {
            // With a null object the area objects stay null, the base Refresh stops processing,
            // and GetAreaForNewState returns null.
            if (gObj == null) {
                return;
            }

            _toVisibleAreaProportion = toVisibleAreaProportion;
            // For example, 0.3 is stored as 0.7, so the hidden-state area needs 70% of the rect
            // visible and tolerates at most 30% overlapped.
            _toHiddenAreaProportion = 1f - toHiddenAreaProportion;
            _toVisibleStateArea = new PromoRectVisibilityAreas(_toVisibleAreaProportion);
            _toHiddenStateArea = new PromoRectVisibilityAreas(_toHiddenAreaProportion);
            InitNonStatic(gObj, bounds);
        }


        /// <summary>
        /// Proportions are copied already inverted, so they are not inverted again. The new area
        /// objects read zero until a Refresh on the new object recomputes them.
        /// </summary>
        public PromoIconBounds(PromoIconBounds promoBounds, GameObject gObj) {
            if (gObj == null) {
                return;
            }

            _toVisibleAreaProportion = promoBounds._toVisibleAreaProportion;
            _toHiddenAreaProportion = promoBounds._toHiddenAreaProportion;
            _toVisibleStateArea = new PromoRectVisibilityAreas(_toVisibleAreaProportion);
            _toHiddenStateArea = new PromoRectVisibilityAreas(_toHiddenAreaProportion);
            CreateDeepCopy(promoBounds, gObj);
        }


        public override bool Refresh(bool forceRefresh = false) {
            if (!base.Refresh(forceRefresh)) {
                return false;
            }

            // Only the XY rect area counts; the z extent has no effect on the thresholds.
            var fullArea = _rect.width * _rect.height;
            _toVisibleStateArea.Refresh(fullArea);
            _toHiddenStateArea.Refresh(fullArea);

            return true;
        }


        public PromoRectVisibilityAreas GetAreaForNewState(bool toVisible) {
            return toVisible ? _toVisibleStateArea : _toHiddenStateArea;
        }
    }
}
