// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material and dirty flags; a dirty graphic is rebuilt (OnPopulateMesh into a VertexHelper, mesh and material handed to its CanvasRenderer) when the next frame starts, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only PreRender exists here, where Unity's CanvasUpdate also has Prelayout, Layout,
    /// PostLayout, LatePreRender and MaxUpdateValue for its several rebuild passes.
    /// </summary>
    public enum CanvasUpdate { PreRender = 3 }

    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        private static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private RectTransform m_RectTransform;
        private CanvasRenderer m_CanvasRenderer;
        private Mesh m_Mesh;
        private bool m_VertsDirty;
        private bool m_MaterialDirty;

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null || !ReferenceEquals(m_RectTransform, transform)) m_RectTransform = RectTransform.Of(gameObject, true);
                return m_RectTransform;
            }
        }

        /// <summary>The nearest enabled Canvas on this object or above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultUI;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        /// <summary>
        /// Returns material unchanged here; Unity's Graphic passes it through every
        /// IMaterialModifier on the object, such as a Mask.
        /// </summary>
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return Texture2D.whiteTexture; } }

        /// <summary>
        /// Marks no layout dirty here, unlike Unity, whose SetAllDirty also calls SetLayoutDirty.
        /// </summary>
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.Register(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.Register(this);
        }

        /// <summary>Rebuilds what is dirty: the mesh through OnPopulateMesh, then the material.</summary>
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
            if (m_MaterialDirty) { UpdateMaterial(); m_MaterialDirty = false; }
        }

        protected virtual void UpdateGeometry()
        {
            var r = rectTransform.rect;
            if (r.width >= 0f && r.height >= 0f) OnPopulateMesh(s_VertexHelper);
            else s_VertexHelper.Clear();
            // Each graphic keeps its own mesh here, where Unity fills one static shared mesh, and
            // no IMeshModifier components such as Shadow or Outline change the vertices first.
            if (m_Mesh == null) m_Mesh = new Mesh { name = "Shared UI Mesh" };
            s_VertexHelper.FillMesh(m_Mesh);
            canvasRenderer.SetMesh(m_Mesh);
        }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        /// <summary>The default geometry: one quad over the rect in the graphic's colour, uv 0..1.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.Unregister(this);
            if (m_CanvasRenderer != null) m_CanvasRenderer.Clear();
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (gameObject.activeInHierarchy) SetVerticesDirty();
        }
    }

    /// <summary>
    /// Adds nothing here, where Unity's MaskableGraphic brings stencil masking and rect clipping.
    /// </summary>
    public abstract class MaskableGraphic : Graphic { }

    // The graphics waiting for a rebuild; the engine rebuilds them before it renders, here when the next frame starts.
    internal static class CanvasUpdateRegistry
    {
        private static readonly List<Graphic> s_Dirty = new List<Graphic>();

        static CanvasUpdateRegistry()
        {
            EngineHost.FrameStarting += PerformUpdate;
            EngineHost.Resetting += s_Dirty.Clear;
        }

        internal static void Register(Graphic g) { if (!s_Dirty.Contains(g)) s_Dirty.Add(g); }
        internal static void Unregister(Graphic g) { s_Dirty.Remove(g); }

        private static void PerformUpdate()
        {
            var list = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in list)
            {
                if (g == null || !g.IsActive()) continue;
                try { g.Rebuild(CanvasUpdate.PreRender); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
