// Stand-in for PlayMaker's FsmVariables: the named variables of one FSM, and the global ones shared by all FSMs, declared in the PlayMakerGlobals asset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        private static FsmVariables globals;
        private readonly List<NamedVariable> variables = new List<NamedVariable>();

        static FsmVariables() { EngineHost.Resetting += () => globals = null; }

        /// <summary>Read from the PlayMakerGlobals asset on first use, as PlayMaker does, and again on first use after a reset.</summary>
        public static FsmVariables GlobalVariables { get { return globals ?? (globals = PlayMakerGlobals.Load()); } }

        /// <summary>Stand-in only: adds a named variable (the host's way to declare what the editor would) and returns it.</summary>
        public T Add<T>(T variable) where T : NamedVariable
        {
            variables.Add(variable);
            return variable;
        }

        internal IEnumerable<NamedVariable> All { get { return variables; } }

        public FsmFloat[] FloatVariables { get { return Of<FsmFloat>(); } set { Replace(value); } }
        public FsmInt[] IntVariables { get { return Of<FsmInt>(); } set { Replace(value); } }
        public FsmString[] StringVariables { get { return Of<FsmString>(); } set { Replace(value); } }

        public FsmFloat FindFsmFloat(string name) { return Find<FsmFloat>(name); }
        public FsmInt FindFsmInt(string name) { return Find<FsmInt>(name); }
        public FsmString FindFsmString(string name) { return Find<FsmString>(name); }
        public FsmGameObject FindFsmGameObject(string name) { return Find<FsmGameObject>(name); }

        // As in PlayMaker, a variable that does not exist comes back as a new one with that name, held by nobody.
        public FsmFloat GetFsmFloat(string name) { return Find<FsmFloat>(name) ?? new FsmFloat(name); }
        public FsmInt GetFsmInt(string name) { return Find<FsmInt>(name) ?? new FsmInt(name); }
        public FsmBool GetFsmBool(string name) { return Find<FsmBool>(name) ?? new FsmBool(name); }
        public FsmString GetFsmString(string name) { return Find<FsmString>(name) ?? new FsmString(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Find<FsmGameObject>(name) ?? new FsmGameObject(name); }
        public FsmObject GetFsmObject(string name) { return Find<FsmObject>(name) ?? new FsmObject(name); }

        /// <summary>Copies the values of the source's variables into the same-named variables of the same type here.</summary>
        public void ApplyVariableValues(FsmVariables source)
        {
            if (source == null) return;
            foreach (var v in source.variables.ToArray())
            {
                var target = Find(v.Name, v.GetType());
                if (target != null && target != v) target.RawValue = v.RawValue;
            }
        }

        internal NamedVariable Find(string name, Type type)
        {
            return variables.FirstOrDefault(v => v != null && v.Name == name && v.GetType() == type);
        }

        private T Find<T>(string name) where T : NamedVariable { return (T)Find(name, typeof(T)); }
        private T[] Of<T>() where T : NamedVariable { return variables.OfType<T>().ToArray(); }

        private void Replace<T>(T[] values) where T : NamedVariable
        {
            variables.RemoveAll(v => v is T);
            if (values != null) variables.AddRange(values.Where(v => v != null));
        }
    }
}
