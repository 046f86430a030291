/*
 * On state entry, stores the Resources prefab Prefabs/CPAppBanner, without instantiating it, in
 * banner, then finishes.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class CreateBannerFromPrefab : FsmStateAction
	{
		public override void OnEnter()
		{
			this.banner.Value = (Resources.Load("Prefabs/CPAppBanner") as GameObject);
			base.Finish();
		}

		public FsmGameObject banner;
	}
}
