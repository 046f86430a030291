/*
 * Asks the review-request controller singleton for a review, passing null and false, then finishes
 * at once without waiting for an outcome.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	public class PE_CallSistemRateThisApp : FsmStateAction {

		public PE_CallSistemRateThisApp() {
		}

		public override void OnEnter() {
			GlobalSingletonBehaviour<RENNOVIA.Services.ReviewRequest.ReviewRequestController>.instance.RequestReview(null, false);
			base.Finish();
		}

	}
}
