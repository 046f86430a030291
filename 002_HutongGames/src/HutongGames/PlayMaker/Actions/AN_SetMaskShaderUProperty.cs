/*
 * Sets the float _ClampU to 0 on the owner's material. It also logs the shader and which of the
 * object and its grandparent carry colliders; that logging changes nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class AN_SetMaskShaderUProperty : FsmStateAction
    {        

        public FsmOwnerDefault owner;

        public override void OnEnter()
        {
            GameObject _go = Fsm.GetOwnerDefaultTarget(owner);
            // Renderer.material gives this renderer its own material instance, so the change
            // affects only this object.
            Material mat = _go.GetComponent<Renderer>().material;
            Debug.Log(mat.shader);
            // Reading the grandparent needs two ancestors above the owner. Without them this
            // throws before _ClampU is set.
            if ((_go.transform.parent.parent.gameObject.GetComponent<BoxCollider>()) != null)
            {
                Debug.Log("hasCollider");
                if (_go.gameObject.GetComponent<PolygonCollider2D>() != null)
                {
                    Debug.Log("child has collider");
                }
                else {
                    Debug.Log("child hasNOOO collider");
                    
                }
            }
            else {
                if (_go.GetComponent<PolygonCollider2D>() != null)
                {

                    Debug.Log("child has collider!!!!!!");
                    Debug.Log(_go.GetComponent<PolygonCollider2D>().enabled);
                }
                else
                {
                    Debug.Log("child hasNOOO collider!!!!!!");
                }
                Debug.Log("noCollider");
            }

            // The property is set after the checks, whatever their outcome.
            mat.SetFloat("_ClampU", 0);
            Finish();
        }
    }
}
