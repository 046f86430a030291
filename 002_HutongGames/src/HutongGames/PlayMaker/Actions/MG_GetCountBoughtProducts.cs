/*
 * Exposes one FSM int: the number of products bought.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions{
    public class MG_GetCountBoughtProducts : FsmStateAction{

        public FsmInt boughtProducts;

        public override void OnEnter(){
            boughtProducts.Value = InAppProducts.instance.GetAllBoughtProductNames(false).Count;
            Finish();
        }
    }
}
