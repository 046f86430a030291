/*
 * Drives the intro and background animations of a promo icon or banner through a small state
 * machine. Init or RefreshSettings locates the Animation component under CTRL and builds the clip
 * objects, leaving the state at Stop or Disabled. The public play, stop and reset calls then run
 * coroutines that move the state through Play and Reset and back to Stop. Icons record their
 * playback in a static counter shared by all instances. After its intro, an icon moves on to the
 * looping background automatically only in CustomManual mode; in ManualBckg mode,
 * PlayBackgroundClipAsync plays the background once on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoAnimationBehaviour : MonoBehaviour
    {
        #region enums
        /// <summary>
        /// Init lasts until GetAnimationComponent runs, which leaves Stop on success and Disabled
        /// on any missing piece. Reset covers an asynchronous rewind, and Play covers a running
        /// sequence or background clip.
        /// </summary>
        private enum State
        {
            Init,
            Reset,
            Play,
            Stop,
            Disabled
        }
        #endregion

        #region private static
        /// <summary>
        /// Shared by every instance, but only icons change it. Decrements stop at zero.
        /// </summary>
        private static int _activeIconAnimationsCounter = 0;
        #endregion

        #region serialized
        /// <summary>
        /// These fields are serialized, so they travel with a cloned object. The clip objects are
        /// not serialized, and RefreshSettings rebuilds them from the copied _settings.
        /// </summary>
        [SerializeField, HideInInspector]
        private PromoAnimationSettings _settings;
        [SerializeField, HideInInspector]
        private bool _isIcon;
        [SerializeField, HideInInspector]
        private int _bundleRevision;
        [SerializeField, HideInInspector]
        private string _logPrefix;
        #endregion

        #region private
        private PromoAnimationClip _introAnimation;
        private IPromoAnimationItem _bckgAnimation;
        /// <summary>
        /// Set on the first PlayAnimationSequence run; PlayBackgroundClipCoroutine refuses to play
        /// until it is true.
        /// </summary>
        private bool _firstAnimationSequencePlaybackStarted;

        private State __state = State.Init;
        #endregion

        #region access
        public static bool isIconBckgAnimationEnabled { get { return CPAnimRemoteSettings.iconSettings.useBckg; } }
        public static bool isAnyIconAnimationPlaying { get { return _activeIconAnimationsCounter > 0; } }
        public bool isPlaying { get { return _state == State.Play; } }

        /// <summary>
        /// Assigning the current value does nothing and logs nothing; only real transitions are
        /// logged.
        /// </summary>
        private State _state
        {
            get
            {
                return __state;
            }
            set
            {
                if (__state == value)
                    return;
                __state = value;
                Log("changed state to ", __state);
            }
        }

        private AppSettings.PromoSettings _appSettings {
            get { return AppSettings.instance.promo; }
        }
        private AppSettings.PromoSettings.PromoUsageAnalyticsLog _logSettings {
            get { return _appSettings.promoUsageLog.animation; }
        }
        #endregion

        #region unity
        /// <summary>
        /// The clip objects get to stop their own work, and an object destroyed while playing gives
        /// back its share of the icon counter.
        /// </summary>
        private void OnDestroy()
        {
            // stop necessary coroutines
            if (_bckgAnimation != null)
                _bckgAnimation.OnDestroy();
            if (_introAnimation != null)
                _introAnimation.OnDestroy();

            // change animation counter
            if (_state == State.Play)
                RegisterAnimationPlayback(false);
        }
        #endregion

        #region public
        /// <summary>
        /// A null settings object is replaced by defaults rather than rejected, so
        /// GetAnimationComponent always has settings to read.
        /// </summary>
        public void Init(int bundleRevision, bool isIcon, PromoAnimationSettings settings)
        {
            _bundleRevision = bundleRevision;
            _isIcon = isIcon;

            if (settings == null)
            {
                LogError("Init() call: you passed empty settings set. Default values will be used!");

                _settings = new PromoAnimationSettings();
            }
            else
            {
                _settings = settings;
            }

            GetAnimationComponent();
        }

        /// <summary>
        /// Meant for an object whose serialized fields were copied in: it rebuilds the
        /// non-serialized clip objects through GetAnimationComponent.
        /// </summary>
        public void RefreshSettings()
        {
            if (_settings == null)
            {
                LogError("RefreshSettings() call: copy has empty settings set. Default values will be used!");

                _settings = new PromoAnimationSettings();
            }

            // Increments first so that a setup which does not end playing can take the same count
            // back off.
            RegisterAnimationPlayback(true);
            GetAnimationComponent();
            if (_state != State.Play)
                RegisterAnimationPlayback(false);
        }

        /// <summary>
        /// In Init or Disabled state the callback runs at once, synchronously. Otherwise any
        /// running sequence is stopped first and the callback runs when the rewind coroutine ends.
        /// </summary>
        public void ResetToFirstFrameAsync(Action callback = null)
        {
            switch (_state)
            {
                case State.Init:
                    LogError("ResetToFirstFrameAsync() call is prohibited. Call Init() or RefreshSettings() first!");
                    if (callback != null) callback();
                    break;
                case State.Disabled:
                    Log("ResetToFirstFrameAsync() won't be started: animation playback is disabled");
                    if (callback != null) callback();
                    break;
                default:
                    Log("ResetToFirstFrameAsync() started");
                    StopAnimationRun();
                    StartCoroutine(SetFirstFrameAsync(callback));
                    break;
            }
        }

        /// <summary>
        /// Same contract as ResetToFirstFrameAsync, but the target pose is the intro's last frame
        /// with the background at its first frame.
        /// </summary>
        public void ResetToIdleAsync(Action callback = null)
        {
            switch (_state)
            {
                case State.Init:
                    LogError("ResetToIdleAsync() call is prohibited. Call Init() or RefreshSettings() first!");
                    if (callback != null) callback();
                    break;
                case State.Disabled:
                    Log("ResetToIdleAsync() won't be started: animation playback is disabled");
                    if (callback != null) callback();
                    break;
                default:
                    Log("ResetToIdleAsync() started");
                    StopAnimationRun();
                    StartCoroutine(SetIdleFrameCoroutine(callback));
                    break;
            }
        }

        /// <summary>
        /// Returns true when a sequence was started or is already running, and false in Init or
        /// Disabled state. From Reset, the rewind coroutine is stopped before the sequence starts;
        /// from Stop it starts directly.
        /// </summary>
        public bool PlayAnimationSequence()
        {
            switch (_state)
            {
                case State.Init:
                    LogError("Play() call is prohibited. Call Init() or RefreshSettings() first!");
                    break;
                case State.Disabled:
                    Log("Play() won't be started: animation playback is disabled");
                    break;
                case State.Play:
                    Log("Play() is already working!");
                    return true;
                default:
                    Log("Play() started");
                    if (_state == State.Reset)
                        StopAnimationRun();
                    StartCoroutine(PlayAnimationSequenceAsync());
                    return true;
            }
            return false;
        }

        /// <summary>
        /// From Play or Reset, coroutines are stopped and both clips snap to their first frame
        /// synchronously, with no callback.
        /// </summary>
        public void StopAnimationSequence()
        {
            switch (_state)
            {
                case State.Init:
                    LogError("Stop() call is prohibited. Call Init() or RefreshSettings() first!");
                    break;
                case State.Disabled:
                    Log("Stop() won't be started: animation playback is disabled");
                    break;
                case State.Stop:
                    Log("Stop() won't be executed: animation isn't playing");
                    break;
                default:
                    StopAnimationRun();
                    QuickSetFirstFrame();
                    break;
            }
        }

        /// <summary>
        /// Runs the manual background playback as a coroutine; all checks happen inside
        /// PlayBackgroundClipCoroutine.
        /// </summary>
        public void PlayBackgroundClipAsync(Action callback = null)
        {
            StartCoroutine(PlayBackgroundClipCoroutine(callback));
        }

        /// <summary>
        /// Returns 0 when no intro clip was built: before initialization, when disabled, or when
        /// useIntro is off.
        /// </summary>
        public float GetIntroClipLength()
        {
            if ((_state == State.Disabled) || (_state == State.Init) || !_settings.useIntro)
                return 0;
            return _introAnimation.GetClipLength();
        }
        #endregion

        #region private
        /// <summary>
        /// Expected hierarchy: a CTRL object, then a direct child ICO_CTRL for icons or BANNER_CTRL
        /// for banners, with an Animation component on it or below it. Every early return leaves
        /// the state Disabled. Success leaves it Stop.
        /// </summary>
        private void GetAnimationComponent()
        {
            if (!_settings.disabled)
            {
                #region find strings
                GameObject ctrl = gameObject.FindChild("CTRL");

                if (ctrl == null)
                {
                    LogError("GetAnimation() failed: No child object named '", "CTRL", "' found. Animation playback is disabled");
                    _state = State.Disabled;
                    return;
                }

                string childName = !_isIcon ? "BANNER_CTRL" : "ICO_CTRL";

                // Transform.Find with a plain name searches only the direct children of CTRL.
                Transform child = ctrl.transform.Find(childName);

                if (child == null)
                {
                    LogError("GetAnimation() failed: No child object named '", childName, "' found. Animation playback is disabled");
                    _state = State.Disabled;
                    return;
                }
                Animation animationComp = child.GetComponentInChildren<Animation>();
                #endregion
                if (animationComp != null)
                {
                    #region clean-up
                    // Stops any autoplay and clears the default clip, so nothing plays until this
                    // behaviour starts a named clip.
                    animationComp.Stop();
                    animationComp.playAutomatically = false;
                    animationComp.clip = null;
                    #endregion

                    #region init clips
                    // The intro clip must be named "intro" when useIntro is set; otherwise the
                    // whole controller is disabled.
                    if (_settings.useIntro)
                        if (animationComp["intro"] != null)
                        {
                            _introAnimation = new PromoAnimationClip(animationComp, "intro");
                        }
                        else
                        {
                            LogError("GetAnimation() failed: No intro animation found. Animation playback is disabled");
                            animationComp = null;
                            _state = State.Disabled;
                            return;
                        }

                    // The background is tried first as a single "background" clip. Otherwise, when
                    // the bundle revision supports scenarios, it is built from
                    // CTRL/Scenarios/background/reset and play.
                    if (_settings.useBckg)
                    {
                        if (animationComp["background"] != null)
                        {
                            _bckgAnimation = new PromoAnimationClip(animationComp, "background");
                        }
                        else
                        {
                            bool revisionSupportsLimitedScenarios = PromoBundleRevisions.DoesRevisionSupportScenario(_bundleRevision);

                            if (!revisionSupportsLimitedScenarios)
                            {
                                LogError("GetAnimation() failed: background animation should consist of single clip, which can't be found! Animation playback is disabled");
                                animationComp = null;
                                _state = State.Disabled;
                                return;
                            }

                            Transform scenarioParent = ctrl.transform.Find("Scenarios");
                            if (scenarioParent != null)
                            {
                                Transform bckgScenarioParent = scenarioParent.Find("background");
                                if (bckgScenarioParent != null)
                                {
                                    Transform resetScenario = bckgScenarioParent.Find("reset");
                                    Transform playScenario = bckgScenarioParent.Find("play");
                                    if (resetScenario != null && playScenario != null)
                                    {
                                        // The scenario drives the controlled child object, using
                                        // the reset and play objects found under the Scenarios
                                        // hierarchy.
                                        _bckgAnimation = new PromoAnimationScenario(child.gameObject, resetScenario.gameObject, playScenario.gameObject);
                                    }
                                    else
                                    {
                                        LogError("GetAnimation() failed: background animation should have both 'reset' and 'play' scenarios! Animation playback is disabled");
                                        animationComp = null;
                                        _state = State.Disabled;
                                        return;
                                    }
                                }
                                else
                                {
                                    LogError("GetAnimation() failed: can not find background scenarios parent ('", "background", "')! Animation playback is disabled");
                                    animationComp = null;
                                    _state = State.Disabled;
                                    return;
                                }
                            }
                            else
                            {
                                LogError("GetAnimation() failed: can not find scenarios parent ('", "Scenarios", "')! Animation playback is disabled");
                                animationComp = null;
                                _state = State.Disabled;
                                return;
                            }

                        }
                    }
                    #endregion

                    Log("GetAnimation(): Successfully initialized");
                    // Reached also when both useIntro and useBckg are off; later calls then skip
                    // all clip work because of the same settings checks.
                    _state = State.Stop;
                }
                else
                {
                    LogError("GetAnimation() failed: No animation component found on object '", childName, "'. Animation playback is disabled");
                    _state = State.Disabled;
                }
            }
            else
            {
                Log("Init(): animation playback disabled through settings");
                _state = State.Disabled;
            }
        }

        /// <summary>
        /// StopAllCoroutines ends every coroutine on this behaviour, including nested clip
        /// coroutines started through it. Then both clips are stopped, a Play state gives back its
        /// counter share, and the state becomes Stop.
        /// </summary>
        private void StopAnimationRun()
        {
            StopAllCoroutines();
            if (_settings.useIntro)
                _introAnimation.Stop();
            if (_settings.useBckg)
                _bckgAnimation.Stop();
            if (_state == State.Play)
                RegisterAnimationPlayback(false);
            _state = State.Stop;
        }

        /// <summary>
        /// Banners never touch the counter. For icons, true adds one, and false removes one only
        /// while the count is positive.
        /// </summary>
        private void RegisterAnimationPlayback(bool enable)
        {
            if (!_isIcon)
                return;

            if (enable)
                _activeIconAnimationsCounter++;
            else if (_activeIconAnimationsCounter > 0)
                _activeIconAnimationsCounter--;
        }
        #endregion

        #region logging
        /// <summary>
        /// Info messages appear only when animation logging is enabled in AppSettings; LogError
        /// below always logs.
        /// </summary>
        private void Log(params object[] text)
        {
            if (!_logSettings.enabled)
                return;
            // The prefix is built once from the object's name and then kept. Because it is
            // serialized, a clone carries the prefix that was already set.
            if (string.IsNullOrEmpty(_logPrefix))
                _logPrefix = "Animation (" + gameObject.name + ")";
            CrossLogger.LogMsg(CrossLogger.MessageType.Info, _logSettings.messageColor, _logPrefix, text);
        }
        private void LogError(params object[] text)
        {
            if (string.IsNullOrEmpty(_logPrefix))
                _logPrefix = "Animation (" + gameObject.name + ")";
            CrossLogger.LogErrorMsg(_logPrefix, text);
        }
        #endregion

        #region coroutines
        /// <summary>
        /// Plays the background once for an icon in ManualBckg mode. Every refusal calls the
        /// callback and ends. The checks run in this order: banner, wrong control type, not
        /// initialized, disabled, background off.
        /// </summary>
        public IEnumerator PlayBackgroundClipCoroutine(Action callback = null)
        {
            if (!_isIcon)
            {
                LogError("PlayBackgroungClip() won't be started: manual animation control is not available for banners.");
                if (callback != null) callback();
                yield break;
            }
            if (_appSettings.iconAnimationControlType != IconAnimationControlType.ManualBckg)
            {
                LogError("PlayBackgroungClip() won't be started: you need to enable bckg animation manual playback in AppSettings (set 'iconAnimationControlType' option to 'ManualBckg').");
                if (callback != null) callback();
                yield break;
            }
            if (_state == State.Init)
            {
                LogError("PlayBackgroungClip() call is prohibited. Call Init() or RefreshSettings() first!");
                if (callback != null) callback();
                yield break;
            }
            if (_state == State.Disabled)
            {
                Log("PlayBackgroungClip() won't be started: animation playback is disabled");
                if (callback != null) callback();
                yield break;
            }
            if (!_settings.useBckg)
            {
                Log("bckg animation is disabled");
                if (callback != null) callback();
                yield break;
            }

            Log("PlayBackgroungClip() started");

            // A pending rewind is cancelled, which leaves the state Stop before the checks below.
            if (_state == State.Reset)
                StopAnimationRun();

            // Manual background playback is allowed only after PlayAnimationSequence has started
            // at least once.
            if (!_firstAnimationSequencePlaybackStarted)
            {
                Log("intro animation has not been played yet");
                if (callback != null) callback();
                yield break;
            }

            // If a clip is already playing, this waits for the intro, or else the background, to
            // finish. It then reports Stop and calls back without playing the background again.
            if (_state == State.Play)
            {
                Log("waiting for playing animation to stop");
                if (_settings.useIntro && _introAnimation.isPlaying)
                {
                    yield return new WaitUntil(() => { return !_introAnimation.isPlaying; });
                }
                else if (_bckgAnimation.isPlaying)
                {
                    yield return new WaitUntil(() => { return !_bckgAnimation.isPlaying; });
                }

                _state = State.Stop;
                if (callback != null) callback();
                yield break;
            }

            // The counter is raised for the single play and lowered once PlayAsync completes.
            RegisterAnimationPlayback(true);

            _state = State.Play;
            Log("play bckg animation");
            yield return StartCoroutine(_bckgAnimation.PlayAsync());
            _state = State.Stop;

            RegisterAnimationPlayback(false);

            if (callback != null) callback();
        }

        /// <summary>
        /// The idle pose is the intro's last frame with the background rewound. The two rewinds run
        /// one after the other, and Stop is set only after both finish.
        /// </summary>
        private IEnumerator SetIdleFrameCoroutine(Action callback)
        {
            _state = State.Reset;
            if (_settings.useIntro)
                yield return StartCoroutine(_introAnimation.SetLastFrameAsync());

            if (_settings.useBckg)
                yield return StartCoroutine(_bckgAnimation.SetFirstFrameAsync());

            _state = State.Stop;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Synchronous counterpart of SetFirstFrameAsync, in the same order: background first, then
        /// intro.
        /// </summary>
        private void QuickSetFirstFrame()
        {
            if (_settings.useBckg)
                _bckgAnimation.SetFirstFrame();
            if (_settings.useIntro)
                _introAnimation.SetFirstFrame();
        }

        /// <summary>
        /// Rewinds the background and then the intro, each waiting for the previous one. The state
        /// stays Reset until both are done.
        /// </summary>
        private IEnumerator SetFirstFrameAsync(Action callback)
        {
            _state = State.Reset;
            if (_settings.useBckg)
                yield return StartCoroutine(_bckgAnimation.SetFirstFrameAsync());

            if (_settings.useIntro)
                yield return StartCoroutine(_introAnimation.SetFirstFrameAsync());

            _state = State.Stop;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// The counter is raised together with the Play state, and every early exit below lowers it
        /// again.
        /// </summary>
        private IEnumerator PlayAnimationSequenceAsync()
        {
            _state = State.Play;
            RegisterAnimationPlayback(true);

            if (!_firstAnimationSequencePlaybackStarted)
            {
                _firstAnimationSequencePlaybackStarted = true;
            }

            if (_settings.useIntro)
            {
                Log("play intro animation");

                yield return StartCoroutine(_introAnimation.PlayAsync());
                // An icon whose control type is anything other than CustomManual stops here after
                // its intro. Banners always go on to the optional switch delay and the background
                // loop.
                if (_isIcon && _appSettings.iconAnimationControlType != IconAnimationControlType.CustomManual)
                {
                    // if ctrl is initialized in banner or ctrl is initialized in icon within pmr (play back control) mode
                    //      then continue playing automatically

                    Log("animation sequence stopped. Switching to manual control.");
                    _state = State.Stop;
                    RegisterAnimationPlayback(false);
                    yield break;
                }
                // A fresh delay value is drawn from switchDelay each time the sequence runs.
                if (_settings.useSwitchDelay)
                {
                    float delay = _settings.switchDelay.GetRandomValue();

                    Log("wait switch delay (", delay, " sec)");

                    yield return new WaitForSeconds(delay);
                }
            }
            else
            {
                Log("intro animation is disabled");
                if (_isIcon && _appSettings.iconAnimationControlType != IconAnimationControlType.CustomManual)
                {
                    // if ctrl is initialized in banner or ctrl is initialized in icon within pmr (play back control) mode
                    //      then continue playing automatically

                    Log("animation sequence stopped. Switching to manual control.");
                    _state = State.Stop;
                    RegisterAnimationPlayback(false);
                    yield break;
                }
            }
            if (_settings.useBckg)
            {
                // This loop never exits by itself; only StopAnimationRun or destruction of the
                // object ends it. A new bckgDelay value is drawn between repeats.
                while (true)
                {
                    Log("play bckg animation");

                    yield return StartCoroutine(_bckgAnimation.PlayAsync());

                    if (_settings.useBckgDelay)
                    {
                        float delay = _settings.bckgDelay.GetRandomValue();

                        Log("wait bckg delay (", delay, " sec)");

                        yield return new WaitForSeconds(delay);
                    }
                }
            }
            else
            {
                Log("bckg animation is disabled");
            }
        }
        #endregion
    }
}
