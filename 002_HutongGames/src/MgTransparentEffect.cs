/*
 * Fades the alpha of the _Color on every renderer of a target object, and the opposite alpha on an
 * optional second target, one step per Update. A fade starts from an AnimationEvent broadcast as
 * "AE_TransparentEffect" or from a direct call. A new fade is ignored while one runs. With autoZ
 * the target moves just in front of the main camera during the fade and returns to its awake z
 * once alpha reaches 0.
 */
using UnityEngine;

[AddComponentMenu("Mage/Effects/Transparent")]
public class MgTransparentEffect : MonoBehaviour
{
    #region Public Methods and Operators

    public void OnTransparent(AnimationEvent ae)
    {
        // Every listener receives the broadcast, so only the component whose object name matches
        // stringParameter reacts. floatParameter is the end alpha and intParameter is the frame
        // count.
        if (name != ae.stringParameter) return;

        OnTransparent(ae.floatParameter, ae.intParameter);
    }

    public void OnTransparent(float alphaEnd, int frameCount)
    {
        if (!this._noEffect || !this.isApply) return;

        // Zero or negative frames set the end alpha at once without starting a fade.
        if (frameCount <= 0)
        {
            this.SetTransparent(alphaEnd);
            if (this.autoZ && Mathf.Approximately(alphaEnd, 0f))
            {
                Vector3 p = this.targetEffect.transform.position;
                p.z = this._origZ;

                this.targetEffect.transform.position = p;
            }
            return;
        }

        if (this.autoZ)
        {
            Vector3 p = this.targetEffect.transform.position;
            p.z = Camera.main.transform.position.z + 0.5f;
            this.targetEffect.transform.position = p;
        }

        this._noEffect = false;
        // Frames are counted at 60 per second, scaled by speed, and the start alpha mirrors the
        // end alpha. Example: alphaEnd 0, frameCount 30 and speed 1 give 0.5 s starting from alpha
        // 1. With a 0.02 fixed step the delta is 0.04, negated to -0.04 because the fade goes
        // down.
        this._duration = frameCount/(speed * 60f);
        this._endAlpha = alphaEnd;
        this._startAlpha = 1f - this._endAlpha;    
        this._alpha = this._startAlpha;

        this._delta = Time.fixedDeltaTime/this._duration;

        if (this._startAlpha > this._endAlpha) this._delta *= -1f;
    }

    #endregion

    #region Methods

    void _SetTransparent(float alpha, GameObject target)
    {
        Renderer r = target.GetComponent<Renderer>();
        Renderer[] rList = target.GetComponentsInChildren<Renderer>();

        if (r != null && r.material != null && r.material.HasProperty("_Color"))
        {
            Color color = r.material.color;
            color.a = alpha;
            r.material.color = color;
        }
        if (rList != null)
        {
            foreach (Renderer child in rList)
            {
                if (child.material != null && child.material.HasProperty("_Color"))
                {
                    Color color = child.material.color;
                    color.a = alpha;
                    child.material.color = color;
                }
            }
        }
    }

    void SetTransparent(float alpha)
    {
        if (this.targetEffect == null)
            return;

        this._SetTransparent(alpha, this.targetEffect);
        if (this.targetInvertedEffect)
        {
            // The inverted target gets the complement, e.g. 0.7 when the main target gets 0.3.
            this._SetTransparent(1f - alpha, this.targetInvertedEffect);
        }
    }

    void Awake()
    {
        _noEffect = true;
        if (targetEffect == null)
        {
            targetEffect = gameObject;
        }

        _origZ = targetEffect.transform.position.z;
        Messenger.AddListener<AnimationEvent>(_eventType, OnTransparent);
    }

    void Update()
    {
        if (_noEffect) return;

        // The fade ends once alpha has reached or passed the end in the step's direction. When
        // start equals end (alphaEnd 0.5), it ends on the first Update.
        if ((_delta < 0f && _endAlpha - _alpha >= 0f) || (_delta >= 0f && _endAlpha - _alpha <= 0f))
        {
            SetTransparent(_endAlpha);
            _noEffect = true;
            if (this.autoZ && Mathf.Approximately(_endAlpha, 0f))
            {
                Vector3 p = this.targetEffect.transform.position;
                p.z = this._origZ;
                this.targetEffect.transform.position = p;
            }
        }
        else
        {
            SetTransparent(_alpha);
        }

        _alpha += _delta;
    }

    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey(_eventType))
        {
            Messenger.RemoveListener<AnimationEvent>(_eventType, OnTransparent);
        }
    }

    #endregion

    #region Public variables

    public float speed = 1.0f;

    public bool autoZ;
    public bool isApply = true;

    public GameObject targetEffect;
    public GameObject targetInvertedEffect;

    #endregion
    #region Private variables

    bool _noEffect = true;
    float _duration = 0.0f;
    float _delta = 0.0f;
    float _startAlpha = 0.0f;
    float _alpha = 0.0f;
    float _endAlpha = 1.0f;
    float _origZ = 0.0f;
    string _eventType = "AE_TransparentEffect";

    #endregion
}
