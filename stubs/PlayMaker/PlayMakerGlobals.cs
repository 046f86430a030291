// Stand-in for PlayMaker's PlayMakerGlobals: the asset Resources/PlayMakerGlobals (PlayMakerGlobals.asset.json) that declares the global variables,
// each {"name": "FunnyFoods/FreezeFF", "value": false} in the list of its type: floatVariables, intVariables, boolVariables, stringVariables, and
// gameObjectVariables and objectVariables (these start empty: {"name": "BackgroundSound"}). FsmVariables.GlobalVariables holds what it declares.
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlayMakerGlobals : ScriptableObject
{
    [Serializable]
    public class Global<T>
    {
        public string name;
        public T value;
    }

    public Global<float>[] floatVariables = new Global<float>[0];
    public Global<int>[] intVariables = new Global<int>[0];
    public Global<bool>[] boolVariables = new Global<bool>[0];
    public Global<string>[] stringVariables = new Global<string>[0];
    public Global<GameObject>[] gameObjectVariables = new Global<GameObject>[0];
    public Global<Object>[] objectVariables = new Global<Object>[0];

    /// <summary>The declared globals as new variables holding their start values; none when the project has no such asset.</summary>
    internal static FsmVariables Load()
    {
        var variables = new FsmVariables();
        var asset = Resources.Load<PlayMakerGlobals>("PlayMakerGlobals");
        if (asset == null) return variables;
        foreach (var v in asset.floatVariables) variables.Add(new FsmFloat(v.name) { Value = v.value });
        foreach (var v in asset.intVariables) variables.Add(new FsmInt(v.name) { Value = v.value });
        foreach (var v in asset.boolVariables) variables.Add(new FsmBool(v.name) { Value = v.value });
        foreach (var v in asset.stringVariables) variables.Add(new FsmString(v.name) { Value = v.value });
        foreach (var v in asset.gameObjectVariables) variables.Add(new FsmGameObject(v.name));
        foreach (var v in asset.objectVariables) variables.Add(new FsmObject(v.name));
        return variables;
    }
}
