// Stand-in for UnityEngine.ScriptableObject: a data object created in code or loaded by Resources.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // In this stub an abstract or non-ScriptableObject type throws, while Unity returns
            // null instead.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Created(so);
            return so;
        }

        internal static void Created(ScriptableObject so)
        {
            EngineHost.Register(so);
            EngineHost.Send(so, "Awake");
            EngineHost.Send(so, "OnEnable");
        }
    }
}
