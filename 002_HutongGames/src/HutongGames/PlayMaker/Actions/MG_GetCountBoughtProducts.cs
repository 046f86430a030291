/*
 * Exposes one FSM int. Entering the state runs no code.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions{
    public class MG_GetCountBoughtProducts : FsmStateAction{

        public FsmInt boughtProducts;

        public override void OnEnter(){
        }
    }
}
