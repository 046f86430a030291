/*
 * At Start, puts the push banner texture on this object's renderer. Because it sets
 * sharedMaterial, every object using that material shows the banner.
 */
using ZalteRex.Services.Push;
using UnityEngine;

public class MagePushGetTexure : MonoBehaviour
{
    private void Start()
    {
        Renderer render = this.gameObject.GetComponent<Renderer>();

        if (render != null)
            render.sharedMaterial.mainTexture = PushNotificationState.banner;
    }
}
