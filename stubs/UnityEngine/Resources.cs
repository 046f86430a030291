// Stand-in for UnityEngine.Resources: the objects in memory; loading by name is added with the asset stand-ins.
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.AllObjects(true).Where(type.IsInstanceOfType).ToArray(); }
    }
}
