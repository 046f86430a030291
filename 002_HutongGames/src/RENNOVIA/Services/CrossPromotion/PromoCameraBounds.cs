/*
 * Tracks the visible world region of an orthographic camera as a rect plus a z range, shrunk by
 * configurable margins, and tests icon bounds against it. RefreshBounds caches the camera
 * position, orthographic size and clip planes, and recomputes only when one of them changed or a
 * refresh is forced. SetMargins forces a refresh when any margin changes. Contains requires the
 * icon's z range to lie strictly inside the camera's and the rects to overlap, and reports the
 * overlap area by ref.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public class PromoCameraBounds : PromoBounds {
        private Camera _camera;
        private Transform _transform;

        private float _leftMargin;
        private float _rightMargin;
        private float _bottomMargin;
        private float _topMargin;
        private float _zMinMargin;
        /// <summary>
        /// Applied with opposite signs in RefreshBounds: the zMin margin is added to zMin and the
        /// zMax margin is subtracted from zMax, so positive values narrow the range from both ends.
        /// </summary>
        private float _zMaxMargin;

        private float _prevOrthoSize;
        private Vector3 _previousPosition;
        private float _prevNearClipPlane;
        private float _prevFarClipPlane;


        public PromoCameraBounds(Camera camera) {
            _camera = camera;
            _transform = camera.transform;
            _rect = new Rect();

            // Binding the render camera here makes DrawBoundingBox draw on this camera instead of
            // Camera.main.
            SetRenderCamera(camera);

            // Forced because the cached previous values start at zero and could equal a camera at
            // the origin, which would otherwise skip the first calculation.
            RefreshBounds(true);
        }


        protected override bool _stopProcessing {
            get {
                return _camera == null;
            }
        }


        public override bool Refresh(bool forceRefresh = false) {
            return RefreshBounds(forceRefresh);
        }


        public void SetMargins(float leftMargin, float rightMargin, float bottomMargin, float topMargin, float zMinMargin = 0f, float zMaxMargin = 0f) {
            var update = false;

            // Mathf.Approximately treats tiny differences as equal, so such changes neither store
            // the new value nor trigger a refresh.
            if (!Mathf.Approximately(leftMargin, _leftMargin)) {
                _leftMargin = leftMargin;
                update = true;
            }
            if (!Mathf.Approximately(rightMargin, _rightMargin)) {
                _rightMargin = rightMargin;
                update = true;
            }
            if (!Mathf.Approximately(bottomMargin, _bottomMargin)) {
                _bottomMargin = bottomMargin;
                update = true;
            }
            if (!Mathf.Approximately(topMargin, _topMargin)) {
                _topMargin = topMargin;
                update = true;
            }
            if (!Mathf.Approximately(zMinMargin, _zMinMargin)) {
                _zMinMargin = zMinMargin;
                update = true;
            }
            if (!Mathf.Approximately(zMaxMargin, _zMaxMargin)) {
                _zMaxMargin = zMaxMargin;
                update = true;
            }
            if (update) {
                Refresh(true);
            }
        }


        public bool Contains(PromoIconBounds iconBounds, ref float intersectionArea) {
            if (_stopProcessing) {
                return false;
            }

            //Check Intersection Z
            if (zMax <= iconBounds.zMax || zMin >= iconBounds.zMin) {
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
            // Overlap width times height. Camera x 0 to 10 and y 0 to 6 against icon x 8 to 12 and
            // y 4 to 8 gives 2 times 2 = 4. On any false return, intersectionArea is left
            // unchanged.
            intersectionArea = Mathf.Max(0, xRight - xLeft) * Mathf.Max(0, yTop - yBottom);

            return true;
        }


        private bool RefreshBounds(bool forceRefresh = false) {
            if (_stopProcessing) {
                return false;
            }
            var position = _transform.position;
            if (!forceRefresh
                && position == _previousPosition
                && Mathf.Approximately(_prevOrthoSize, _camera.orthographicSize)
                && Mathf.Approximately(_prevNearClipPlane, _camera.nearClipPlane)
                && Mathf.Approximately(_prevFarClipPlane, _camera.farClipPlane)) {
                return false;
            }

            _previousPosition = position;
            _prevOrthoSize = _camera.orthographicSize;
            _prevNearClipPlane = _camera.nearClipPlane;
            _prevFarClipPlane = _camera.farClipPlane;

            // Orthographic size is half the view height, and half the width is that times aspect.
            // Size 5 with aspect 2 gives half extents (10, 5).
            var halfRectSize = new Vector2(_camera.orthographicSize * _camera.aspect, _camera.orthographicSize);

            // Worked example: position (0, 0), half extents (10, 5), left 1, right 2, bottom 0,
            // top 1 gives xMin -9, yMin -5 and size (17, 9), so xMax = 8 and yMax = 4. Setting
            // size after xMin and yMin keeps the minimum corner fixed.
            _rect.xMin = position.x + _leftMargin - halfRectSize.x;
            _rect.yMin = position.y + _bottomMargin - halfRectSize.y;
            _rect.size = 2f * halfRectSize - new Vector2(_leftMargin + _rightMargin, _topMargin + _bottomMargin);

            // zMin sits at the near plane plus a fixed offset of 1.5 and the zMin margin; zMax is
            // the far plane less the zMax margin.
            zMin = position.z + _zMinMargin + _camera.nearClipPlane + 1.5f;
            zMax = position.z - _zMaxMargin + _camera.farClipPlane;
            return true;
        }
    }
}
