/*
 * Shows the splash logo once per process. Awake hides the child renderers, and a coroutine shows
 * them a second later, fires the animator's Start trigger and plays the sound. Update watches for
 * the End state and hands off to a second coroutine, which waits a second and broadcasts the
 * PlayMaker start event. Clicks, touches and hover send Stop and silence the sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public class FFWowLogo : MonoBehaviour {
    /// <summary>
    /// Static, so it survives scene reloads but resets when the process restarts. It is set false
    /// only after the start event is broadcast.
    /// </summary>
    static bool isFirstRun = true;
    private const string animStateEnd = "End";
    private const string animStop = "Stop";
    private const string animStart = "Start";
    private Animator _thisAnimator;       
    private AudioSource _thisSound;
    private Collider _thisCollader;
    private Renderer[] _renderers;

    /// <summary>
    /// The animator field doubles as a started flag. Awake clears it and this coroutine assigns it
    /// only after the one-second delay, so Update and the input handlers do nothing until the logo
    /// is visible.
    /// </summary>
    IEnumerator AsyncStartAnim() {
        if (_thisAnimator != null) {
            yield break;
        }
        yield return new WaitForSeconds(1);
        _thisAnimator = GetComponent<Animator>();
        Debug.Log("ANIMATOR" + _thisAnimator.transform.name);
        _thisSound = GetComponent<AudioSource>();

        if (_renderers != null) {
            for (int i = 0; i < _renderers.Length; i++) {
                _renderers[i].enabled = true;
            }
        }
        if (_thisAnimator != null) {
            _thisAnimator.SetTrigger(animStart);
        }
        if (_thisSound != null) {
            _thisSound.Play();
        }
        if (_thisCollader != null) {
            _thisCollader.enabled = true;
        }
        yield break;
    }

    /// <summary>
    /// Clearing the animator before the first yield makes Update return early from the next frame
    /// on. The End state therefore starts this coroutine only once, even though the animator stays
    /// in End for many frames.
    /// </summary>
    IEnumerator AsyncEndAnim() {
        if (_thisAnimator == null) {
            yield break;
        }
        _thisAnimator = null;

        AppState appState = AppState.instance;
        yield return new WaitForSeconds(1);
        isFirstRun = false;
        PlayMakerFSM.BroadcastEvent("FunnyFoods/Start");
        yield break;
    }

    void Awake() {
        _thisAnimator = null;
        // On later loads in the same process nothing starts. The animator stays null, so this
        // component never broadcasts the start event again.
        if (FFWowLogo.isFirstRun) {
            _renderers = GetComponentsInChildren<Renderer>();
            // ИНогда неизвестно по какой причине перестают работать анимации.
            // Прячем логтпи, чтобы показать их через аниматор Start().
            if (_renderers != null) {
                for (int i = 0; i < _renderers.Length; i++) {
                    _renderers[i].enabled = false;
                }
            }
            StartCoroutine(AsyncStartAnim());
        }
    }

    void OnMouseDownMT() {
        if (_thisAnimator != null) {
            _thisAnimator.SetTrigger(animStop);
        }
        if (_thisSound != null) {
            _thisSound.Stop();
        }
    }

    /// <summary>
    /// Hovering counts the same as a click, so moving the pointer over the collider stops the logo.
    /// </summary>
    void OnMouseEnter() {
        if (_thisAnimator != null) {
            _thisAnimator.SetTrigger(animStop);
        }
        if (_thisSound != null) {
            _thisSound.Stop();
        }
    } 

    void OnMouseDown() {
        if (_thisAnimator != null) {
            _thisAnimator.SetTrigger(animStop);
        }
        if (_thisSound != null) {
            _thisSound.Stop();
        }
    }

    void Update() {  
        // Для моб. платформ бывает ещё пустым            
        if (_thisAnimator == null) {
            return;
        }
        AnimatorStateInfo animatorStateInfo = _thisAnimator.GetCurrentAnimatorStateInfo(0);
        // Entering the state named End is the only way this component hands control to the game.
        bool isLoop = animatorStateInfo.IsName(animStateEnd);
        // can use animatorStateInfo.fullPathHash - faster between all animator states
        if (isLoop) {
            StartCoroutine(AsyncEndAnim());
        }
    }

}
