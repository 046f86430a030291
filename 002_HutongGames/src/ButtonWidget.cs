/*
 * Shared base for tappable widgets: it turns press and release messages into a guarded Touch,
 * plays an optional click and wobble, and hands the real action to a subclass's DoTouch. Touch
 * checks the global in-progress counter, the widget's own busy flags and DoBreakTouch. It then
 * either calls DoTouch at once or starts the wobble. LateUpdate drives the wobble through
 * ReactionEffect until it ends, calls DoTouch unless asyncTouch already handled it, and marks the
 * touch complete. LateUpdate then eases the scale back over afterTouchSkipFrames frames. The
 * static __countTouchInProcess is shared by all instances and must be decremented once for every
 * increment.
 */
using FullInspector;
using Mage.Effects;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonWidget : BaseBehavior
{
    #region InspectorSettings
    [Serializable]
    public class ButtonWidgetSettings
    {
        [InspectorOrder(1.0f)]
        public GameObject widget;

        /// <summary>
        /// Not read in this class; subclasses check it in DoTouch before acting.
        /// </summary>
        [InspectorOrder(1.1)]
        public bool parentalGate = true;

        [InspectorOrder(1.2)]
        public bool isAudioEffect = true;

        /// <summary>
        /// When true, the press itself calls Touch, and the pressed-scale and release path is
        /// skipped.
        /// </summary>
        [InspectorOrder(1.3)]
        public bool useMouseDown;

        /// <summary>
        /// Filled in Awake from this object's Collider so that canExecute can toggle it.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public Collider widgetCollider;

        [InspectorHidePrimary]
        [SerializeField]
        protected bool _canExecute = true;
        [InspectorOrder(1.4)]
        [ShowInInspector]
        public bool canExecute
        {
            // Disabling also turns off the collider found in Awake; before Awake, or without a
            // collider, only the flag changes.
            set {
                _canExecute = value;
                if (widgetCollider != null)
                {
                    widgetCollider.enabled = value;
                }
            }
            get {
                return _canExecute;
            }
        }

        [InspectorComment("Wobble effect при нажатии")]
        [InspectorMargin(8)]
        [InspectorOrder(1.5)]
        public bool isTouchEffect = true;

        [InspectorShowIf("isTouchEffect")]
        [InspectorOrder(1.6)]
        public TouchEffectParameters touchEffect;

        [InspectorComment(CommentType.None, "Дополнительные параметры синхронизации touch")]
        [InspectorMargin(12)]
        [InspectorOrder(2.0f)]
        public bool showAdvncedMode;

        /// <summary>
        /// Number of LateUpdate frames over which the scale eases back after the touch completes; 0
        /// snaps back on the next LateUpdate.
        /// </summary>
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.1)]
        public int afterTouchSkipFrames;

        /// <summary>
        /// When true, Touch is refused while any ButtonWidget has a touch that has not completed.
        /// </summary>
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.2)]
        public bool ignoreMultiTouch = true;

        /// <summary>
        /// Takes effect only with isTouchEffect: DoTouch runs when the wobble starts, or
        /// asyncFrameRunTouch later, instead of when it ends.
        /// </summary>
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.3)]
        public bool asyncTouch;

        /// <summary>
        /// Zero or negative calls DoTouch inside Touch; otherwise the value is passed to
        /// MgCoroutineHelper.WaitThenCallback.
        /// </summary>
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.35)]
        public int asyncFrameRunTouch = 2;
    }

    [InspectorMargin(18)]
    [InspectorOrder(10.0f)]
    [InspectorCategory("Widget")]
    [InspectorHeader("Настройки поведения Widget")]
    public ButtonWidgetSettings widgetSettings;
    #endregion

    #region Protected vars
    protected const bool usingPlayMaker = true;

    protected const bool isNoAndroid = false;

    /// <summary>
    /// Touches started but not yet completed across every ButtonWidget; each decrement clamps it at
    /// zero.
    /// </summary>
    protected static int __countTouchInProcess = 0;
    #endregion

    #region Private vars
    /// <summary>
    /// True from Touch until LateUpdate finishes easing back, while _isWidgetTouchComplete is false
    /// only from Touch until the reaction ends, or until DoTouch returns when there is no effect.
    /// </summary>
    protected bool _isWidgetTouch = false;
    public bool isWidgetTouch
    {
        get { return _isWidgetTouch; }
    }

    protected bool _isWidgetTouchComplete = true;
    public bool isWidgetTouchComplete
    {
        get { return _isWidgetTouchComplete; }
    }

    /// <summary>
    /// Frames already spent easing back; reset to 0 when easing ends.
    /// </summary>
    protected int _countFrame = 0;

    private bool _isReaction = false;
    private float _startTime = 0;
    private Vector3 _initialScale = Vector3.one;
    private Vector3 _selectedScale = Vector3.one;
    /// <summary>
    /// Per-frame scale step that LateUpdate subtracts while easing back.
    /// </summary>
    private Vector3 _deltaScale = Vector3.zero;

    /// <summary>
    /// Set on press and cleared on exit, so a release counts only if the pointer stayed on the
    /// widget.
    /// </summary>
    private bool _isLeaveMouse = false;
    #endregion

    #region Static externs
    /// <summary>
    /// Clears the shared counter so ignoreMultiTouch stops blocking, without changing any
    /// instance's flags.
    /// </summary>
    public static void ResetTouchInProcess()
    {
        __countTouchInProcess = 0;
    }

    public static int countTouchInProcess
    {
        get {
            return __countTouchInProcess;
        }
    }
    #endregion

    #region Extern
    /// <summary>
    /// Picks the rest scale: touchEffect.initialScale if it is not zero, otherwise the widget's
    /// current local scale. For example, initialScale (0,0,0) with the widget at (2,2,1) gives
    /// (2,2,1). Missing effect parameters are created with defaults first.
    /// </summary>
    public void RefreshWidgetScale()
    {
        if (widgetSettings.touchEffect == null)
        {
            widgetSettings.touchEffect = new TouchEffectParameters();
        }

        _initialScale = widgetSettings.touchEffect.initialScale != Vector3.zero
                        ? widgetSettings.touchEffect.initialScale
                        : widgetSettings.widget.transform.localScale;

        _selectedScale = _initialScale;
        _deltaScale = Vector3.zero;
    }

    /// <summary>
    /// Sets the scale and then re-derives _initialScale, so the next press and wobble use the new
    /// base.
    /// </summary>
    public void UpdateWidgetScale(Vector3 widgetLocalScale)
    {
        widgetSettings.widget.transform.localScale = widgetLocalScale;
        RefreshWidgetScale();
    }

    /// <summary>
    /// Sets both the widget scale and the effect's initialScale; a non-zero effectInitialScale then
    /// wins over the widget scale in RefreshWidgetScale.
    /// </summary>
    public void UpdateWidgetScale(Vector3 widgetLocalScale, Vector3 effectInitialScale)
    {
        widgetSettings.widget.transform.localScale = widgetLocalScale;
        widgetSettings.touchEffect.initialScale = effectInitialScale;
        RefreshWidgetScale();
    }
    #endregion

    #region Actions private for inheritors
    protected virtual void DoAwake() { }

    protected virtual void DoStart() { }

    /// <summary>
    /// By default a touch is refused only when canExecute is false; subclasses add more conditions.
    /// </summary>
    protected virtual bool DoBreakTouch() {
        return !widgetSettings.canExecute;
    }

    protected virtual void DoTouch() { }

    protected virtual void DoDestroy() { }
    #endregion

    #region Actions Private
    protected void Touch()
    {
        if (widgetSettings.ignoreMultiTouch)
        {
            if (__countTouchInProcess > 0)
            {
                return;
            }
        }

        // A touch still running on this widget is ignored, while one that is only easing back is
        // allowed.
        if (_isWidgetTouch && !_isWidgetTouchComplete)
        {
            return;
        }

        if (DoBreakTouch())
        {
            return;
        }

        if (widgetSettings.isAudioEffect)
        {
            MgAudioHelper.Click(1f, null);
        }
        
        bool isEasingBack = _isWidgetTouch;
        _isWidgetTouch = true;
        _isWidgetTouchComplete = false;
        // Incremented before DoTouch can run, so ignoreMultiTouch also blocks other buttons during
        // this action.
        __countTouchInProcess++;

        if (widgetSettings.isTouchEffect)
        {
            // Captures the scale at tap time, overriding the value from RefreshWidgetScale,
            // unless the widget is still easing back from the previous tap.
            if (!isEasingBack)
            {
                _initialScale = widgetSettings.widget.transform.localScale;
            }
            _startTime = Time.time;
            _isReaction = true;

            // Without asyncTouch, DoTouch waits until ReactionEffect sees the wobble end.
            if(widgetSettings.asyncTouch)
            {
                if(widgetSettings.asyncFrameRunTouch <= 0)
                {
                    DoTouch();
                }
                else
                {
                    StartCoroutine(
                        MgCoroutineHelper.WaitThenCallback(widgetSettings.asyncFrameRunTouch, () =>
                        {
                            DoTouch();
                        })
                    );
                }
            }
        }
        else
        {
            // With no effect, DoTouch runs synchronously and the touch completes at once;
            // LateUpdate clears _isWidgetTouch after afterTouchSkipFrames frames and snaps the
            // scale to _initialScale.
            DoTouch();
            _isWidgetTouchComplete = true;
            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
        }
    }

    protected void ReactionEffect()
    {
        // The wobble's base target is _initialScale multiplied by extraScale, which WobbleReaction
        // may change through ref.
        Vector3 newScale = Vector3.Scale(_initialScale, widgetSettings.touchEffect.extraScale);
        // Normalised time since the tap; for example, duration 0.5 and 0.25 s elapsed gives 0.5.
        float value = (Time.time - _startTime) / widgetSettings.touchEffect.duration;
        // The returned flag decides whether the wobble continues; false ends it on this frame.
        _isReaction = widgetSettings.touchEffect.WobbleReaction(value, ref newScale);

        if (_isReaction)
        {
            if (widgetSettings.widget != null)
            {
                widgetSettings.widget.transform.localScale = newScale;
            }
        }
        else
        {
            // Splits the leftover offset into equal steps. For example, 0.1 above _initialScale on
            // each axis with afterTouchSkipFrames 4 gives 0.025, which LateUpdate subtracts on
            // four frames before snapping. With 0 skip frames the scale snaps on the next
            // LateUpdate.
            _deltaScale = widgetSettings.widget.transform.localScale - _initialScale;

            if (widgetSettings.afterTouchSkipFrames > 0)
            {
                _deltaScale = (1.0f / widgetSettings.afterTouchSkipFrames) * _deltaScale;
            }

            // With asyncTouch, DoTouch was already run or scheduled in Touch, so it is not
            // repeated here.
            if (!widgetSettings.asyncTouch)
            {
                DoTouch();
            }
            
            _isWidgetTouchComplete = true;

            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
        }
    }
    #endregion

    #region Unity Message
    /// <summary>
    /// Resets the touch flags, creates missing settings and defaults the target widget to this
    /// gameObject, so all later code can use widgetSettings.widget. DoAwake runs last so subclasses
    /// see this setup.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        _countFrame = 0;
        _isWidgetTouch = false;
        _isWidgetTouchComplete = true;

        if (widgetSettings == null)
        {
            widgetSettings = new ButtonWidgetSettings();
        }

        if (widgetSettings.widget == null) {
            widgetSettings.widget = gameObject;
        }

        widgetSettings.widgetCollider = gameObject.GetComponent<Collider>();

        RefreshWidgetScale();

        DoAwake();
    }

    /// <summary>
    /// Refreshes again so scale changes made after Awake are picked up before DoStart.
    /// </summary>
    private void Start() {
        RefreshWidgetScale();
        
        DoStart();
    }

    /// <summary>
    /// When canExecute is false the press returns before setting _isLeaveMouse, so the release also
    /// triggers nothing.
    /// </summary>
    private void OnMouseDownMT()
    {
        if (!widgetSettings.canExecute)
        {
            return;
        }

        if (widgetSettings.useMouseDown)
        {
            Touch();
        }
        else
        {
            // Shows the pressed scale; for example, _initialScale (1,1,1) with selectedScale
            // (0.9,0.9,1) gives (0.9,0.9,1).
            _selectedScale = Vector3.Scale(_initialScale, widgetSettings.touchEffect.selectedScale);

            if (widgetSettings.widget != null)
            {
                widgetSettings.widget.transform.localScale = _selectedScale;
            }
        }

        _isLeaveMouse = true;
    }

    private void OnMouseExitMT()
    {
        // Leaves the scale alone during a wobble, which sets the scale every frame.
        if (!widgetSettings.useMouseDown && !_isReaction)
        {
            if (widgetSettings.widget != null)
            {
                widgetSettings.widget.transform.localScale = _initialScale;
            }
        }

        _isLeaveMouse = false;
    }

    private void OnMouseUpAsButtonMT()
    {
        // Handled only in release mode; with useMouseDown the press has already called Touch.
        if (!widgetSettings.useMouseDown)
        {
            if (_isLeaveMouse)
            {
                if (widgetSettings.widget != null)
                {
                    // Restores the rest scale before Touch, so a wobble that captures the current
                    // scale starts from it rather than from the pressed scale.
                    widgetSettings.widget.transform.localScale = _initialScale;
                }

                Touch();
            }
        }
    }

    /// <summary>
    /// Easing back is checked before ReactionEffect, so the frame on which a reaction completes
    /// does not also subtract a step.
    /// </summary>
    private void LateUpdate() {
        if (_isWidgetTouch)
        {
            if (_isWidgetTouchComplete)
            {
                if (_countFrame >= widgetSettings.afterTouchSkipFrames)
                {
                    _countFrame = 0;

                    _isWidgetTouch = false;

                    if (widgetSettings.widget != null)
                    {
                        widgetSettings.widget.transform.localScale = _initialScale;
                    }
                }
                else
                {
                    widgetSettings.widget.transform.localScale -= _deltaScale;

                    _countFrame++;
                }
            }
        }

        if (_isReaction)
        {
            ReactionEffect();
        }
    }

    private void OnDestroy()
    {
        // Releases this widget's share of the shared counter if it is destroyed mid-touch, so
        // ignoreMultiTouch does not keep blocking other buttons.
        if (!_isWidgetTouchComplete)
        {
            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
        }

        DoDestroy();
    }
    #endregion
}
