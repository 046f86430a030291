// Stand-in for ScriptableObject.CreateInstance(string): the ScriptableObject class of that name, found among the loaded assemblies, created as by type.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class ScriptableObject
    {
        public static ScriptableObject CreateInstance(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .FirstOrDefault(t => (t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
            if (type != null) return CreateInstance(type);
            Debug.LogWarning("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        internal static Type[] Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
