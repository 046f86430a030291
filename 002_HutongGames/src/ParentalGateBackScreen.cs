using UnityEngine;

/// <summary>
/// The class's RequireComponent names Renderer; the code below
/// still copes with no Renderer.
/// </summary>
[RequireComponent(typeof(Renderer))]
[DisallowMultipleComponent]
public class ParentalGateBackScreen : MonoBehaviour {
	private void Awake() {
		Renderer renderer = GetComponent<Renderer>();
		// Only materials with a "_Color" property are tinted; accessing .material gives this
		// renderer its own material instance.
		if (renderer != null && renderer.material.HasProperty("_Color")) {
			renderer.material.color = AppSettings.instance.effect.parentalGateBackScreen.color;
		}

	}
}
