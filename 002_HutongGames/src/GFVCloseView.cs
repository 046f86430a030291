/*
 * Close button for the Get Full Version view. A touch logs a close event to analytics and
 * broadcasts mg_gfvCloseUIView. Escape triggers the same touch unless a parental gate is showing.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class GFVCloseView : ButtonWidget {
	[InspectorMargin(16)]
	[InspectorHeader("Закрытие Get Full Version UIView:")]
	[InspectorCategory("Action")]
	public bool callUnloadAssets;

	protected override bool DoBreakTouch() {
		// Touches are broken off while GFVController is already closing the view, so the close is
		// not sent twice.
		return base.DoBreakTouch() || GlobalSingletonBehaviour<GFVController>.instance.isClosingView;
	}

	protected override void DoTouch() {
		if (GlobalSingletonBehaviour<GFVController>.instance.isClosingView) {
			return;
		}

		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(typeof(GetFullVersionButton).Name,
			new Dictionary<string, object>() { { "action", "close" } });

		Messenger.Broadcast("mg_gfvCloseUIView");
	}

	protected override void DoDestroy() {
		if (callUnloadAssets) {
			Resources.UnloadUnusedAssets();
		}
	}

	private void Update() {
		if (Input.GetKeyUp(KeyCode.Escape) && !GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			Input.ResetInputAxes();
			Touch();
		}
	}
}
