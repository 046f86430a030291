// Stand-in for UnityEngine.JsonUtility: Unity's JSON rules (public and [SerializeField] fields of [Serializable] types, lists, arrays, enums as numbers) on Newtonsoft.Json; the settings assets made with FullInspector, and FullInspector objects held by other assets, also get their dictionaries, other classes and [SerializeField] properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings unityRules = Settings(false, false), fullInspectorRules = Settings(true, false);
        private static readonly JsonSerializerSettings unityReferences = Settings(false, true), fullInspectorReferences = Settings(true, true);

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(RulesFor(obj.GetType())).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try { return JsonConvert.DeserializeObject(json, type, RulesFor(type)); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, RulesFor(objectToOverwrite.GetType())); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Stand-in only: FromJsonOverwrite that also fills the fields holding Objects, each read by the converter given (prefab files).</summary>
        internal static void FromJsonOverwrite(JToken json, object objectToOverwrite, JsonConverter references)
        {
            var serializer = JsonSerializer.Create(RulesFor(objectToOverwrite.GetType(), true));
            serializer.Converters.Add(references);
            using (var reader = json.CreateReader()) serializer.Populate(reader, objectToOverwrite);
        }

        private static JsonSerializerSettings RulesFor(Type type, bool references = false)
        {
            if (FromFullInspector(type)) return references ? fullInspectorReferences : fullInspectorRules;
            return references ? unityReferences : unityRules;
        }

        private static bool FromFullInspector(Type type)
        {
            for (var t = type; t != null; t = t.BaseType) if (t.Namespace == "FullInspector") return true;
            return false;
        }

        private static JsonSerializerSettings Settings(bool fullInspector, bool references)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new Rules(fullInspector, references),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                DateParseHandling = DateParseHandling.None,
                Culture = CultureInfo.InvariantCulture,
            };
        }

        /// <summary>Which members are written and read: fields (base class first) that are public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
        private sealed class Rules : DefaultContractResolver
        {
            private readonly bool fullInspector, references;

            public Rules(bool fullInspector, bool references)
            {
                this.fullInspector = fullInspector;
                this.references = references;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fullInspector = this.fullInspector || FromFullInspector(objectType);
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(declared))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true, fullInspector) && names.Add(f.Name))
                            members.Add(f);
                    if (!fullInspector) continue;
                    foreach (var p in t.GetProperties(declared))
                        if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(SerializeField), true) && Serializable(p.PropertyType, true, fullInspector) && names.Add(p.Name))
                            members.Add(p);
                }
                return members;
            }

            private bool Serializable(Type t, bool collections, bool fullInspector)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                // Unless the prefab reader's converter is in use, fields holding an Object are
                // skipped entirely, unlike Unity, which writes them as instance ids. With that
                // converter they are read through it.
                if (typeof(Object).IsAssignableFrom(t)) return references;
                if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && (collections || fullInspector) && Serializable(t.GetElementType(), false, fullInspector);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return (collections || fullInspector) && Serializable(t.GetGenericArguments()[0], false, fullInspector);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return fullInspector && t.GetGenericArguments().All(a => Serializable(a, true, fullInspector));
                if (typeof(IEnumerable).IsAssignableFrom(t)) return false;
                if (t.IsValueType && t.Namespace == "UnityEngine") return true;
                return fullInspector || t.IsDefined(typeof(SerializableAttribute), false);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = property.Writable = true;
                property.Ignored = false;
                // Only strings, arrays and lists get an empty value for null. A null field of a
                // [Serializable] class is written as null here, whereas Unity writes an object
                // holding that class's default values.
                if (property.PropertyType == typeof(string) || property.PropertyType.IsArray || typeof(IList).IsAssignableFrom(property.PropertyType))
                    property.ValueProvider = new EmptyForNull(property.ValueProvider, property.PropertyType);
                return property;
            }

            /// <summary>An Object (a component filled from a prefab file) is read field by field, even a Transform, which is enumerable.</summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (objectType.IsValueType || objectType.IsAbstract || objectType.IsInterface) return contract;
                var constructor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                contract.DefaultCreator = constructor != null ? (Func<object>)(() => constructor.Invoke(null)) : () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }
        }

        /// <summary>Unity writes a null string as "" and a null array or list as [].</summary>
        private sealed class EmptyForNull : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                var value = inner.GetValue(target);
                if (value != null) return value;
                if (type == typeof(string)) return "";
                return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
            }
        }
    }
}
