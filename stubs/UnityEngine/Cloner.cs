// Stand-in for the engine's Instantiate: copies a hierarchy with its components' serialized fields, references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, null, map);
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopySerialized(pair.Key, pair.Value, map);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            if (clone.activeInHierarchy) EngineHost.Activate(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            go.activeSelf = original.activeSelf;
            map[original] = go;
            if (original.transform is RectTransform rect)
            {
                var copy = go.UseRectTransform((RectTransform)go.CreateComponent(typeof(RectTransform)));
                foreach (var f in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(rect));
            }
            map[original.transform] = go.transform;
            if (parent != null) go.transform.AttachTo(parent);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (var c in original.components)
                if (!(c is Transform)) map[c] = go.CreateComponent(c.GetType());
            foreach (Transform child in original.transform) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static void CopySerialized(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            // Structs without [Serializable] are copied whole here, though Unity does not
            // serialize them.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Unity serializes no dictionaries, so its clone keeps the value the field got at
            // construction; here the entries are copied.
            if (value is IDictionary dictionary && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dictionary) copy.Add(CopyValue(e.Key, map), CopyValue(e.Value, map));
                return copy;
            }
            // Other classes without [Serializable], and delegates, are shared with the original
            // here; Unity leaves such fields in the clone as construction set them.
            if (!type.IsDefined(typeof(SerializableAttribute), false) || value is Delegate) return value;
            var inner = Activator.CreateInstance(type, true);
            CopySerialized(value, inner, map);
            return inner;
        }
    }
}
