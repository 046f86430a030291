/*
 * Provides a per-type singleton MonoBehaviour through the self-referencing generic constraint. The
 * first read of instance either finds an existing component in the scene or creates one on a new
 * GameObject. That GameObject is placed under a shared root that survives scene loads. Awake keeps
 * the first registered component and destroys later duplicates, and OnDestroy clears the static
 * slot so a later read can create a fresh instance.
 */
using System;
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
    {
        static protected T _instance;

        public static T instance
        {
            get
            {
                // While _destroyed is set, the getter returns the current slot without calling
                // Load, so no new instance is created during teardown.
                return _instance != null || _destroyed ? _instance : Load();
            }

            set
            {
                _instance = value;
            }
        }

        public static bool Run(bool forceActivateObject = false)
        {
            var _ = instance;
            if (forceActivateObject && !_.gameObject.activeSelf)
            {
                _.gameObject.SetActive(true);
            }
            return _ != null;
        }

        public static void Release(bool justComponent = false)
        {
            if (_instance != null && !_destroyed)
            {
                // justComponent removes only the component and leaves its GameObject and any other
                // components in place.
                if (justComponent)
                    Destroy(_instance);
                else
                    Destroy(_instance.gameObject);
            }
        }

        protected static bool _destroyed = false;

        private static T Load()
        {
            T _ = FindObjectOfType<T>();
            if (_ == null)
            {
                GameObject myGameObject = new GameObject("_autoGlobal_" + typeof(T).Name);
                _ = myGameObject.AddComponent<T>();
                GameObject globalRoot = GameObject.Find("_autoGlobal_Singleton");
                if (globalRoot == null)
                {
                    globalRoot = new GameObject("_autoGlobal_Singleton");
                    DontDestroyOnLoad(globalRoot);
                }
                myGameObject.transform.parent = globalRoot.transform;
            }
            // Awake is called directly so the component is registered in _instance before Load
            // returns; the _awaken flag turns Unity's own later or earlier call into a no-op.
            _.Awake();
            return _;
        }
        [NonSerialized]
        private bool _awaken;

        protected virtual void DoAwake() { }
        protected virtual void DoDestroy() { }

        void Awake()
        {
            if (_awaken) return;
            _awaken = true;
            // A second component of the same type destroys its whole GameObject, not just itself.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            DoAwake();
        }



        private void OnDestroy()
        {
            if (_destroyed)
            {
                return;
            }

            if (_instance == this)
            {
                // _destroyed stays true while DoDestroy runs, so reading instance from there
                // cannot start a Load; both flags are reset afterwards.
                _destroyed = true;
                DoDestroy();

                _instance = null;
                _destroyed = false;
            }
        }
    }
}
