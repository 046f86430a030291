/*
 * Reacts to a press on the object, or to the pointer entering it while the primary button is held.
 * It enables the Animator, sets the PlayMaker float "yspd" to slowSpeed, disables and destroys the
 * collider, and plays soundName at volume. Both handlers carry out the same steps.
 */
using UnityEngine;

public class RZ_FirecrackerExploser : MonoBehaviour
{
    public string soundName;
    public float volume;
    public float slowSpeed = 400f;

    private void OnMouseEnterMT()
    {
        if (InputMT.GetMouseButton(0))
        {
            Animator anim = transform.GetComponent<Animator>();
            if (anim != null)
            {
                anim.enabled = true;
            }

            PlayMakerFSM fsm = transform.GetComponent<PlayMakerFSM>();
            if (fsm != null)
            { fsm.FsmVariables.GetFsmFloat("yspd").Value = slowSpeed; }

            Collider col = transform.GetComponent<Collider>();
            if (col != null)
            {
                // Disabling stops collisions and pointer hits at once, while Destroy only takes
                // effect at the end of the frame.
                col.enabled = false;
                Destroy(col);
            }
            Beldero.Utils.Audio.PlaySound(soundName, volume);
        }
    }

    private void OnMouseDownMT()
    {
        Animator anim = transform.GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = true;
        }

        PlayMakerFSM fsm = transform.GetComponent<PlayMakerFSM>();
        if (fsm != null)
        { fsm.FsmVariables.GetFsmFloat("yspd").Value = slowSpeed; }

        Collider col = transform.GetComponent<Collider>();
        if (col != null)
        {
            col.enabled = false;
            Destroy(col);
        }
        Beldero.Utils.Audio.PlaySound(soundName, volume);
    }
}
