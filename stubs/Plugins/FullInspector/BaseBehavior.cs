// Stand-in for Full Inspector's base classes: the MonoBehaviour, ScriptableObject and plain-object bases the game derives from.
using UnityEngine;

namespace FullInspector
{
    /// <summary>
    /// MonoBehaviour whose members Unity cannot serialize (dictionaries, properties) Full Inspector serializes
    /// with TSerializer and restores in Awake, before the subclass's own Awake reads them.
    /// </summary>
    public class BaseBehavior<TSerializer> : MonoBehaviour
    {
        /// <summary>
        /// Full Inspector restores here the state it saved into the scene or prefab. Here there is nothing to
        /// restore: a prefab file's reader fills the serialized fields, dictionaries included, and Instantiate copies
        /// them, before Awake is sent; components added in code hold their initial values.
        /// Kept virtual because subclasses override it and call base.Awake() first.
        /// </summary>
        protected virtual void Awake() { }
    }

    /// <summary>BaseBehavior that uses the default serializer, Full Serializer.</summary>
    public class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }

    /// <summary>
    /// Settings asset serialized by Full Inspector. Resources.Load fills its fields from the asset's JSON
    /// (dictionaries and [SerializeField] members too) and CreateInstance leaves the initial values, so it
    /// needs no loader of its own.
    /// </summary>
    public class BaseScriptableObject<TSerializer> : ScriptableObject { }

    /// <summary>Plain class that Full Inspector inspects and serializes as a member of a behaviour or asset.</summary>
    public class BaseObject { }

    /// <summary>
    /// Full Inspector's binding to Full Serializer, named as the TSerializer of the bases above. Nothing calls it
    /// here: the engine's Resources loader and Instantiate do the filling and copying that it would do.
    /// </summary>
    public class FullSerializerSerializer { }
}
