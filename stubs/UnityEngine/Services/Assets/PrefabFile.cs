// Stand-in only: a prefab file (<path>.prefab.json under the Resources root, <name>.prefab in a bundle), the tree of GameObjects the editor would save, in JSON:
//   { "name": "View", "active": true, "tag": "Untagged", "layer": 0,              every key optional; the root's name defaults to the file's
//     "position": {"x": 0, "y": 0, "z": 0}, "rotation": {"x": 0, "y": 0, "z": 0}, "scale": {"x": 1, "y": 1, "z": 1},   local; rotation in Euler angles
//     "components": [ { "type": "CloseUIView", "UIViewMode": "InfoView", "UIView": {"path": ""} }, ... ],
//     "children": [ { "name": "Close", ... } ] }
// A component is its class name ("type": the name, or the full name where two share it, searched in the loaded assemblies; an unknown one is
// skipped with the engine's missing-script warning) beside its serialized fields, read as JsonUtility reads them (public and [SerializeField]
// fields, FullInspector's rules for its behaviours; enums by name or number; colours and vectors as {"r","g","b","a"} / {"x","y","z"}), the engine's
// components by this stand-in's fields (BoxCollider _center, _size; AudioSource _clip; Renderer _materials; Graphic m_Color; Text m_Text; ...).
// "RectTransform" takes the Transform's place. A field holding an Object (in a list or array too) takes
//   {"path": "Panel/Close"}                          the object at that path under the root ("" the root): the GameObject, its Transform, or the
//                                                    component of the field's type; with "component": "ClassName" that component (any field type);
//   {"resource": "UI/Sounds/SingleClick"}            the asset at that path where the prefab lies: Resources.Load, or the same bundle's LoadAsset
//                                                    (two prefabs may not name each other so);
//   null                                             none.
// The prefab stays out of the scene (no Awake, no frames); Instantiate clones it in and wakes the clone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabFile
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>Builds the prefab a file holds; load gives the asset at a path where the file lies.</summary>
        internal static GameObject Read(string name, string json, Func<string, Type, Object> load)
        {
            var fields = new List<KeyValuePair<Component, JObject>>();
            var root = Node(JObject.Parse(json), name, null, fields);
            var references = new References(root, load);
            foreach (var component in fields) JsonUtility.FromJsonOverwrite(component.Value, component.Key, references);
            EngineHost.TakeOutOfScene(root);
            return root;
        }

        private static GameObject Node(JObject json, string name, Transform parent, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)json["name"] ?? name) { tag = (string)json["tag"] ?? "Untagged", layer = (int?)json["layer"] ?? 0 };
            go.activeSelf = (bool?)json["active"] ?? true;
            if (parent != null) go.transform.AttachTo(parent);
            foreach (JObject entry in json["components"] ?? new JArray())
            {
                var type = ComponentType((string)entry["type"]);
                if (type == null)
                    Debug.LogWarning("The referenced script (" + entry["type"] + ") on this Behaviour (Game Object '" + go.name + "') is missing!");
                else
                    fields.Add(new KeyValuePair<Component, JObject>(type == typeof(RectTransform) ? RectTransform.Of(go, true) : go.CreateComponent(type), entry));
            }
            go.transform.localPosition = Vector(json["position"], Vector3.zero);
            go.transform.localRotation = Quaternion.Euler(Vector(json["rotation"], Vector3.zero));
            go.transform.localScale = Vector(json["scale"], Vector3.one);
            foreach (JObject child in json["children"] ?? new JArray()) Node(child, "GameObject", go.transform, fields);
            return go;
        }

        private static Vector3 Vector(JToken json, Vector3 absent) { return json == null ? absent : JsonUtility.FromJson<Vector3>(json.ToString()); }

        private static Type ComponentType(string name)
        {
            if (name == null) return null;
            if (componentTypes.TryGetValue(name, out var found)) return found;
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(ScriptableObject.Types).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
            if (found != null) componentTypes[name] = found;
            return found;
        }

        /// <summary>Reads a field that holds an Object: {"path": ...} in the prefab, {"resource": ...} where the prefab lies, or null.</summary>
        private sealed class References : JsonConverter
        {
            private readonly GameObject root;
            private readonly Func<string, Type, Object> load;

            public References(GameObject root, Func<string, Type, Object> load)
            {
                this.root = root;
                this.load = load;
            }

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var json = JToken.Load(reader);
                if (json.Type == JTokenType.Null) return null;
                var resource = (string)json["resource"];
                if (resource != null) return load(resource, objectType);
                var path = (string)json["path"] ?? "";
                var at = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (at == null) throw new InvalidDataException("Prefab " + root.name + " has no object at " + path);
                var component = (string)json["component"];
                if (component != null) return at.gameObject.GetComponent(component);
                return objectType.IsAssignableFrom(typeof(GameObject)) ? at.gameObject : (object)at.gameObject.GetComponent(objectType);
            }
        }
    }
}
