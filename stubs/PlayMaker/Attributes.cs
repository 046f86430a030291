// Stand-in for PlayMaker's action attributes and enums: editor markers that the runtime ignores, and MouseButton.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Only four categories exist here; PlayMaker's ActionCategory has many more.
    /// </summary>
    public enum ActionCategory { GameObject, Input, Logic, Vector3 }

    public enum UIHint { Variable, Animation, FsmBool, Tag, ScriptComponent, Layer }

    // In Unity's button order, so (int)button is the index Input takes.
    public enum MouseButton { Left }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        /// <summary>
        /// Both constructors drop the argument, while PlayMaker's attribute keeps the category for
        /// its editor to group actions by.
        /// </summary>
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public ActionSectionAttribute(string section) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HelpUrlAttribute : Attribute
    {
        public HelpUrlAttribute(string url) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CompoundArrayAttribute : Attribute
    {
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { }
    }
}
