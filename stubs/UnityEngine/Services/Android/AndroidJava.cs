// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Android VM here; each call is logged and answers the default value of the type asked for.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJava " + className + Arguments(args));
        }

        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJava " + className + "." + methodName + Arguments(args)); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava " + className + "." + methodName + Arguments(args) + " -> default");
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Debug.Log("AndroidJava " + className + "." + fieldName + " -> default");
            return default(FieldType);
        }

        private static string Arguments(object[] args) { return "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")"; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
