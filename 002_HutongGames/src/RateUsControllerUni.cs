/*
 * Review prompt view. While it exists it sets the ReviewView flag and turns TouchKit recognizers
 * off; it also logs an open request to analytics and sits 15 units in front of the main camera on
 * z. On destroy it undoes both settings and announces the close through PlayMaker and the
 * Messenger.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RateUsControllerUni : MonoBehaviour {
	#region MonoBehaviour

	private void Awake() {
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.ReviewView;
		TouchKit.enabledGestureRecognizers(false);

		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(new RennoviaAnalyticsKey("rw", "request", true).ToString(),
			new Dictionary<string, object> { { "action", "open" } });

		transform.position = new Vector3(
			Camera.main.transform.position.x,
			Camera.main.transform.position.y,
			Camera.main.transform.position.z + 15.0f);

	}

	private void Start() {
		if (GlobalSingletonBehaviour<AppState>.instance.currentLang != CyreDorUILang.ko) {
			return;
		}

		GameObject titleBanner = gameObject.FindChild("titleBanner");
		if (titleBanner == null) {
			return;
		}

		TextMeshPro textMeshPro = titleBanner.GetComponent<TextMeshPro>();
		if (textMeshPro != null) {
			// The title banner gets a tighter line spacing of -8.5 only for Korean text.
			textMeshPro.lineSpacing = -8.5f;
		}

	}

	private void OnDestroy() {
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ReviewView;
		TouchKit.enabledGestureRecognizers(true);

		PlayMakerFSM.BroadcastEvent("MG_RA_CLOSE");
		Messenger.Broadcast("mg_raClose");
	}
	#endregion
}
