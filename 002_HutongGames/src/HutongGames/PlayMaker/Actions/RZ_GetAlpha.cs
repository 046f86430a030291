/*
 * Reads the alpha of the owner's MeshRenderer material colour into a float variable once, then
 * finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetAlpha : FsmStateAction
    {
        public override void OnEnter()
        {
            // Any exception is swallowed and the action still finishes. With no MeshRenderer or no
            // _Color property, alpha keeps its previous value.
            try
            {
                Transform transform = base.Fsm.GetOwnerDefaultTarget(this.owner).transform;
                Renderer renderer = transform.GetComponent<MeshRenderer>();
                if (renderer != null && renderer.material.HasProperty("_Color"))
                {
                    this.alpha.Value = renderer.material.color.a;
                }
            }
            catch
            {
            }
            base.Finish();
        }
        public FsmOwnerDefault owner;
        public FsmFloat alpha;
    }
}
