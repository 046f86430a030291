/*
 * On state entry, has the CrossManager singleton remove all active promo icons, calls its
 * ChangedLanguage, then finishes.
 */
using RENNOVIA.Services.CrossPromotion;

namespace HutongGames.PlayMaker.Actions
{
	public class PE_DestroyCrossPromoIcon : FsmStateAction
	{
		public override void OnEnter()
		{
			GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();
            GlobalSingletonBehaviour<CrossManager>.instance.ChangedLanguage();
			base.Finish();
		}
	}
}
