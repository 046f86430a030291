/*
 * A base component whose virtual movement members do nothing here, leaving the behaviour to
 * subclasses that override them.
 */
using UnityEngine;

[System.Serializable]
public class IMover : MonoBehaviour {
    public virtual void Move() {
    }
    public virtual void Move(Vector3 vec3FinishMove, float timeMove, AudioClip sound, bool rotate) {
    }
    public virtual void StopCoroutine() {
    }
}
