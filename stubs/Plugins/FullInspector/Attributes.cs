// Stand-in for Full Inspector's inspector attributes: markers that keep their arguments; nothing here draws an inspector.
using System;

namespace FullInspector
{
    /// <summary>Position of the member in the inspector (lower first).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorOrderAttribute : Attribute
    {
        public readonly double Order;
        public InspectorOrderAttribute(double order) { Order = order; }
    }

    /// <summary>Tab the member is listed under; a member may sit in several.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class InspectorCategoryAttribute : Attribute
    {
        public readonly string Category;
        public InspectorCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public readonly string Header;
        public InspectorHeaderAttribute(string header) { Header = header; }
    }

    /// <summary>Space in pixels above the member.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorMarginAttribute : Attribute
    {
        public readonly int Margin;
        public InspectorMarginAttribute(int margin) { Margin = margin; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorCommentAttribute : Attribute
    {
        public readonly CommentType Type;
        public readonly string Comment;
        public InspectorCommentAttribute(string comment) : this(CommentType.None, comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { Type = type; Comment = comment; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorTooltipAttribute : Attribute
    {
        public readonly string Tooltip;
        public InspectorTooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    /// <summary>Shows the member only while the named bool field, property or method is true.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorShowIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorShowIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }

    /// <summary>Hides the member while the named bool field, property or method is true.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorHideIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }

    /// <summary>Label shown instead of the member's name.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public readonly string DisplayName;
        public InspectorNameAttribute(string displayName) { DisplayName = displayName; }
    }

    /// <summary>Numeric slider bounds; a NaN step means continuous.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public readonly float Min, Max, Step;
        public InspectorRangeAttribute(float min, float max, float step = float.NaN) { Min = min; Max = max; Step = step; }
    }

    /// <summary>Collections longer than this are shown a page at a time.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorCollectionPagerAttribute : Attribute
    {
        public readonly int ObjectsPerPage;
        public InspectorCollectionPagerAttribute(int objectsPerPage) { ObjectsPerPage = objectsPerPage; }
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
