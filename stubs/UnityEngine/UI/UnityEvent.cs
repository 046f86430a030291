// Stand-in for UnityEngine.Events: a UnityEvent whose Invoke calls its persistent calls, the methods the editor wires (a prefab file's
// "m_PersistentCalls": [{"m_Target": reference, "m_MethodName": "Login"}]).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                if (call.m_Target) EngineHost.Call(call.m_Target, call.m_MethodName, null);
        }
    }

    /// <summary>A method without arguments that the editor wired to an event, on its target object.</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }
}
