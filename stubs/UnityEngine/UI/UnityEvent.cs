// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents whose Invoke calls the listeners added to them, in order; a UnityEvent first
// calls its persistent calls, the methods the editor wires (a prefab file's "m_PersistentCalls": [{"m_Target": reference, "m_MethodName": "Login"}]).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                if (call.m_Target) EngineHost.Call(call.m_Target, call.m_MethodName, null);
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    /// <summary>A method without arguments that the editor wired to an event, on its target object.</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in m_Calls.ToArray()) call(arg0); }
    }
}
