/*
 * On entering its state, sets every listed object active or inactive according to EnableAndroid,
 * which defaults to true, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class CheckPlatfrom : FsmStateAction
	{
		public override void OnEnter()
		{
			for (int i = 0; i < this.objects.Length; i++)
			{
				this.objects[i].Value.SetActive(this.EnableAndroid.Value);
			}
			base.Finish();
		}

		public FsmGameObject[] objects;

		public FsmBool EnableAndroid = true;
	}
}
