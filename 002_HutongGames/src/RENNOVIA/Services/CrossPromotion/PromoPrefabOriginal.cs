/*
 * Base MonoBehaviour for a promo prefab whose first child is the real root object. On Start it
 * lets the subclass rearrange the hierarchy, then adds a PromoAnimationBehaviour and initialises
 * it with the subclass's revision, icon flag and animation settings. It then chains two async
 * resets, first to idle and then to the first frame. When the second reset ends, the real root is
 * deactivated, touch components are added and isReady turns true. Subclasses get one cached clone
 * of the real root through RequestPrefabCopy. ReleaseCopy forgets the clone, and DestroyCopy
 * destroys it.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    //  =====================================
    #region Nested classes.

    /// <summary>
    /// Handles original side of prefab-copy relations.
    /// </summary>
    public abstract class PromoPrefabOriginal : MonoBehaviour
    {
        //  - - - - - - - - - - - - - - - - - -
        #region Protected methods.

        /// <summary>
        /// Request for prefab copy.
        /// </summary>
        /// <returns>A copy of gameobject from prefab file.</returns>
        protected GameObject RequestPrefabCopy()
        {
            // At most one copy is held. Repeated requests return the same object until it is
            // released or destroyed.
            if (_copyObj != null)
            {
                return _copyObj;
            }

            // This clones the real root. Once the object is ready, the root is inactive, and
            // Instantiate gives the clone the same active state.
            _copyObj = Instantiate(_prefabRealRootObj);
            // The arguments pass no parent, the source's world position and a scale of
            // Vector3.one.
            CrossUtils.SetParent(_copyObj.transform, null, _prefabRealRootObj.transform.position, Vector3.one);

            return _copyObj;
        }

        /// <summary>
        /// Changes gameobject hierarchy.
        /// </summary>
        protected virtual void ChangeHierarchy() { }

        /// <summary>
        /// Sets right scale of gameobject.
        /// </summary>
        protected virtual void ScalePrefabAtStart() { }

        /// <summary>
        /// Adds generated ui touch components.
        /// </summary>
        protected virtual void AddTouchComponents() { }

        #endregion
        //  - - - - - - - - - - - - - - - - - -
        #region Private methods.

        private void OnAnimationResetToIdle()
        {
            // This runs between the two resets, so the subclass scale is applied before the
            // first-frame reset.
            ScalePrefabAtStart();

            _animationController.ResetToFirstFrameAsync(OnAnimationResetToFirstFrame);
        }

        private void OnAnimationResetToFirstFrame()
        {
            // The original is hidden only after both resets, so it serves as a template and its
            // copies are what get shown.
            _prefabRealRootObj.SetActive(false);

            AddTouchComponents();

            // This is set last, so isReady is true only after the touch components exist.
            _isReady = true;
        }

        //---- Unity API.

        private void Start()
        {
            _isReady = false;

            // ChangeHierarchy runs before AddComponent. If the subclass reads _prefabRealRootObj
            // inside it, that first child is cached from then on.
            ChangeHierarchy();

            _animationController = _prefabRealRootObj.AddComponent<PromoAnimationBehaviour>();

            // If the component cannot be added, the reset chain never starts and isReady stays
            // false.
            if (_animationController == null)
            {
                Debug.LogError("(PromoPrefabOriginal) Can not add PromoAnimationBehaviour component: " + this.gameObject.name + ". At " + Time.time);
                return;
            }

            _animationController.Init(_bundleRevision, _isIcon, _animationSettings);
            // The chain runs ResetToIdleAsync, then OnAnimationResetToIdle, then
            // ResetToFirstFrameAsync, then OnAnimationResetToFirstFrame.
            _animationController.ResetToIdleAsync(OnAnimationResetToIdle);
        }

        #endregion
        //  - - - - - - - - - - - - - - - - - -
        #region Private properties.

        abstract protected bool _isIcon { get; }

        abstract protected int _bundleRevision { get; }

        abstract protected PromoAnimationSettings _animationSettings { get; }

        private GameObject __prefabRealRootObj = null;

        /// <summary>
        /// The main gameobject under _prefabRootObj, in order to support 2 expected prefab hierarchy.
        /// </summary>
        protected GameObject _prefabRealRootObj
        {
            get
            {
                if (__prefabRealRootObj == null)
                {
                    // The first child is taken as the real root, and the result is cached after
                    // the first read.
                    var realRootObj = this.transform.GetChild(0);

                    if (realRootObj == null)
                    {
                        Debug.LogError("(PromoPrefabOriginal) This object should have prefab as a child: " + this.gameObject.name + ". Using this object instead of its child (just to avoid exceptions). At " + Time.time);

                        __prefabRealRootObj = this.gameObject;
                    }
                    else
                    {
                        __prefabRealRootObj = realRootObj.gameObject;
                    }
                }

                return __prefabRealRootObj;
            }
        }
        public bool isReady { get { return _isReady; } }
        /// <summary>
        /// isActive is true while a copy is held, from RequestPrefabCopy until ReleaseCopy or
        /// DestroyCopy.
        /// </summary>
        protected bool isActive { get { return _copyObj != null; } }

        protected PromoAnimationBehaviour _animationController = null;

        private GameObject _copyObj = null;
        private bool _isReady = false;

        #endregion
        //  - - - - - - - - - - - - - - - - - -
        #region Release/ destroy methods.

        public void ReleaseCopy()
        {
            if (_copyObj == null)
            {
                return;
            }

            // The reference is dropped without destroying the object, so the clone stays in the
            // scene. The next RequestPrefabCopy makes a new one.
            _copyObj = null;
        }

        public void DestroyCopy()
        {
            if (_copyObj == null)
            {
                return;
            }

            // Unity destroys the object at the end of the frame, but the reference is cleared at
            // once so isActive turns false immediately.
            GameObject.Destroy(_copyObj);

            _copyObj = null;
        }

        #endregion
    }

    #endregion
    //  =====================================
}
