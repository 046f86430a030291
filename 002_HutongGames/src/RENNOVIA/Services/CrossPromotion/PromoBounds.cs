/*
 * Base for axis-aligned promo bounds made of an XY rect plus a z range, which subclasses keep up
 * to date in Refresh. The bounds can draw themselves as a wireframe box through a DrawPromoBounds
 * component added lazily to the render camera. That camera defaults to Camera.main until a
 * subclass picks one with SetRenderCamera. Subclasses override _stopProcessing to skip drawing
 * once their source is gone.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public abstract class PromoBounds {
        protected Rect _rect;
        private Camera __renderCamera;
        private DrawPromoBounds __drawLinesComp;


        /// <summary>
        /// In the subclasses shown, Refresh returns true only when it recalculated the bounds and
        /// false when nothing changed or processing is stopped.
        /// </summary>
        public abstract bool Refresh(bool forceRefresh = false);


        public Rect rect {
            get {
                return _rect;
            }
        }


        public float zMin {
            get;
            protected set;
        }


        public float zMax {
            get;
            protected set;
        }


        protected virtual bool _stopProcessing {
            get {
                return false;
            }
        }


        private Camera _renderCamera {
            get {
                if (__renderCamera == null) {
                    __renderCamera = Camera.main;
                }
                return __renderCamera;
            }
        }


        private DrawPromoBounds _drawLinesComp {
            get {
                if (__drawLinesComp == null) {
                    __drawLinesComp = CrossUtils.SafeAddComponent<DrawPromoBounds>(_renderCamera.gameObject);
                }
                return __drawLinesComp;
            }
        }


        protected void SetRenderCamera(Camera renderCamera) {
            if (renderCamera != __renderCamera) {
                // Clearing the cached component makes the next draw attach DrawPromoBounds to the
                // new camera rather than the old one.
                __renderCamera = renderCamera;
                __drawLinesComp = null;
            }
        }


        public void DrawBoundingBox(Color color) {
            if (_stopProcessing || _drawLinesComp == null) {
                return;
            }

            var trueMax = _rect.max;
            var trueMin = _rect.min;
            // mixMax holds the top-left corner (xMin, yMax) and minMax the bottom-right corner
            // (xMax, yMin).
            var mixMax = new Vector2(_rect.xMin, _rect.yMax);
            var minMax = new Vector2(_rect.xMax, _rect.yMin);

            var dotP1 = new Vector3(trueMax.x, trueMax.y, zMax);    // max
            var dotP2 = new Vector3(mixMax.x, mixMax.y, zMax);      // xMin yMax
            var dotP3 = new Vector3(mixMax.x, mixMax.y, zMin);      // xMin yMax
            var dotP4 = new Vector3(trueMax.x, trueMax.y, zMin);    // max
            var dotP5 = new Vector3(minMax.x, minMax.y, zMax);      // xMax yMin
            var dotP6 = new Vector3(trueMin.x, trueMin.y, zMax);    // min
            var dotP7 = new Vector3(trueMin.x, trueMin.y, zMin);    // min
            var dotP8 = new Vector3(minMax.x, minMax.y, zMin);      // xMax yMin

            // Indices 0 to 3 walk around the yMin face and 4 to 7 the yMax face in the same order,
            // so dots[i] and dots[i + 4] differ only in y.
            var dots = new Vector3[] { dotP5, dotP6, dotP7, dotP8, dotP1, dotP2, dotP3, dotP4 };
            var lines = new System.Collections.Generic.List<Vector3[]>();
            // Each pass adds a face edge, a vertical edge and another face edge. For i = 0 it adds
            // 0-1, 0-4 and 0-3; for i = 1 it adds 2-3, 1-5 and 2-1; for i = 2 it adds 4-5, 2-6 and
            // 4-7; for i = 3 it adds 6-7, 3-7 and 6-5. That gives all 12 box edges, each once.
            for (int i = 0; i < 4; ++i) {
                lines.Add(new Vector3[] { dots[2 * i], dots[2 * i + 1] });
                lines.Add(new Vector3[] { dots[i], dots[i + 4] });
                lines.Add(new Vector3[] { dots[2 * i], dots[2 * i + 3 - 4 * (i % 2)] });
            }

            // The list is copied into a [12, 2] array of start and end points, the form
            // SetParameters takes.
            var linesArr = new Vector3[lines.Count, 2];
            for (int i = 0; i < lines.Count; ++i) {
                linesArr[i, 0] = lines[i][0];
                linesArr[i, 1] = lines[i][1];
            }

            _drawLinesComp.SetParameters(linesArr, color);
        }
    }
}
