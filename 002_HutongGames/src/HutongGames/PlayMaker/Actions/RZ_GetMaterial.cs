/*
 * Finds in the materials array the material whose name equals Name, stores it, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetMaterial : FsmStateAction
    {
        public override void OnEnter()
        {
            for (int i = 0; i < materials.Length; i++)
            {
                // Every element is checked, so with duplicate names the last match wins. With no
                // match, material keeps its previous value.
                if (materials[i].Value.name == Name.Value)
                {
                    this.material.Value = materials[i].Value;
                }
            }
            base.Finish();
        }
        public FsmMaterial[] materials;
        public FsmString Name;
        public FsmMaterial material;
        private Material tempMat;
    }
}
