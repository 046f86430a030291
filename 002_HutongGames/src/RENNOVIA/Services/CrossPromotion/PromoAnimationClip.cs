/*
 * Wraps one named clip on a legacy Animation component so it can be put on its first or last
 * frame, played as a coroutine, stopped and measured. Every operation first reads the _disabled
 * property. That property re-checks that the component and the clip still exist, and once the
 * check fails it latches, so every later call becomes a no-op. isPlaying is true only while
 * PlayAsync is waiting, and OnDestroy clears it.
 */
using System.Collections;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
    public class PromoAnimationClip : IPromoAnimationItem {
        private readonly Animation _animation;
        private readonly string _clipName;

        /// <summary>
        /// Latched flag that never returns to false; when the constructor sets it, _animation and
        /// _clipName are left null.
        /// </summary>
        private bool __disabled;


        public PromoAnimationClip(Animation animation, string clipName) {
            if (!CheckAnimationAvailability(animation, clipName)) {
                __disabled = true;
                return;
            }
            _animation = animation;
            _clipName = clipName;
        }


        public bool isPlaying {
            get;
            private set;
        }


        private bool _disabled {
            get {
                // Re-checking on each read catches a component destroyed after construction, since
                // Unity's overloaded null comparison makes a destroyed Animation compare equal to
                // null.
                if (!__disabled && !CheckAnimationAvailability(_animation, _clipName)) {
                    __disabled = true;
                }
                return __disabled;
            }
        }


        public void SetFirstFrame() {
            if (_disabled) {
                return;
            }
            CrossUtils.SetFirstFrameOfAnimation(_animation, _clipName);
        }


        public void Stop() {
            if (_disabled) {
                return;
            }
            if (_animation.IsPlaying(_clipName)) {
                _animation.Stop(_clipName);
            }
        }

        public void OnDestroy() {
            isPlaying = false;
        }


        public float GetClipLength() {
            // A disabled clip reports length 0, so a caller adding up durations gets nothing from
            // it.
            return !_disabled ? _animation[_clipName].length : 0f;
        }


        private bool CheckAnimationAvailability(Animation anim, string clip) {
            // All three conditions must hold: a component, a non-empty clip name, and a clip state
            // of that name on the component.
            return anim != null && !string.IsNullOrEmpty(clip) && anim[clip] != null;
        }


        public IEnumerator SetFirstFrameAsync() {
            if (_disabled) {
                yield break;
            }
            CrossUtils.SetFirstFrameOfAnimation(_animation, _clipName);
            yield return new WaitForEndOfFrame();
        }


        public IEnumerator SetLastFrameAsync() {
            if (_disabled) {
                yield break;
            }
            CrossUtils.SetLastFrameOfAnimation(_animation, _clipName);
            yield return new WaitForEndOfFrame();
        }


        public IEnumerator PlayAsync() {
            if (_disabled) {
                yield break;
            }
            isPlaying = true;

            _animation.Play(_clipName);
            // Waits until the whole component stops playing, not only this clip, so another clip
            // playing on the same component keeps this coroutine waiting.
            yield return new WaitUntil(() => { return _animation != null && !_animation.isPlaying; });

            isPlaying = false;
        }
    }
}
