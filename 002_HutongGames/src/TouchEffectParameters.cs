/*
 * Serializable tuning values plus two per-frame effect steps driven by a progress value t; each
 * step returns false once t reaches 1.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class TouchEffectParameters
{
	public float			duration = 0.3f;
	public int				cycles = 1;

	//Wobble
	public float			powerDecay = 1f;
	public float			amplitude = 0.05f;
	public Vector3			extraScale = Vector3.one;
	
	//Swirl
	public float			speed = 1f;

	//Default
	public Vector3			selectedScale = new Vector3(1.01f, 1.01f, 1f);

	public Vector3			initialScale = Vector3.zero;

	public bool WobbleReaction(float t, ref Vector3 scale)
	{
		if (t < 1)
		{
			// At t = 0 the angle is π/2, so amplitude 0.05 gives x ×1.05 and y ×0.95, and the
			// swing decays to nothing by t = 1.
			float angle = (0.5f + t * (cycles + 0.5f)) * Mathf.PI;
			float f1 = Mathf.Pow(t, powerDecay);
			float f2 = amplitude * (1f - f1) * Mathf.Sin(angle);

			scale.x *= 1f + f2;
			scale.y *= 1f - f2;

			return true;
		}

		return false;
	}

    public bool SwirlReaction(float t, ref Vector3 eulerAngles)
    {
        if (t < 1)
        {
            float f = Mathf.Pow(t, powerDecay);
            // The delta is added on each call, so the rotation accumulates over frames.
            float delta = speed * (1f - f) * Time.smoothDeltaTime;

            eulerAngles.z += delta;

            return true;
        }

        return false;
    }
}
