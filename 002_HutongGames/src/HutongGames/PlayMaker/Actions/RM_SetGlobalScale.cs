/*
 * Gives an object a chosen world scale by turning it into a local scale. The target starts from a
 * vector or the current world scale, and single axes may override it. The result is then divided
 * by each ancestor's local scale in turn. It finishes after one pass unless everyFrame is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_SetGlobalScale : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault obj;
        [UIHint(UIHint.Variable)]
        public FsmVector3 vector = new FsmVector3{UseVariable = true};
        public FsmFloat x = new FsmFloat {UseVariable = true};
        public FsmFloat y = new FsmFloat {UseVariable = true};
        public FsmFloat z = new FsmFloat {UseVariable = true};
        public bool everyFrame;
        
        private GameObject _go;
        /// <summary>
        /// Working value shared by DoSetScale and CalcScale; it is overwritten at each step of the
        /// walk up the parents.
        /// </summary>
        private Vector3 scale;

        
        public override void Reset()
        {
            obj = null;
            vector = null;
            x = new FsmFloat { UseVariable = true };
            y = new FsmFloat { UseVariable = true };
            z = new FsmFloat { UseVariable = true };            
            everyFrame = false;
        }
        
        public override void OnEnter()
        {
            _go = Fsm.GetOwnerDefaultTarget(obj);

            DoSetScale();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoSetScale();
        }

        void DoSetScale()
        {
            if (_go == null)
            {
                return;
            }

            // Axes left as None keep the object's current world scale.
            scale = vector.IsNone ? _go.transform.lossyScale : vector.Value;

            if (!x.IsNone)
            {
                scale.x = x.Value;
            }
            if (!y.IsNone)
            {
                scale.y = y.Value;
            }
            if (!z.IsNone)
            {
                scale.z = z.Value;
            }
            CalcScale(_go.transform);                
        }

        /// <summary>
        /// Walks up the parents. Each time it writes scale divided by that ancestor's localScale
        /// into the target and carries the quotient on. A target of 2 with parent 2 and grandparent
        /// 0.5 gives 1, then 2, so the product of the ancestor scales is undone.
        /// </summary>
        private void CalcScale(Transform go) 
        {
            if (go.parent != null)
            {
                _go.transform.localScale = DevideVectors(scale, go.parent.localScale);
                scale = _go.transform.localScale;
                CalcScale(go.parent);
            }
        }

        private Vector3 DevideVectors(Vector3 a, Vector3 b) 
        {
            // A zero component divides by 1 instead, which avoids infinities.
            return new Vector3(a.x/(b.x==0?1:b.x), a.y/(b.y==0?1:b.y), a.z/(b.z==0?1:b.z));
        }
    }
}
