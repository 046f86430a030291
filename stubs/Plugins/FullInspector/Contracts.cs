// Stand-in for the Full Inspector / Full Serializer types that the first commit's interface slices name in their signatures; no first-commit code makes or reads them.
namespace FullInspector
{
    /// <summary>Reference to a Unity object that inspector metadata is kept for (fiIPersistentMetadataProvider, fiIGraphMetadataStorage).</summary>
    public class fiUnityObjectReference { }

    /// <summary>Tree of editor metadata of an inspected object graph (fiGraphMetadataChild).</summary>
    public class fiGraphMetadata { }

    /// <summary>A field or property the inspector shows (IInspectedMemberFilter).</summary>
    public class InspectedProperty { }

    /// <summary>A method the inspector shows as a button (IInspectedMemberFilter).</summary>
    public class InspectedMethod { }

    /// <summary>Editor built by the toolkit for a type (tkCustomEditor).</summary>
    public class tkControlEditor { }
}

namespace FullSerializer
{
    /// <summary>Shape of a type that an ahead-of-time converter was generated for (fsIAotConverter).</summary>
    public struct fsAotVersionInfo { }
}
