// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with the engine messages they override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // A UI object's RectTransform (which the UI components require) is its transform from the start.
        protected virtual void Awake() { RectTransform.Of(gameObject, true); }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
