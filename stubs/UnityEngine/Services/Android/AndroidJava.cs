// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Android VM here. A Java class that has a stand-in
// (a C# class whose full name is the Java class name, such as com.unity3d.player.UnityPlayer below, found in the game's
// load context) answers the static calls and fields through it; any other class is logged and answers the default value
// of the type asked for.
using System;
using System.Linq;
using System.Runtime.Loader;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        private readonly Type standIn;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            standIn = AssemblyLoadContext.GetLoadContext(typeof(AndroidJavaObject).Assembly).Assemblies
                .Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            Debug.Log("AndroidJava " + className + Arguments(args) + (standIn == null ? " (no such class here)" : ""));
        }

        public void CallStatic(string methodName, params object[] args) { CallStatic<object>(methodName, args); }

        /// <summary>A method the stand-in lacks throws, as a missing Java method does.</summary>
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava " + className + "." + methodName + Arguments(args));
            if (standIn == null) return default(ReturnType);
            var method = standIn.GetMethod(methodName) ?? throw new MissingMethodException(className, methodName);
            return (ReturnType)method.Invoke(null, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (standIn == null)
            {
                Debug.Log("AndroidJava " + className + "." + fieldName + " -> default");
                return default(FieldType);
            }
            var field = standIn.GetField(fieldName) ?? throw new MissingFieldException(className, fieldName);
            return (FieldType)field.GetValue(null);
        }

        private static string Arguments(object[] args) { return "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")"; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace com.unity3d.player
{
    /// <summary>Unity's player on Android: the activity that the game hands to the plug-ins.</summary>
    public static class UnityPlayer
    {
        public static readonly UnityEngine.AndroidJavaObject currentActivity = new UnityEngine.AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
    }
}
