#define ENABLE_SHADOW

#if UNITY_5_3_OR_NEWER
using UnityEngine;
using UnityEngine.UI;

namespace Beldero.Utils
{
    [ExecuteInEditMode]
    public class RoundRectGraphic : Graphic
    {
        public RoundRect roundRect;

        public RoundRectGraphic shadowObject; // Optional Component
        bool isShadow { get { return RoundRect.Dependent(m_Material); } }

        Material mat;

        RectTransform rtfm;

        Vector2 expand_size = Vector2.zero;
        Rect total_rect = new Rect();

        // ---------------------------------

        protected override void Awake()
        {
            if (roundRect == null)
            {
                roundRect = new RoundRect();
            }
            rtfm = this.rectTransform;
        }


        // ----------------------------------

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            RoundRect.PopulateMesh(vh, rtfm.pivot, rtfm.rect.size, expand_size, total_rect, isShadow ? Color.clear : this.color);
        }

        void UpdateMat()
        {
            if (isShadow)
            {
                return;
            }
            var rect = rtfm.rect;
            var new_size = rect.size;
            roundRect.UpdateMaterial(ref mat, m_Material, ref new_size);
            if (shadowObject)
            {
                shadowObject.m_Material = mat;
                RoundRect.UpdateShadowMaterial(ref shadowObject.mat, mat);
            }
            if (RoundRect.UpdateRect(rect.center, new_size, mat, color, ref expand_size, ref total_rect, shadowObject))
            {
                UpdateGeometry();
            }
            float rad = ObjectUtils.PixelSize(canvas, rtfm).magnitude / Mathf.Sqrt(2);
            mat.SetFloat("_BorderBlur", Mathf.Max(mat.GetFloat("_BorderBlur"), rad));
        }

        // ------------------------------------

        protected override void OnDestroy()
        {
            if (Application.isPlaying)
            {
                if (mat)
                {
                    Destroy(mat);
                }

                if (shadowObject)
                {
                    Destroy(shadowObject.gameObject);
                }
            }
            else
            {
                if (mat)
                {
                    DestroyImmediate(mat);
                }

                if (shadowObject)
                {
                    DestroyImmediate(shadowObject.gameObject);
                }
            }
        }

        void LateUpdate()
        {
#if ENABLE_SHADOW
            if (isShadow)
            {
                return;
            }
            // Update Shadow
            if (shadowObject)
            {
                var stfm = shadowObject.rectTransform;
                RoundRect.UpdateShadowMatrix(rtfm, stfm);

                stfm.pivot = rtfm.pivot;
                stfm.sizeDelta = rtfm.sizeDelta;
                stfm.anchoredPosition = rtfm.anchoredPosition;
                stfm.anchorMin = rtfm.anchorMin;
                stfm.anchorMax = rtfm.anchorMax;
                stfm.offsetMin = rtfm.offsetMin;
                stfm.offsetMax = rtfm.offsetMax;

                shadowObject.expand_size = expand_size;
                shadowObject.total_rect = total_rect;
                shadowObject.m_Material = mat;

                shadowObject.raycastTarget = false;
                shadowObject.UpdateGeometry();
            }
#endif
            Bounds bounds = new Bounds();
            if (roundRect.fitToChildren && ObjectUtils.UpdateBounds(transform, ref bounds, true, false) != 0)
            {
                rtfm.sizeDelta += (Vector2)bounds.size + roundRect.fitMargin * 2 - rtfm.rect.size;
            }
            else
            {
                SetMaterialDirty();
            }
        }

        // -------------------------------------

        public override Material materialForRendering
        {
            get
            {
                if (!mat)
                    UpdateMat();
                return mat;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (!mat)
                    UpdateMat();
                return mat.mainTexture;
            }
        }

        protected override void UpdateMaterial()
        {
            UpdateMat();
            base.UpdateMaterial();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetMaterialDirty();
        }

    }
}
#endif
