/*
 * Bounds of a scene object as an XY rect plus a z range, either static (fixed once from a Bounds)
 * or non-static (following the object's transform). Non-static bounds remember the initial size,
 * the center's offset from the pivot and the lossy scale. On Refresh they rescale these by the
 * ratio of current to initial lossy scale and place them at the current position, skipping the
 * work when neither position nor scale changed. Overlaps tests a PromoIconBounds against these
 * bounds and reports the overlap area. CreateDeepCopy reuses bounds already measured on one object
 * for another object.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public class PromoObjectBounds : PromoBounds {
        /// <summary>
        /// Static bounds are never recalculated and never stop processing; their rect and z range
        /// are fixed by InitStatic.
        /// </summary>
        private bool _isStatic;
        private Vector3 _baseSize;

        private GameObject _gObj;
        private Transform _transform;
        private Vector3 _baseCenterShift;
        private Vector3 _baseLossyScale;
        private Vector3 _previousScale;
        private Vector3 _previousPosition;

        /// <summary>
        /// Leaves every field at its default, for subclasses that initialise themselves through
        /// InitNonStatic or CreateDeepCopy.
        /// </summary>
        protected PromoObjectBounds() {
        }


        protected PromoObjectBounds(PromoObjectBounds promoBounds, GameObject gObj) {
            // With a null object the bounds stay non-static with no object, so _stopProcessing is
            // true and Refresh and Overlaps do nothing.
            if (gObj == null) {
                return;
            }
            CreateDeepCopy(promoBounds, gObj);
        }


        public PromoObjectBounds(Bounds bounds, GameObject gObj) {
            if (gObj == null) {
                return;
            }
            InitNonStatic(gObj, bounds);
        }


        public PromoObjectBounds(GameObject gObj, bool isStatic, bool includeChildren = false) {
            if (gObj == null) {
                return;
            }

            // Measures either the object alone or the object together with its children, depending
            // on includeChildren.
            var bounds = !includeChildren ? CrossUtils.GetRendBounds(gObj) : CrossUtils.GetBoundsOfObjectGroup(gObj);
            if (isStatic) {
                InitStatic(bounds);
            }
            else {
                InitNonStatic(gObj, bounds);
            }
        }


        public PromoObjectBounds(Bounds bounds) {
            InitStatic(bounds);
        }


        protected override bool _stopProcessing {
            get {
                // Non-static bounds stop once their object is destroyed or is inactive anywhere up
                // its hierarchy.
                return !_isStatic && (_gObj == null || !_gObj.activeInHierarchy);
            }
        }


        public override bool Refresh(bool forceRefresh = false) {
            return RefreshBounds(forceRefresh);
        }


        public void SetCamera(Camera renderCamera) {
            SetRenderCamera(renderCamera);
        }


        public bool Overlaps(PromoIconBounds iconBounds, ref float intersectionArea) {
            if (_stopProcessing) {
                return false;
            }

            //Check Intersection Z
            if (zMin > iconBounds.zMax) {
                return false;
            }

            //Check Intersection X and Y
            var overlaps = rect.Overlaps(iconBounds.rect);
            if (!overlaps) {
                return false;
            }

            var xRight = Mathf.Min(rect.xMax, iconBounds.rect.xMax);
            var xLeft = Mathf.Max(rect.xMin, iconBounds.rect.xMin);
            var yTop = Mathf.Min(rect.yMax, iconBounds.rect.yMax);
            var yBottom = Mathf.Max(rect.yMin, iconBounds.rect.yMin);
            intersectionArea = Mathf.Max(0, xRight - xLeft) * Mathf.Max(0, yTop - yBottom);

            return true;
        }


        /// <summary>
        /// _previousPosition and _previousScale are not copied and stay zero vectors, so the next
        /// Refresh compares the new object's transform against zero rather than against the
        /// source's transform.
        /// </summary>
        protected void CreateDeepCopy(PromoObjectBounds promoBounds, GameObject gObj) {
            _rect = promoBounds._rect;
            zMin = promoBounds.zMin;
            zMax = promoBounds.zMax;
            _isStatic = promoBounds._isStatic;
            _baseSize = promoBounds._baseSize;

            _gObj = gObj;
            _transform = gObj.transform;
            _baseCenterShift = promoBounds._baseCenterShift;
            _baseLossyScale = promoBounds._baseLossyScale;
        }


        protected void InitNonStatic(GameObject gObj, Bounds bounds) {
            _isStatic = false;

            _gObj = gObj;
            _transform = gObj.transform;
            _rect = new Rect();

            _baseSize = bounds.size;
            // Offset from the pivot to the bounds center, taken in world space at init and scaled
            // later with the object.
            _baseCenterShift = bounds.center - _transform.position;
            _baseLossyScale = _transform.lossyScale;

            // Forced so the first calculation runs even when the transform happens to match the
            // zero-initialised cache.
            RefreshBounds(true);
        }


        protected void InitStatic(Bounds bounds) {
            _isStatic = true;

            _rect = new Rect() {
                xMin = bounds.min.x,
                yMin = bounds.min.y,
                size = bounds.size
            };
            zMin = bounds.min.z;
            zMax = bounds.max.z;
        }


        private bool RefreshBounds(bool forceRefresh = false) {
            if (_isStatic || _stopProcessing) {
                return false;
            }

            var position = _transform.position;
            var scale = _transform.lossyScale;
            if (!forceRefresh
                && position == _previousPosition
                && scale == _previousScale) {
                return false;
            }

            _previousPosition = position;
            _previousScale = scale;

            // Worked example: initial lossy scale (2, 2, 2) and current (4, 2, 1) give factor (2,
            // 1, 0.5); a base size of (1, 1, 1) then gives half extents (1, 0.5, 0.25).
            var scaleFactor = new Vector3(scale.x / _baseLossyScale.x, scale.y / _baseLossyScale.y, scale.z / _baseLossyScale.z);
            var halfSize = 0.5f * Vector3.Scale(_baseSize, scaleFactor);
            var centerShift = Vector3.Scale(_baseCenterShift, scaleFactor);

            // Minimum corner equals position plus the scaled center offset minus the half extents;
            // the rect size and zMax use the same center, so they stay symmetric around it.
            var v_min = position + centerShift - halfSize;
            _rect.xMin = v_min.x;
            _rect.yMin = v_min.y;
            _rect.size = 2f * halfSize;
            zMin = v_min.z;
            zMax = position.z + centerShift.z + halfSize.z;
            return true;
        }
    }
}
