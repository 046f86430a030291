/*
 * Spawns one copy of a template each time the state is entered, while Counter is positive. Each
 * copy is placed at StartPosition, activated and parented to the owner, then StartPosition moves
 * 20 along z for the next copy. At zero, LastInstantiate is sent instead.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
    [Tooltip("Verification Correct Number Click")]
    public class InstantiateGameObjForSecondGameAction : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        [RequiredField]
        [Tooltip("The GameObject With All Other GObjs")]
        public FsmGameObject GOForInstantiate;
        public FsmInt NeededNum;
        public FsmInt Counter;
        public FsmVector3 StartPosition;

		public FsmEvent LastInstantiate;

        public override void OnEnter()
        {
			//объект который будем помещать
            GameObject go = GOForInstantiate.Value;			
			//родитель
			GameObject parentGO = Fsm.GetOwnerDefaultTarget (gameObject);			
			if (Counter.Value>0) {
				// Counter counts down. Starting at 3 with z at 0, copies land at z 0, 20 and 40,
				// and the fourth entry sends LastInstantiate.
				GameObject copy=Object.Instantiate(go);
				copy.transform.position=StartPosition.Value;
				copy.SetActive(true);
				Counter.Value-=1;
				Vector3 v=StartPosition.Value;
				v.z+=20;
				StartPosition.Value=v;
				// Assigning the parent keeps the world position set above.
				copy.transform.parent=parentGO.transform;
			}else{
				Fsm.Event (LastInstantiate);				
			}


            Finish();
        }
    }
}
