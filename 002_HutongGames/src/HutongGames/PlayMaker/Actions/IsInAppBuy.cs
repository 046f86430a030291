/*
 * Checks whether the product list from InAppProducts holds an unlocked product whose name contains
 * "alllevels" and is not "level1". If it does, the action raises hasBoughtInApp; if not, it raises
 * hasNotBoughtInApp. When the event it needs is unset, it finishes instead.
 */
using System;
using System.Linq;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class IsInAppBuy : FsmStateAction {
		public FsmEvent hasBoughtInApp;
		public FsmEvent hasNotBoughtInApp;

		public IsInAppBuy() {
		}

		public override void OnEnter() {
			var inApp = InAppProducts.instance;

			// An unlocked match fires the bought event, or with no event set finishes, and returns.
			foreach (var i in inApp.GetAllProductNames(true)) {

                if(inApp.GetUnlock(i) && i != "level1" && i.Contains("alllevels")) {
                    Debug.Log(i + " UNLOCKED");

                    if (hasBoughtInApp != null) {
						base.Fsm.Event(hasBoughtInApp);
					} else {
						base.Finish();
					}
					return;
				}
			}
			if (hasNotBoughtInApp != null) {
				base.Fsm.Event(hasNotBoughtInApp);
			} else {
				base.Finish();
			}
		}
	}
}
