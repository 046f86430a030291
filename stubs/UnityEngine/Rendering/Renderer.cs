// Stand-in for UnityEngine's renderers and MeshFilter: the materials (an instance made on first access of .material, as the engine does), the mesh, and world bounds from the mesh and the transform; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] _materials = new Material[0];
        [SerializeField] private bool _enabled = true;
        private readonly List<Material> instances = new List<Material>();

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Reading .material gives this renderer its own copy of the shared material, once.
        public Material material { get { return Instance(0); } set { sharedMaterial = value; } }

        public Material[] materials
        {
            get { for (var i = 0; i < _materials.Length; i++) Instance(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        private Material Instance(int index)
        {
            if (index >= _materials.Length || _materials[index] == null) return null;
            var m = _materials[index];
            if (instances.Contains(m)) return m;
            m = new Material(m) { name = m.name + " (Instance)" };
            instances.Add(m);
            _materials[index] = m;
            return m;
        }

        // The world-space box around what the renderer shows; a renderer with nothing to show is a point at its position.
        public Bounds bounds
        {
            get
            {
                var mesh = shownMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Geometry.ToWorld(transform, mesh.bounds);
            }
        }

        internal virtual Mesh shownMesh { get { return null; } }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh shownMesh { get { var f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;
        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
        internal override Mesh shownMesh { get { return _sharedMesh; } }
    }

    public class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private Mesh _mesh;
        public Mesh mesh { get { return _mesh; } set { _mesh = value; } }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh _mesh;
        private Mesh instance;

        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

        // Reading .mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (_mesh == null || _mesh == instance) return _mesh;
                var copy = Instantiate(_mesh);
                copy.name = _mesh.name + " Instance";
                return instance = _mesh = copy;
            }
            set { _mesh = value; }
        }
    }

    public class TextMesh : Component { }

    internal static class Geometry
    {
        // The axis-aligned world box around a local box carried by a transform.
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (var i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }
}
