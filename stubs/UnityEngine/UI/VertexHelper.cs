// Stand-in for UnityEngine.UI.VertexHelper and UIVertex: the vertices and triangles a graphic builds in OnPopulateMesh, filled into a Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<Color32> m_Colors = new List<Color32>();
        private readonly List<Vector4> m_Uv0S = new List<Vector4>();
        private readonly List<Vector4> m_Uv1S = new List<Vector4>();
        private readonly List<int> m_Indices = new List<int>();


        public void Clear()
        {
            m_Positions.Clear(); m_Colors.Clear(); m_Uv0S.Clear(); m_Uv1S.Clear(); m_Indices.Clear();
        }

        private void Add(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0S.Add(uv0);
            m_Uv1S.Add(uv1);
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) { Add(position, color, uv0, Vector4.zero); }
        public void AddVert(UIVertex v) { Add(v.position, v.color, v.uv0, v.uv1); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Replaces the mesh's geometry with the vertices (positions, colours, uv, uv2) and triangles held here.</summary>
        public void FillMesh(Mesh mesh)
        {
            if (m_Positions.Count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
            var n = m_Positions.Count;
            var colors = new Color[n];
            // uv and uv2 keep only x and y of each stored Vector4, and no normals or tangents are
            // written, whereas Unity's FillMesh sets all four uv components and both of those.
            var uv = new Vector2[n];
            var uv2 = new Vector2[n];
            for (var i = 0; i < n; i++) { colors[i] = m_Colors[i]; uv[i] = m_Uv0S[i]; uv2[i] = m_Uv1S[i]; }
            mesh.triangles = new int[0];
            mesh.vertices = m_Positions.ToArray();
            mesh.colors = colors;
            mesh.uv = uv;
            mesh.uv2 = uv2;
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
    }
}
