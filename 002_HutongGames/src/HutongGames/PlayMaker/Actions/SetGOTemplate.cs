/*
 * Swaps the template of the target's PlayMakerFSM and finishes; if that throws, an error is logged
 * and the action stays unfinished.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class SetGOTemplate : FsmStateAction
    {
		public FsmOwnerDefault GameObject;
		public FsmTemplate template;

	    public override void OnEnter()
        {
	        try
	        {
		        Fsm.GetOwnerDefaultTarget(GameObject).GetComponent<PlayMakerFSM>().SetFsmTemplate(template);
		        Finish();
	        }
	        catch
	        {
		        Debug.LogError("Нету преймейкера или что то другое");
	        }
        }
    }
}
