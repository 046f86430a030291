/*
 * For each SetTMPMaterial on the owner or its children, this sets the font material of the
 * TextMeshPro on the same object. The material is whatever that component returns for the text's
 * font name. Each holder's object is expected to carry a TextMeshPro component.
 */
using TMPro;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class AN_SetTMPMaterial : FsmStateAction
    {
        public FsmOwnerDefault owner;


        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);


            var TMP_holders = go.GetComponentsInChildren<SetTMPMaterial>();

            foreach (SetTMPMaterial set in TMP_holders)
            {
                TextMeshPro tmp = set.gameObject.GetComponent<TextMeshPro>();



                // The lookup key is the font asset's name, so texts sharing a font receive the
                // same material from a given holder.
                tmp.fontMaterial = set.GetMaterial(tmp.font.name);

                Debug.Log(tmp.fontMaterial + " " + set.gameObject.name);


            }

            Finish();

        }
    }
}
