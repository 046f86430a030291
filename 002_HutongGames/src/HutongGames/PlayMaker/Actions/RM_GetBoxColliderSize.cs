/*
 * Reads a game object's BoxCollider size, optionally multiplied per axis by its local scale, and
 * copies it into a vector variable and three float variables before finishing. Nothing is written
 * when the target or its BoxCollider is missing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_GetBoxColliderSize : FsmStateAction
    {
        public FsmOwnerDefault obj;

        public FsmBool considerScale;

        public FsmVector3 storeSize;

        public FsmFloat storeXSize;

        public FsmFloat storeYSize;

        public FsmFloat storeZSize;

        private GameObject _go;

        private BoxCollider _bc;

        /// <summary>
        /// The constructor leaves considerScale at its default of false, while Reset turns it on,
        /// so an action reset in the editor scales by default.
        /// </summary>
        public RM_GetBoxColliderSize()
        {
            considerScale = new FsmBool
            {
                UseVariable = false
            };
            storeSize = new FsmVector3
            {
                UseVariable = true
            };
            storeXSize = new FsmFloat
            {
                UseVariable = true
            };
            storeYSize = new FsmFloat
            {
                UseVariable = true
            };
            storeZSize = new FsmFloat
            {
                UseVariable = true
            };
        }

        public override void Reset()
        {
            considerScale = new FsmBool
            {
                UseVariable = false
            };
            considerScale.Value = true;
        }

        public override void OnEnter()
        {
            _go = base.Fsm.GetOwnerDefaultTarget(obj);
            if (obj != null && _go != null)
            {
                var size = new Vector3();
                _bc = _go.GetComponent<BoxCollider>();
                if (_bc != null)
                {
                    size = _bc.size;
                    // Scaling is per axis and uses localScale only, so parent scale is ignored:
                    // size (1, 2, 1) with localScale (2, 2, 3) gives (2, 4, 3).
                    if (considerScale.Value)
                    {
                        var scale = new Vector3();
                        scale = _go.transform.localScale;
                        size = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z);
                    }
                    // Each output is written only when its field is not null; a null field is
                    // skipped without affecting the others.
                    if (storeSize != null)
                    {
                        storeSize.Value = size;
                    }
                    if (storeXSize != null)
                    {
                        storeXSize.Value = size.x;
                    }
                    if (storeYSize != null)
                    {
                        storeYSize.Value = size.y;
                    }
                    if (storeZSize != null)
                    {
                        storeZSize.Value = size.z;
                    }
                }
            }
            base.Finish();
        }
    }
}
