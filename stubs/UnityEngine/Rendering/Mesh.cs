// Stand-in for UnityEngine.Mesh: vertex, uv, colour, normal, bone and submesh index data kept in arrays, with bounds and normals computed from them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Triangles exists in this stub, while Unity's MeshTopology also has Quads, Lines,
    /// LineStrip and Points.
    /// </summary>
    public enum MeshTopology { Triangles = 0 }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] private Bounds _bounds;
        [SerializeField] private Vector3[] _vertices = new Vector3[0];
        [SerializeField] private Vector3[] _normals = new Vector3[0];
        [SerializeField] private Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
        [SerializeField] private Color[] _colors = new Color[0];
        [SerializeField] private BoneWeight[] _boneWeights = new BoneWeight[0];
        [SerializeField] private Matrix4x4[] _bindposes = new Matrix4x4[0];
        [SerializeField] private List<int[]> _submeshes = new List<int[]> { new int[0] };
        [SerializeField] private List<MeshTopology> _topologies = new List<MeshTopology> { MeshTopology.Triangles };

        public Mesh() { name = ""; }

        public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

        // The getters hand out copies, as the engine does.
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = PerVertex(value, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = PerVertex(value, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = PerVertex(value, "uv2"); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = PerVertex(value, "colors"); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])_boneWeights.Clone(); } set { _boneWeights = PerVertex(value, "boneWeights"); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])_bindposes.Clone(); } set { _bindposes = Copy(value); } }

        public int subMeshCount
        {
            get { return _submeshes.Count; }
            set
            {
                while (_submeshes.Count > Math.Max(value, 1)) { _submeshes.RemoveAt(_submeshes.Count - 1); _topologies.RemoveAt(_topologies.Count - 1); }
                while (_submeshes.Count < value) { _submeshes.Add(new int[0]); _topologies.Add(MeshTopology.Triangles); }
            }
        }

        // All triangle submeshes one after the other; setting makes a single submesh.
        public int[] triangles
        {
            get { return _submeshes.Where((s, i) => _topologies[i] == MeshTopology.Triangles).SelectMany(s => s).ToArray(); }
            set
            {
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        public int[] GetTriangles(int submesh)
        {
            CheckSubmesh(submesh);
            return _topologies[submesh] == MeshTopology.Triangles ? (int[])_submeshes[submesh].Clone() : new int[0];
        }

        // Setting indices recalculates the bounds, as the engine does.
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            CheckSubmesh(submesh);
            indices = Copy(indices);
            if (topology == MeshTopology.Triangles && indices.Length % 3 != 0)
                throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
            if (indices.Any(i => i < 0 || i >= _vertices.Length))
                throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
            _submeshes[submesh] = indices;
            _topologies[submesh] = topology;
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalised sum of the face normals of the triangles using it.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            foreach (var tris in _submeshes.Where((s, i) => _topologies[i] == MeshTopology.Triangles))
                for (var i = 0; i + 2 < tris.Length; i += 3)
                {
                    var face = Vector3.Cross(_vertices[tris[i + 1]] - _vertices[tris[i]], _vertices[tris[i + 2]] - _vertices[tris[i]]);
                    n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
                }
            for (var i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void Clear() { Clear(true); }

        /// <summary>
        /// This stub ignores keepVertexLayout, while in Unity it decides whether the vertex
        /// attribute layout survives the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _uv2 = new Vector2[0];
            _colors = new Color[0]; _boneWeights = new BoneWeight[0];
            _submeshes = new List<int[]> { new int[0] };
            _topologies = new List<MeshTopology> { MeshTopology.Triangles };
            bounds = new Bounds();
        }

        private void CheckSubmesh(int submesh)
        {
            if (submesh < 0 || submesh >= _submeshes.Count) throw new IndexOutOfRangeException("Submesh index out of bounds: " + submesh);
        }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        private T[] PerVertex<T>(T[] a, string what)
        {
            a = Copy(a);
            if (a.Length != 0 && a.Length != _vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return new T[0];
            }
            return a;
        }
    }
}
