/*
 * Runs promo animations through two ScenarioPlayer template objects: a reset scenario that returns
 * animations to their start and a play scenario that performs the promo. The constructor
 * deactivates both templates, requires a ScenarioPlayer on each, reads the reset scenario's script
 * for "*anim" lines to collect Animation and clip pairs, and gathers every Animation under the
 * root object. Each run clones a template into _activeScenario, whose setter deactivates and
 * destroys the previous clone and activates the new one. The coroutines then wait until the clone
 * deactivates itself. StopActiveScenario destroys the clone and stops every Animation under the
 * root that is still playing.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion {
    public class PromoAnimationScenario : IPromoAnimationItem {
        /// <summary>
        /// Template only; it stays inactive and is used solely as the source for Instantiate.
        /// </summary>
        private readonly GameObject _resetScenarioObj;
        private readonly List<AnimationData> _animationsToReset;

        private readonly GameObject _playScenarioObj;
        /// <summary>
        /// Captured once at construction, so Animations added under the root later are not stopped
        /// by StopActiveScenario.
        /// </summary>
        private readonly Animation[] _allAnimations;

        /// <summary>
        /// Latched like the flag in PromoAnimationClip: set on any failed constructor check and
        /// never cleared.
        /// </summary>
        private bool __disabled;
        private GameObject __activeScenario;


        public PromoAnimationScenario(GameObject rootAnimGObj, GameObject resetScenarioGObj, GameObject playScenarioGObj) {
            if (rootAnimGObj == null || resetScenarioGObj == null || playScenarioGObj == null) {
                __disabled = true;
                return;
            }

            // Deactivation happens before the ScenarioPlayer checks, so a template that fails them
            // is still left inactive, and clones made by Instantiate start inactive until the
            // _activeScenario setter activates them.
            resetScenarioGObj.SetActive(false);
            playScenarioGObj.SetActive(false);

            // Scenario players check
            if (playScenarioGObj.GetComponent<ScenarioPlayer>() == null) {
                __disabled = true;
                return;
            }
            var resetScenarioPlayer = resetScenarioGObj.GetComponent<ScenarioPlayer>();
            if (resetScenarioPlayer == null) {
                __disabled = true;
                return;
            }

            // Set normal data
            _resetScenarioObj = resetScenarioGObj;
            _animationsToReset = GetAnimationsFromResetScenario(resetScenarioPlayer);
            _playScenarioObj = playScenarioGObj;
            _allAnimations = rootAnimGObj.GetComponentsInChildren<Animation>();
        }


        public bool isPlaying {
            get;
            private set;
        }


        /// <summary>
        /// Only the two templates are re-checked; a destroyed root just leaves null entries in
        /// _allAnimations, which StopActiveScenario skips.
        /// </summary>
        private bool _disabled {
            get {
                if (!__disabled) {
                    if (_resetScenarioObj == null || _playScenarioObj == null) {
                        __disabled = true;
                    }
                }
                return __disabled;
            }
        }


        private GameObject _activeScenario {
            get {
                return __activeScenario;
            }

            // Assigning null is how callers destroy the running clone without starting a new one.
            set {
                if (__activeScenario != null) {
                    __activeScenario.SetActive(false);
                    GameObject.Destroy(__activeScenario);
                }
                __activeScenario = value;
                if (__activeScenario != null) {
                    __activeScenario.SetActive(true);
                }
            }
        }


        public void SetFirstFrame() {
            if (_disabled) {
                return;
            }
            StopActiveScenario();

            // Animations go to their first frame before the reset clone is spawned, so the reset
            // scenario starts from a known pose.
            foreach (var animData in _animationsToReset) {
                animData.SetFirstFrame();
            }

            // Unlike SetFirstFrameAsync this does not wait, so the reset clone stays alive until
            // the next Stop, run or OnDestroy replaces it.
            _activeScenario = GameObject.Instantiate(_resetScenarioObj);
        }


        public void Stop() {
            if (_disabled) {
                return;
            }
            StopActiveScenario();
        }


        public void OnDestroy() {
            _activeScenario = null;
            isPlaying = false;
        }


        /// <summary>
        /// Animations are stopped only when a clone was active; with no clone, anything still
        /// playing under the root is left alone.
        /// </summary>
        private void StopActiveScenario() {
            if (_activeScenario != null) {
                _activeScenario = null;

                foreach (var anim in _allAnimations) {
                    if (anim == null || !anim.isPlaying) {
                        continue;
                    }
                    anim.Stop();
                }
            }
        }


        #region Scenario Parser
        /// <summary>
        /// A line counts only when its first whitespace-separated token is exactly "*anim" and it
        /// has at least three tokens; the second token is the clip name. For example "*anim idle x"
        /// splits into ["*anim", "idle", "x"] and gives clip "idle". Lines with no resolvable
        /// object or no Animation on it are skipped silently.
        /// </summary>
        private List<AnimationData> GetAnimationsFromResetScenario(ScenarioPlayer scenario) {
            var resultArr = new List<AnimationData>();

            // Properties
            var objects = scenario.source_code.objects;
            const string tagAnim = "*anim";

            foreach (var line in scenario.source_code.lines) {
                // The substring test is a cheap filter before splitting; the exact first-token
                // check comes after the split.
                if (string.IsNullOrEmpty(line) || !line.Contains(tagAnim)) {
                    continue;
                }
                var lineElements = line.Split(new char[] {' ', '\r', '\n', '\t'}, StringSplitOptions.RemoveEmptyEntries);
                if (lineElements == null || lineElements.Length < 3 || lineElements[0] != tagAnim) {
                    continue;
                }

                // Clip
                var clip = lineElements[1];
                if (string.IsNullOrEmpty(clip)) {
                    continue;
                }

                // Object
                var aGObj = ParseGameObjectFromLine(line, objects);
                if (aGObj == null) {
                    continue;
                }

                // Animation Component
                var assetAnim = aGObj.GetComponent<Animation>();
                if (assetAnim == null) {
                    continue;
                }

                resultArr.Add(new AnimationData(assetAnim, clip));
            }

            return resultArr;
        }


        /// <summary>
        /// Returns the object for the first "&amp;object=" field whose data parses to an index
        /// inside the scenario's object array. A non-numeric or out-of-range field moves on to the
        /// next one, and the result is null when none fits or the indexed entry is not a
        /// GameObject.
        /// </summary>
        private GameObject ParseGameObjectFromLine(string line, UnityEngine.Object[] allScenarioObjects) {
            var elements = TextWithFields.ParseElements(line);

            foreach (var element in elements) {
                if (!TextWithFields.IsTag(element, "&object=")) {
                    continue;
                }

                var objIndexStr = element;
                TextWithFields.TagAndData(ref objIndexStr);

                var objIndex = -1;
                if (!int.TryParse(objIndexStr, out objIndex)) {
                    // int.TryParse sets its out value to 0 on failure, so resetting to -1 keeps a
                    // malformed field from selecting entry 0.
                    objIndex = -1;
                }

                if (objIndex >= 0 && objIndex < allScenarioObjects.Length) {
                    return allScenarioObjects[objIndex] as GameObject;
                }
            }

            return null;
        }


        /// <summary>
        /// Pairs an Animation with a clip name taken from the reset script; nothing is validated
        /// here, so SetFirstFrame passes the parsed values straight to CrossUtils.
        /// </summary>
        private struct AnimationData {
            private readonly Animation _animation;
            private readonly string _clipName;

            public AnimationData(Animation animation, string clipName) {
                _animation = animation;
                _clipName = clipName;
            }

            public void SetFirstFrame() {
                CrossUtils.SetFirstFrameOfAnimation(_animation, _clipName);
            }
        }
        #endregion


        #region IPromoAnimationItem
        /// <summary>
        /// Same steps as SetFirstFrame, but it also waits for the reset clone to deactivate itself,
        /// destroys it, and then waits one more end of frame.
        /// </summary>
        public IEnumerator SetFirstFrameAsync() {
            if (_disabled) {
                yield break;
            }
            StopActiveScenario();

            foreach (var animData in _animationsToReset) {
                animData.SetFirstFrame();
            }
            _activeScenario = GameObject.Instantiate(_resetScenarioObj);

            // The clone signals completion by turning itself inactive; the null assignment that
            // follows destroys it through the setter.
            yield return new WaitUntil(() => { return _activeScenario != null && !_activeScenario.activeSelf; });
            _activeScenario = null;

            yield return new WaitForEndOfFrame();
        }


        public IEnumerator PlayAsync() {
            if (_disabled) {
                yield break;
            }
            // isPlaying covers the span from spawning the play clone until that clone deactivates
            // itself.
            isPlaying = true;

            _activeScenario = GameObject.Instantiate(_playScenarioObj);
            yield return new WaitUntil(() => { return _activeScenario != null && !_activeScenario.activeSelf; });
            _activeScenario = null;

            isPlaying = false;
        }
        #endregion
    }
}
