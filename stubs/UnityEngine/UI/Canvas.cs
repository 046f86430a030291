// Stand-in for UnityEngine.Canvas and CanvasRenderer: the canvas's render mode and camera; the renderer keeps the mesh, materials and texture its graphic hands it, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed partial class CanvasRenderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private Mesh m_Mesh;
        private Texture m_Texture;

        public int materialCount
        {
            get { return m_Materials.Length; }
            set { System.Array.Resize(ref m_Materials, Mathf.Max(0, value)); }
        }

        public void SetMaterial(Material material, int index) { if (index >= 0 && index < m_Materials.Length) m_Materials[index] = material; }
        public void SetTexture(Texture texture) { m_Texture = texture; }
        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }

        /// <summary>Drops the mesh, materials and texture, as when the graphic is disabled.</summary>
        public void Clear()
        {
            m_Mesh = null;
            m_Materials = new Material[0];
            m_Texture = null;
        }
    }
}
