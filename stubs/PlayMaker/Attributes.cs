// Stand-in for PlayMaker's action attributes and enums: editor markers that keep their arguments (the runtime ignores them), and MouseButton.
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { GameObject, Input, Logic, Vector3 }

    public enum UIHint { Variable, Animation, FsmBool, Tag, ScriptComponent, Layer }

    // In Unity's button order, so (int)button is the index Input takes.
    public enum MouseButton { Left }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public string Category { get; private set; }
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHint Hint { get; private set; }
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public string Section { get; private set; }
        public ActionSectionAttribute(string section) { Section = section; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public float MinValue { get; private set; }
        public float MaxValue { get; private set; }
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TitleAttribute : Attribute
    {
        public string Text { get; private set; }
        public TitleAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public Type ObjectType { get; private set; }
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HelpUrlAttribute : Attribute
    {
        public string Url { get; private set; }
        public HelpUrlAttribute(string url) { Url = url; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CompoundArrayAttribute : Attribute
    {
        public string Name { get; private set; }
        public string FirstArrayName { get; private set; }
        public string SecondArrayName { get; private set; }
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { Name = name; FirstArrayName = firstArrayName; SecondArrayName = secondArrayName; }
    }
}
