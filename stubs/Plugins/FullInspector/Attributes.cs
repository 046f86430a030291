// Stand-in for Full Inspector's inspector attributes: markers; nothing here draws an inspector.
using System;

namespace FullInspector
{
    /// <summary>Position of the member in the inspector (lower first).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorOrderAttribute : Attribute
    {
        public InspectorOrderAttribute(double order) { }
    }

    /// <summary>Tab the member is listed under; a member may sit in several.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class InspectorCategoryAttribute : Attribute
    {
        public InspectorCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public InspectorHeaderAttribute(string header) { }
    }

    /// <summary>Space in pixels above the member.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorMarginAttribute : Attribute
    {
        public InspectorMarginAttribute(int margin) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorCommentAttribute : Attribute
    {
        public InspectorCommentAttribute(string comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorTooltipAttribute : Attribute
    {
        public InspectorTooltipAttribute(string tooltip) { }
    }

    /// <summary>Shows the member only while the named bool field, property or method is true.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorShowIfAttribute : Attribute
    {
        public InspectorShowIfAttribute(string conditionalMemberName) { }
    }

    /// <summary>Hides the member while the named bool field, property or method is true.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public InspectorHideIfAttribute(string conditionalMemberName) { }
    }

    /// <summary>Label shown instead of the member's name.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public InspectorNameAttribute(string displayName) { }
    }

    /// <summary>Numeric slider bounds; a NaN step means continuous.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public InspectorRangeAttribute(float min, float max, float step = float.NaN) { }
    }

    /// <summary>Collections longer than this are shown a page at a time.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorCollectionPagerAttribute : Attribute
    {
        public InspectorCollectionPagerAttribute(int objectsPerPage) { }
    }

    /// <summary>Hides the member's own editor (its serialized backing store stays serialized).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorHidePrimaryAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorDividerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorIndentAttribute : Attribute { }

    /// <summary>Shows a parameterless method as a button that calls it.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InspectorButtonAttribute : Attribute { }

    /// <summary>Shows the member read-only.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorDisabledAttribute : Attribute { }

    /// <summary>Shows a member in the inspector without making it serialized.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ShowInInspectorAttribute : Attribute { }

    /// <summary>Keeps a public member out of Full Inspector's serialization.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class NotSerializedAttribute : Attribute { }
}
