/*
 * Sets the orthographic camera size once in Awake from the aspect ratio. For example, landscape at
 * aspect 1.5 gives 1.333333 × 550 / 1.5 ≈ 488.9, and any aspect above 1.89 is fixed at 480.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class MagePushAdaptiveSize : MonoBehaviour
{
    public float baseCamSizePortrait = 900;
    public float baseCamSizeLandscape = 550;

    private void Awake()
    {
        Camera cam = GetComponent<Camera>();
        
		cam.orthographicSize = cam.aspect >= 1 ?
			(1.333333f * baseCamSizeLandscape / cam.aspect) : (0.75f * baseCamSizePortrait / cam.aspect);

		if(cam.aspect > 1.89f)
			cam.orthographicSize = 480;
	}
}
