/*
 * Writes the alpha slider value into the alpha channel of the renderer material's color each
 * LateUpdate, leaving RGB as it was and skipping the write while alpha is unchanged.
 */
using UnityEngine;

namespace MileNor.Anim
{
	/// <summary>
	/// Runs in edit mode; there, as with useSharedMaterial, the shared asset itself is changed.
	/// </summary>
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class AlphaController : MonoBehaviour
	{
        [Range( 0, 1 )]
		public float alpha = 0;
		[System.NonSerialized]
		public bool useSharedMaterial = false;

		Renderer _rnd = null;
		Color _color;
        /// <summary>
        /// Starts outside the 0..1 range so the first LateUpdate always writes, even when alpha is
        /// 0.
        /// </summary>
        float _lastAlpha = -1;

        void Awake()
        {
            _rnd = GetComponent<Renderer>();
        }

        void LateUpdate()
        {
            if (_rnd == null)
                return;

            if (Mathf.Approximately(alpha, _lastAlpha))
                return;
            
            var material = ((useSharedMaterial || !Application.isPlaying) ? _rnd.sharedMaterial : _rnd.material);
            if (material == null)
                return;
            
            // Reads the current color first so only the alpha channel changes.
            _color = material.color;
            _color.a = alpha;
            material.color = _color;

            // Recorded only after a successful write, so a missing renderer material keeps
            // retrying every frame.
            _lastAlpha = alpha;
        }
	}
}
