/*
 * Starts an asynchronous Resources load of the asset at path in OnEnter. It then polls the request
 * each frame, and sends finishEvent and finishes once the request is done.
 */
using UnityEngine;
using HutongGames.PlayMaker;
//Загрузка любых ресурсов с диска в память устройства

namespace HutongGames.PlayMaker.Actions{
	[ActionCategory("Caltavel_UniAction")]
	public class Caltavel_AsyncLoadResources : FsmStateAction{
		public FsmString path;
		public FsmEvent finishEvent;

		ResourceRequest rr;


		public override void OnEnter(){
			rr = Resources.LoadAsync(path.Value);
		}

		public override void OnUpdate(){
			if(rr.isDone){
				Fsm.Event(finishEvent);
				Finish();
			}
		}
	}
}
