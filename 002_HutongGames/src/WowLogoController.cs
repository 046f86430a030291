/*
 * Runs the splash logo on every load. Awake hides the renderers and disables the collider, then a
 * coroutine waits a second before showing the logo, triggering Start, playing the sound and
 * re-enabling the collider. Update polls for the End state and starts a coroutine that broadcasts
 * the PlayMaker start event a second later. Touches send Stop and silence the sound.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public class WowLogoController : MonoBehaviour {    
    private const string animStateEnd = "End";
    private const string animStop = "Stop";
    private const string animStart = "Start";
    private Animator _thisAnimator;
    private AudioSource _thisSound;
    private Collider _thisCollader;
    private Renderer[] _renderers;
    private TextMesh _errorMessage;

    /// <summary>
    /// The collider is disabled in Awake and enabled here, so touches cannot reach OnMouseDownMT
    /// until the logo is visible.
    /// </summary>
    IEnumerator AsyncStartAnim() {
        if (_thisAnimator != null) {
            yield break;
        }
        yield return new WaitForSeconds(1);
        _thisAnimator = GetComponent<Animator>();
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
    /// Nulling the animator before waiting stops Update from starting this again while the state
    /// stays End, so the event is broadcast once.
    /// </summary>
    IEnumerator AsyncLoadLevel() {
        if (_thisAnimator == null) {
            yield break;
        }
        _thisAnimator = null;

        AppState appState = AppState.instance;
        yield return new WaitForSeconds(1);
        PlayMakerFSM.BroadcastEvent("FunnyFoods/Start");
        yield break;
    }

    // Use this for initialization
    void Awake() {
        Vector3 v3 = InputMT.mousePosition; // certainly for send touch()
        _thisAnimator = null;
        _errorMessage = null;
        _thisCollader = GetComponent<Collider>();
        if (_thisCollader != null) {
            _thisCollader.enabled = false;
        }
        _renderers = GetComponentsInChildren<Renderer>();
        if (_renderers != null) {
            for (int i = 0; i < _renderers.Length; i++) {
                _renderers[i].enabled = false;
            }
        }
        // The error text is optional: when no object with that name exists, the field stays null.
        GameObject errorGameObject = GameObject.Find("errorMessage");

        if (errorGameObject != null) {
            _errorMessage = errorGameObject.GetComponent<TextMesh>();
        }
        StartCoroutine(AsyncStartAnim());
    }

    void OnMouseDownMT() {
        if (_thisAnimator != null) {
            _thisAnimator.SetTrigger(animStop);
        }
        if (_thisSound != null) {
            _thisSound.Stop();
        }
    }

    // Update is called once per frame
    void Update() {

        // The animator is null until the start delay has passed, and again once the End state has
        // been seen.
        if (_thisAnimator == null) {
            return;
        }
        AnimatorStateInfo animatorStateInfo = _thisAnimator.GetCurrentAnimatorStateInfo(0);
        bool isStateMachineLoop = animatorStateInfo.IsName(animStateEnd);
        // can use animatorStateInfo.fullPathHash - faster between all animator states
        if (isStateMachineLoop) {
            StartCoroutine(AsyncLoadLevel());
        }
    }
}
