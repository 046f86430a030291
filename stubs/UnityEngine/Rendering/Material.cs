// Stand-in for UnityEngine.Material and Shader: a shader found by name, knowing the property names its materials (and .mat files) give it;
// named properties (colours and vectors as one value, floats, textures) kept per material, a new material having its shader's at their
// defaults; the global shader keywords; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly List<string> names = new List<string>();
        private static readonly HashSet<string> globalKeywords = new HashSet<string>();

        /// <summary>The names of the properties its materials have been given: a new material of the shader has them.</summary>
        internal readonly HashSet<string> properties = new HashSet<string>();

        private Shader() { }

        // The build's shaders are not here: every name gives a shader of that name, the same object each time.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) { ids[name] = id = names.Count; names.Add(name); }
            return id;
        }

        internal static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : "#" + id; }

        public static void EnableKeyword(string keyword) { globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
    }

    public class Material : Object
    {
        [Serializable]
        internal class Property
        {
            public string name;
            public float number;
            public Vector4 vector;
            public Texture texture;
            public Vector2 offset;
            public Property Copy() { return (Property)MemberwiseClone(); }
        }

        [SerializeField] private Shader _shader;
        [SerializeField] private List<Property> _properties = new List<Property>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException("shader");
            _shader = shader;
            _properties = shader.properties.Select(n => new Property { name = n }).ToList();
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            _shader = source._shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get { return _shader; } set { if (value != null) _shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        // Shaders here have one pass; SetPass only checks the index.
        public int passCount { get { return 1; } }
        public bool SetPass(int pass) { return pass >= 0 && pass < passCount; }

        public bool HasProperty(string name) { return Find(name) != null; }

        // As in the engine, a colour and a vector of one name are one value.
        public void SetColor(string name, Color value) { Get(name).vector = value; }
        public Color GetColor(string name) { var p = Read(name, "color"); return p == null ? Color.clear : (Color)p.vector; }

        public void SetFloat(string name, float value) { Get(name).number = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { var p = Read(name, "float"); return p == null ? 0f : p.number; }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }

        public void SetVector(string name, Vector4 value) { Get(name).vector = value; }
        public Vector4 GetVector(string name) { var p = Read(name, "vector"); return p == null ? Vector4.zero : p.vector; }

        public void SetTexture(string name, Texture value) { Get(name).texture = value; }
        public Texture GetTexture(string name) { var p = Read(name, "texture"); return p == null ? null : p.texture; }

        public void SetTextureOffset(string name, Vector2 value) { Get(name).offset = value; }
        public Vector2 GetTextureOffset(string name) { var p = Read(name, "texture"); return p == null ? Vector2.zero : p.offset; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException("mat");
            _properties = mat._properties.Select(p => p.Copy()).ToList();
        }

        private Property Find(string name) { return _properties.FirstOrDefault(p => p.name == name); }

        private Property Get(string name)
        {
            var p = Find(name);
            if (p == null) _properties.Add(p = new Property { name = name });
            _shader.properties.Add(name);
            return p;
        }

        // A property that no material of its shader was given is one the shader lacks: reading it is an error, as in the engine.
        private Property Read(string name, string kind)
        {
            var p = Find(name);
            if (p == null)
                Debug.LogError("Material '" + this.name + "' with Shader '" + _shader.name + "' doesn't have a " + kind + " property '" + name + "'");
            return p;
        }
    }
}
