/*
 * On state entry, sets the CrossManager singleton's promo count for CyreDorUILang.none to 4 and
 * logs the owner's name. It then asks CrossManager to load promos for the current language and
 * finishes.
 */
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class PE_RunnCrossPromo : FsmStateAction
	{
		public override void OnEnter()
		{
			int promoCount = 4;
			GlobalSingletonBehaviour<CrossManager>.instance.SetNumberOfPromosForLanguage(CyreDorUILang.none, promoCount);
			Debug.Log("Loader: "+this.Owner.gameObject.name);
			GlobalSingletonBehaviour<CrossManager>.instance.LoadPromoForCurrentLanguage();
            
            base.Finish();
			return;
		}
	}
}
