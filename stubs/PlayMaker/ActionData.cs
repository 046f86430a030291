// Stand-in for PlayMaker's loading of actions: fills null variables as loading does, binds named variables to the FSM's (or global) ones, copies actions.
using System;
using System.Reflection;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
    internal static class ActionData
    {
        internal static void Prepare(FsmStateAction action, Fsm fsm) { Fields(action, action, fsm, null); }

        internal static FsmStateAction Copy(FsmStateAction action, Fsm fsm, Func<Object, Object> map)
        {
            var copy = (FsmStateAction)Activator.CreateInstance(action.GetType(), true);
            copy.Enabled = action.Enabled;
            Fields(action, copy, fsm, map);
            return copy;
        }

        // map null: in place; otherwise target is a new object and values are copied, object references passed through map.
        private static void Fields(object source, object target, Fsm fsm, Func<Object, Object> map)
        {
            foreach (var f in source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsInitOnly && !f.IsDefined(typeof(System.NonSerializedAttribute), false)) f.SetValue(target, Value(f.GetValue(source), f.FieldType, fsm, map));
        }

        private static object Value(object value, Type type, Fsm fsm, Func<Object, Object> map)
        {
            if (value == null)
            {
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return IsVariable(type) && !type.IsAbstract ? Value(Activator.CreateInstance(type), type, fsm, null) : null;
            }
            if (value is NamedVariable v)
            {
                var bound = string.IsNullOrEmpty(v.Name) ? null
                    : fsm.Variables.Find(v.Name, v.GetType()) ?? FsmVariables.GlobalVariables.Find(v.Name, v.GetType());
                return bound ?? (map == null ? v : v.Copy(map));
            }
            if (value is FsmOwnerDefault od)
            {
                var result = map == null ? od : new FsmOwnerDefault { OwnerOption = od.OwnerOption };
                result.GameObject = (FsmGameObject)Value(od.GameObject, typeof(FsmGameObject), fsm, map);
                return result;
            }
            if (value is Array array)
            {
                var elementType = array.GetType().GetElementType();
                if (map == null && !IsVariable(elementType) && !IsPlain(elementType)) return array;
                var result = map == null ? array : Array.CreateInstance(elementType, array.Length);
                for (var i = 0; i < array.Length; i++) result.SetValue(Value(array.GetValue(i), elementType, fsm, map), i);
                return result;
            }
            if (value is Object o) return map == null ? o : map(o);
            if (value is FsmEventTarget || IsPlain(value.GetType()))
            {
                var result = map == null ? value : Activator.CreateInstance(value.GetType(), true);
                Fields(value, result, fsm, map);
                return result;
            }
            return value;
        }

        // The types that a loaded action never holds as null.
        private static bool IsVariable(Type t)
        {
            return typeof(NamedVariable).IsAssignableFrom(t) || t == typeof(FsmOwnerDefault) || t == typeof(FsmEventTarget);
        }

        // Plain data classes that actions keep in fields (e.g. a string/event pair): their variables are bound and copied too.
        private static bool IsPlain(Type t)
        {
            return t.IsClass && t.Namespace == "HutongGames.PlayMaker.Actions" && !typeof(FsmStateAction).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null;
        }
    }
}
