/*
 * Drives an on-screen tutorial hand that fades in over a source object or point, taps, optionally
 * drags a stripped copy of that object through one or more targets, then fades out and repeats
 * after a delay. OnEnter picks a help level from PlayerPrefs, lowering it after long absences.
 * OnUpdate starts HandAppearing once the wake time passes and no cycle is running. HandAppearing
 * chains into HandMoveCoroutine legs and then HandDisappearing, or goes straight to
 * HandDisappearing when only a tap is wanted. A background coroutine raises the level, and so
 * lengthens the delay, on quick successive successes, and lowers it after stretches of touching
 * without success. The coroutines share _moveInProcess, _handAwakeTime, _curModeIndex and the
 * clone and tap-effect objects, and ResetHand stops them all.
 */
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// PlayMaker action that only calls Finish when help is switched off, so on the normal path it
    /// stays active and OnUpdate runs every frame while its state is active.
    /// </summary>
    [ActionCategory("FF3_DK")]
    public class DK_HelpHandControl : FsmStateAction
    {
        /// <summary>
        /// Source of the gesture: OriginalGO when set, otherwise OriginalPos. TargetGO, when set,
        /// replaces TargetPos[0] as the first destination; later entries of TargetPos are visited
        /// in order.
        /// </summary>
        [ActionSection("Movement Parameters")]
        public FsmGameObject OriginalGO;
        public FsmVector3 OriginalPos;
        public FsmGameObject TargetGO;
        public FsmVector3[] TargetPos;
        /// <summary>
        /// When true, x and y come from the source or target while the hand keeps its own z.
        /// </summary>
        public FsmBool UseOwnerZ;
        public FsmFloat MoveSpeed;
        public FsmBool OnlyTap;
        public FsmBool SmoothMoving;

        [ActionSection("Hand Behaviour Parameters")]
        public FsmFloat AppearingTime;
        public FsmFloat DisappearingTime;
        public FsmVector3 ScaleVector;
        public FsmVector3 OffsetVector;
        public FsmFloat RotationAngle;

        [ActionSection("Action Bool Variables")]
        public FsmBool Success;
        public FsmBool ActiveSwitch;
        public FsmBool ForceHand;
        public FsmBool SkillManagerSwitch;

        [ActionSection("Additional Section")]
        public FsmBool SlowTime;
        public FsmBool TrackOriginalGO;
        public FsmBool WaitForAnimEnd;

        [ActionSection("Action Section")]
        public FsmEventTarget HandManager;
        public FsmEvent MoveFinishedAction;

        [ActionSection("Destroy Components")] 
        public FsmBool AllColliders;
        public FsmBool FSM;
        public FsmBool iTween;
        public FsmBool Animations;
        public FsmBool Rigidbody;
        public FsmBool resetScale = true;
        public FsmBool ResetShader;

        private string _levelName;
        /// <summary>
        /// Help level 0–3, used as the row of modes and persisted per scene. A lower level means
        /// shorter waits, so more help.
        /// </summary>
        private int _levelHandMode;
        /// <summary>
        /// Column of modes: 0 for the first wait after entry or a level change, 1 after the hand
        /// has tapped or finished a move.
        /// </summary>
        private int _curModeIndex;

        /// <summary>
        /// Wake delays in seconds, indexed [level][column]. For example, level 2 waits 12 s at
        /// first and then 18 s between later hints. The rows are only filled in OnEnter.
        /// </summary>
        private int[][] modes = new int[4][];

        /// <summary>
        /// True from the moment a hand cycle starts until it ends or is reset. It keeps OnUpdate
        /// from starting a second cycle.
        /// </summary>
        private bool _moveInProcess;
        /// <summary>
        /// Keeps HandTracker looping; HandMoveCoroutine clears it when the drag begins.
        /// </summary>
        private bool _trackGO;

        /// <summary>
        /// Wall-clock time at which OnUpdate may start the next hand cycle.
        /// </summary>
        private System.DateTime _handAwakeTime;

        /// <summary>
        /// Rest pose captured on entry. HandAppearing grows and tilts away from it, and
        /// HandDisappearing returns to it.
        /// </summary>
        private Quaternion _startRotation;
        private Vector3 _startScale;

        /// <summary>
        /// Copy of OriginalGO made by CreateClone. This action owns it and destroys it on reset or
        /// fade-out.
        /// </summary>
        private GameObject _GOInstance;
        private Vector3 _startGOscale;

        private GameObject _TapEffectGOPrefab;

        //DEBUG
        private System.DateTime _lastSuccessTimeDebug;
        private System.DateTime _lastClickTimeDebug;
        private System.DateTime _skillDecreasedTimeDebug;
        private bool _ChildAFKDebug;

        Coroutine _HandTracker;
        Coroutine _HandDisappearing;
        Coroutine _HandAppearing;
        Coroutine _HandMoveCoroutine;

        /// <summary>
        /// MoveSpeed as it was on entry, restored after SlowTime multiplies it by 10.
        /// </summary>
        private float _MoveSpeedBuff;
        /// <summary>
        /// Index into TargetPos of the leg being travelled; reset to 0 whenever the hand is reset
        /// or fades out.
        /// </summary>
        private int _currentPosIndex;

        private bool _handForceGO;

        /// <summary>
        /// Inspector defaults. The UseVariable fields start unbound, so they must be wired to FSM
        /// variables before OnEnter reads them.
        /// </summary>
        public override void Reset()
        {
            OriginalGO = new FsmGameObject { UseVariable = true };
            OriginalPos = new FsmVector3 { UseVariable = true };
            TargetGO = new FsmGameObject { UseVariable = true };
            UseOwnerZ = true;
            MoveFinishedAction = null;
            MoveSpeed = 600f;
            OnlyTap = false;
            SmoothMoving = true;
            AppearingTime = 0.7f;
            DisappearingTime = 0.5f;
            ScaleVector = new Vector3(0.3f, 0.3f, 1f);
            OffsetVector = new FsmVector3 { UseVariable = true };
            RotationAngle = 45;
            Success = new FsmBool { UseVariable = true };
            ActiveSwitch = new FsmBool { UseVariable = true };
            ForceHand = new FsmBool { UseVariable = true };
            SkillManagerSwitch = new FsmBool { UseVariable = true };
            SlowTime = false;
            TrackOriginalGO = false;
            WaitForAnimEnd = true;
            AllColliders = true;
            FSM = true;
            iTween = false;
            Animations = true;
            Rigidbody = false;
            ResetShader = false;
        }

        public override void OnEnter()
        {
            // A stored 0 under this key switches help off: the hand's parent is hidden and the
            // action finishes before modes is filled.
            if (PlayerPrefs.GetInt("FF1/HelpHand") == 0)
            {
                Owner.transform.parent.gameObject.SetActive(false);
                Finish();
                return;
            }
            
            System.DateTime now = System.DateTime.Now;

            _levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            // With no stored session date, _levelHandMode keeps its current field value, which is
            // 0 for a fresh instance, and that value is written back below.
            if (PlayerPrefs.HasKey("Total/" + _levelName + "_LastSessionDate"))
            {
                string lastSessionTime = PlayerPrefs.GetString("Total/" + _levelName + "_LastSessionDate");
                int halfMonthPeriod = 10;

                // The '/' in the pattern is the current culture's date separator, as in the
                // ToString call that writes this value, so the two match while the culture is
                // unchanged. A value that does not match makes ParseExact throw a FormatException.
                System.DateTime lastSessionDateTime = System.DateTime.ParseExact(lastSessionTime, "MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture);
                // Whole days since the last entry into this scene.
                int time = (now - lastSessionDateTime).Days;

                if (PlayerPrefs.HasKey("Total/" + _levelName + "_HandMode"))
                {
                    _levelHandMode = PlayerPrefs.GetInt("Total/" + _levelName + "_HandMode");
                    // Each 10 days away lowers the level by one, capped at three steps. For
                    // example, 25 days away falls in the 20–29 band, so a stored level 3 becomes
                    // 1.
                    _levelHandMode = time < halfMonthPeriod * 3 ? (time < halfMonthPeriod * 2 ? (time < halfMonthPeriod ? _levelHandMode : _levelHandMode - 1) : _levelHandMode - 2) : _levelHandMode - 3;
                    _levelHandMode = (_levelHandMode >= 0) ? _levelHandMode : 0;
                }
                else
                {
                    _levelHandMode = 0;
                }
            }

            // Stamping today's date here restarts the absence count on every entry.
            PlayerPrefs.SetString("Total/" + _levelName + "_LastSessionDate", now.ToString("MM/dd/yyyy"));
            PlayerPrefs.SetInt("Total/" + _levelName + "_HandMode", _levelHandMode);

            modes[0] = new int[] {4, 6};
            modes[1] = new int[] {8, 12};
            modes[2] = new int[] {12, 18};
            modes[3] = new int[] {16, 24};

            Success.Value = false;
            SkillManagerSwitch.Value = true;
            _handForceGO = ForceHand.Value;
            _MoveSpeedBuff = MoveSpeed.Value;

            // Only the z tilt is kept, so the hand rests flat in x and y.
            _startRotation = Quaternion.Euler(new Vector3(0f, 0f, Owner.transform.eulerAngles.z));
            _startScale = Owner.transform.localScale;

            // First wake time. With a fresh level 0 and column 0, the hand appears 4 s after
            // entry.
            _handAwakeTime = System.DateTime.Now.AddSeconds(modes[_levelHandMode][_curModeIndex]);

            {
            // The hand starts fully transparent; HandAppearing raises its alpha.
            Color handColor = Owner.GetComponent<Renderer>().material.color;

            handColor.a = 0f;
            Owner.GetComponent<Renderer>().material.color = handColor;

            _currentPosIndex = 0;

            ActiveSwitch.Value = true;

            // Runs an endless per-frame loop that tracks touches and successes alongside OnUpdate.
            StartCoroutine(HandManageUdpateCoroutine());
            }
        }

        public override void OnUpdate()
        {
            // ForceHand is consumed here. Setting the wake time to now lets the hand start this
            // frame if no cycle is in progress.
            if (ForceHand.Value)
            {
                ActiveSwitch.Value = true;
                ForceHand.Value = false;
                _handAwakeTime = System.DateTime.Now;
            }

            if (ActiveSwitch.Value)
            {
                if (System.DateTime.Now >= _handAwakeTime  && !_moveInProcess)
                {
                    // The hand is snapped to the source every frame while waiting, so it starts
                    // from the source's latest position.
                    if (OriginalGO.Value != null)
                    {
                        if (UseOwnerZ.Value)
                        {
                            Owner.transform.position = new Vector3(OriginalGO.Value.transform.position.x + OffsetVector.Value.x, OriginalGO.Value.transform.position.y + OffsetVector.Value.y, Owner.transform.position.z);
                        }
                        else
                        {
                            Owner.transform.position = OriginalGO.Value.transform.position + OffsetVector.Value;
                        }

                        // With WaitForAnimEnd on, the start is held until neither the object nor
                        // its parent reports a playing animation, and it is retried on each later
                        // frame. This path reads the object's parent, so the object must have one.
                        if (!OriginalGO.Value.transform.parent.gameObject.IsAnimationPlaying(string.Empty, true) && !OriginalGO.Value.transform.gameObject.IsAnimationPlaying(string.Empty, false) && WaitForAnimEnd.Value)
                        {
                            _moveInProcess = true;
                            _HandAppearing = StartCoroutine(HandAppearing(AppearingTime.Value));
                        }
                        else if (!WaitForAnimEnd.Value)
                        {
                            _moveInProcess = true;
                            _HandAppearing = StartCoroutine(HandAppearing(AppearingTime.Value));
                        }
                    }
                    else
                    {
                        // A fixed point needs no animation wait, so the cycle starts at once.
                        if (UseOwnerZ.Value)
                        {
                            Owner.transform.position = new Vector3(OriginalPos.Value.x + OffsetVector.Value.x, OriginalPos.Value.y + OffsetVector.Value.y, Owner.transform.position.z);
                        }
                        else
                        {
                            Owner.transform.position = OriginalPos.Value + OffsetVector.Value;
                        }
                        _moveInProcess = true;
                        _HandAppearing = StartCoroutine(HandAppearing(AppearingTime.Value));
                    }
                }
            }
            else
            {
                // This runs on every frame the switch is off, and each call pushes the wake time
                // forward again. After ActiveSwitch returns to true, the hand therefore waits a
                // full modes delay.
                ResetHand();
            }
        }

        /// <summary>
        /// Stops every hand coroutine, hides the hand, destroys the copy and tap effect, undoes
        /// SlowTime and schedules the next wake. Because it indexes modes, it relies on OnEnter
        /// having filled it.
        /// </summary>
        public void ResetHand()
        {
            if (_HandTracker != null)
                StopCoroutine(_HandTracker);

            if (_HandMoveCoroutine != null)
                StopCoroutine(_HandMoveCoroutine);

            if (_HandAppearing != null)
                StopCoroutine(_HandAppearing);

            if (_HandDisappearing != null)
                StopCoroutine(_HandDisappearing);

            Color handColor = Owner.GetComponent<Renderer>().material.color;

            handColor.a = 0f;
            Owner.GetComponent<Renderer>().material.color = handColor;

            if (_GOInstance != null)
                GameObject.Destroy(_GOInstance);

            if (_TapEffectGOPrefab != null)
                GameObject.Destroy(_TapEffectGOPrefab);

            // Undoes HandAppearing's SlowTime changes: 0.1 time scale and the ×10 speed.
            if (SlowTime.Value)
            {
                Time.timeScale = 1f;
                MoveSpeed.Value = _MoveSpeedBuff;
            }

            _handAwakeTime = System.DateTime.Now.AddSeconds(modes[_levelHandMode][_curModeIndex]);
            _currentPosIndex = 0;

            _moveInProcess = false;
        }

        /// <summary>
        /// Copies Clone with RZ_CreateObject, strips the selected component kinds from the copy,
        /// and attaches it to the hand as _GOInstance. It is called from HandAppearing only when
        /// OriginalGO is set, and it reads OriginalGO for the scale.
        /// </summary>
        public void CreateClone(GameObject Clone)
        {
            GameObject comp = Clone;
            RZ_CreateObject action = new RZ_CreateObject();

            // Objects carrying iTween components get an empty container holding one inactive copy
            // of each child, instead of a single copy of the whole object.
            if (Clone.GetComponent<iTween>() || Clone.GetComponent<iTweenFSMEvents>())
            {
                GameObject clone = new GameObject();

                int childrenCount = Clone.transform.childCount;

                // A childless object still gets one pass, which copies the object itself.
                if (childrenCount == 0)
                    childrenCount = 1;

                for (int i = 0; i < childrenCount; i++)
                {
                    comp = Clone.transform.childCount > 0 ? Clone.transform.GetChild(i).gameObject : Clone;

                    action.DontUseFinish = true;
                    // The result is read back through action.storeObject.Value after OnEnter.
                    action.storeObject = _GOInstance;
                    action.newObjectCount = new FsmInt(1);
                    action.parentObject = null;
                    // Each copy sits at the source's x and y, offset 50 units in z from the hand.
                    action.position = new Vector3(Clone.transform.position.x, Clone.transform.position.y, Owner.transform.position.z + 50f);
                    action.LocalPosition = false;
                    action.resetLocalPosition = false;
                    action.resetLocalRotation = false;
                    action.tag = new FsmString("Untagged");
                    action.useUnloadAssets = false;
                    action.getSourceObjectName = true;
                    action.getSourceObjectRotation = true;
                    action.gameObject = comp;
                    action.OnEnter();

                    // Copies stay inactive until HandAppearing activates the copy's root for the
                    // drag.
                    action.storeObject.Value.SetActive(false);
                    action.storeObject.Value.transform.parent = clone.transform;
                }

                // The container becomes the result, so the stripping below works on every copied
                // child.
                action.storeObject.Value = clone;
            }
            else
            {
                action.DontUseFinish = true;
                action.storeObject = _GOInstance;
                action.newObjectCount = new FsmInt(1);
                action.parentObject = null;
                action.position = new Vector3(Clone.transform.position.x, Clone.transform.position.y, Owner.transform.position.z + 50f);
                action.LocalPosition = false;
                action.resetLocalPosition = false;
                action.resetLocalRotation = false;
                action.tag = new FsmString("Untagged");
                action.useUnloadAssets = false;
                action.getSourceObjectName = true;
                action.getSourceObjectRotation = true;
                action.gameObject = Clone;
                action.OnEnter();

                action.storeObject.Value.SetActive(false);
            }

            if (AllColliders.Value)
            {
                // Each block strips the root's own component first and then every one in its
                // children.
                if (action.storeObject.Value.GetComponent<Collider>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<Collider>());

                Collider[] componentsInChildren = action.storeObject.Value.GetComponentsInChildren<Collider>();
                foreach (Collider componentInChildren in componentsInChildren)
                    GameObject.Destroy(componentInChildren);
            }

            if (iTween.Value)
            {
                if (action.storeObject.Value.GetComponent<iTween>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<iTween>());

                if (action.storeObject.Value.GetComponent<iTweenFSMEvents>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<iTweenFSMEvents>());

                iTween[] componentsInChildren = action.storeObject.Value.GetComponentsInChildren<iTween>();
                foreach (iTween componentInChildren in componentsInChildren)
                    GameObject.Destroy(componentInChildren);

                iTweenFSMEvents[] iTEvents = action.storeObject.Value.GetComponentsInChildren<iTweenFSMEvents>();
                foreach (iTweenFSMEvents iTEvent in iTEvents)
                    GameObject.Destroy(iTEvent);
            }

            if (Animations.Value)
            {
                if (action.storeObject.Value.GetComponent<Animation>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<Animation>());

                Animation[] componentsInChildren = action.storeObject.Value.GetComponentsInChildren<Animation>();
                foreach (Animation componentInChildren in componentsInChildren)
                    GameObject.Destroy(componentInChildren);
            }

            if (FSM.Value)
            {
                if (action.storeObject.Value.GetComponent<PlayMakerFSM>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<PlayMakerFSM>());

                PlayMakerFSM[] componentsInChildren = action.storeObject.Value.GetComponentsInChildren<PlayMakerFSM>();
                foreach (PlayMakerFSM componentInChildren in componentsInChildren)
                    GameObject.Destroy(componentInChildren);
            }

            if (Rigidbody.Value)
            {
                if (action.storeObject.Value.GetComponent<Rigidbody>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<Rigidbody>());

                Rigidbody[] componentsInChildren = action.storeObject.Value.GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody componentInChildren in componentsInChildren)
                    GameObject.Destroy(componentInChildren);

                if (action.storeObject.Value.GetComponent<Rigidbody2D>())
                    GameObject.Destroy(action.storeObject.Value.GetComponent<Rigidbody2D>());

                Rigidbody2D[] componentsInChildrenRigidbody2D = action.storeObject.Value.GetComponentsInChildren<Rigidbody2D>();
                foreach (Rigidbody2D componentInChildren in componentsInChildrenRigidbody2D)
                    GameObject.Destroy(componentInChildren);
            }

            if (ResetShader.Value)
            {
                // Every renderer of the copy gets the named shader. Accessing rend.material gives
                // the copy its own material instances.
                Renderer[] renderers = action.storeObject.Value.GetComponentsInChildren<Renderer>();
                foreach (var rend in renderers)
                {
                    var mat = rend.material;
                    if (mat)
                    {
                        mat.shader = Shader.Find("BelderoUber/RGB+A/TC/Blend: Alpha");
                    }
                }
            }

            // Looker components are removed after centring their object in local x and y, so the
            // copy holds a fixed pose.
            Looker[] componentsInChildrenLook = action.storeObject.Value.GetComponentsInChildren<Looker>();
            foreach (Looker componentInChildrenLook in componentsInChildrenLook)
            {
                componentInChildrenLook.transform.localPosition = new Vector3(0f, 0f, componentInChildrenLook.transform.localPosition.z);
                GameObject.Destroy(componentInChildrenLook);
            }

            _GOInstance = action.storeObject.Value;
            // Parenting to the hand makes the copy follow the hand's movement and scaling.
            _GOInstance.transform.parent = Owner.transform;

            if(resetScale.Value)
                _GOInstance.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

            // The hand's local scale is divided out so the copy matches the source under the
            // hand's own scaling. For example, a source of world scale 2 under a hand of scale 0.5
            // gets local scale 4.
            _GOInstance.transform.localScale = new Vector3(OriginalGO.Value.transform.lossyScale.x / Owner.transform.localScale.x, OriginalGO.Value.transform.lossyScale.y / Owner.transform.localScale.y, OriginalGO.Value.transform.lossyScale.z / Owner.transform.localScale.z);

            _startGOscale = _GOInstance.transform.localScale;
        }

        /// <summary>
        /// Spawns the PS_Wave resource as a child of the hand and activates it as the tap feedback.
        /// It is stored in _TapEffectGOPrefab so ResetHand and HandDisappearing can destroy it.
        /// </summary>
        public void CreateTapEffect()
        {
            RZ_CreateObject action = new RZ_CreateObject();

            action.DontUseFinish = true;
            action.storeObject = _TapEffectGOPrefab;
            action.newObjectCount = new FsmInt(1);
            action.parentObject = null;
            // Spawned 20 units in z from the hand, then moved to a fixed local offset and
            // flattened in z.
            action.position = new Vector3(Owner.transform.position.x, Owner.transform.position.y, Owner.transform.position.z + 20f);
            action.LocalPosition = false;
            action.resetLocalPosition = false;
            action.resetLocalRotation = false;
            action.tag = new FsmString("Untagged");
            action.useUnloadAssets = false;
            action.getSourceObjectName = true;
            action.getSourceObjectRotation = true;
            action.gameObject = Resources.Load("Prefabs/HAND/PS_Wave") as GameObject;
            action.OnEnter();

            _TapEffectGOPrefab = action.storeObject.Value;
            _TapEffectGOPrefab.transform.parent = Owner.transform;
            _TapEffectGOPrefab.transform.localScale = new Vector3(1f, 1f, 0.01f);
            _TapEffectGOPrefab.transform.localPosition = new Vector3(-20f, 20f, 1f);

            // Unscaled time lets the particles play at normal speed while SlowTime holds
            // Time.timeScale at 0.1.
            ParticleSystem[] psComps = _TapEffectGOPrefab.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem psComp in psComps)
            {
                var main = psComp.main;
                main.useUnscaledTime = true;
            }
            action.storeObject.Value.SetActive(true);
        }

        /// <summary>
        /// While _trackGO is set, keeps the hand on the source object (plus offset) each frame, so
        /// it follows a moving target until the drag begins. A destroyed source is skipped without
        /// ending the loop.
        /// </summary>
        IEnumerator HandTracker()
        {
            while (_trackGO)
            {
                if (OriginalGO.Value)
                {
                    if (UseOwnerZ.Value)
                    {
                        Owner.transform.position = new Vector3(OriginalGO.Value.transform.position.x + OffsetVector.Value.x, OriginalGO.Value.transform.position.y + OffsetVector.Value.y, Owner.transform.position.z);
                    }
                    else
                    {
                        Owner.transform.position = OriginalGO.Value.transform.position + OffsetVector.Value;
                    }
                }
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Fades the hand and every renderer under its parent to transparent over _time real
        /// seconds, while easing its scale and tilt back to the rest pose. It then destroys the
        /// copy and tap effect, sends MoveFinishedAction to HandManager, schedules the next wake
        /// and ends the cycle.
        /// </summary>
        IEnumerator HandDisappearing(float _time)
        {
            float _alpha = 0f;
            // The fade starts from the hand's current alpha. For example, from 1 over 0.5 s, the
            // alpha is 0.5 at 0.25 s.
            float _currentAlpha = Owner.GetComponent<Renderer>().material.color.a;

            // Real time is used so the fade keeps its length under SlowTime.
            float _startTime = Time.realtimeSinceStartup;
            float _fraction = 0f;

            var _currentScale = Owner.transform.localScale;

            var _newRotation = _startRotation;
            // The tilt is assumed to be the full RotationAngle reached by HandAppearing, not read
            // from the transform.
            var _currentRotation = Quaternion.Euler(new Vector3(0f, 0f, RotationAngle.Value));

            while (_fraction < 1f)
            {
                // Re-collected every frame, including inactive renderers, so objects that appear
                // mid-fade are included.
                Renderer[] renderers = Owner.transform.parent.GetComponentsInChildren<Renderer>(true);
                _fraction = Mathf.Clamp01((Time.realtimeSinceStartup - _startTime) / _time);
                _alpha = Mathf.Lerp(_currentAlpha, 0f, _fraction);

                foreach (Renderer rend in renderers)
                {
                    if (rend.material.shader == Shader.Find("TextMeshPro/Mobile/Distance Field") || rend.material.shader == Shader.Find("TextMeshPro/Distance Field"))
                    {
                        // TextMeshPro materials keep their visible alpha in these three colour
                        // properties, so all three are faded.
                        Color faceColor = rend.material.GetColor("_FaceColor");
                        Color underlayColor = rend.material.GetColor("_UnderlayColor");
                        Color outlineColor = rend.material.GetColor("_OutlineColor");

                        faceColor.a = _alpha;
                        underlayColor.a = _alpha;
                        outlineColor.a = _alpha;

                        rend.material.SetColor("_FaceColor", faceColor);
                        rend.material.SetColor("_UnderlayColor", underlayColor);
                        rend.material.SetColor("_OutlineColor", outlineColor);
                    }
                    else if (rend.material.shader == Shader.Find("BelderoUber/RGB+A/TC/Color: Silhouette Alpha") || rend.material.shader == Shader.Find("BelderoUber/RGBA/TC/Color: Silhouette Alpha") || rend.material.shader.name.Contains("TC"))
                    {
                        // Silhouette shaders and any shader whose name contains "TC" fade their
                        // own main colour.
                        Color mainColor = rend.material.color;

                        mainColor.a = _alpha;
                        rend.material.color = mainColor;
                    }
                    else
                    {
                        // Other renderers take the hand's own colour with the faded alpha,
                        // replacing their RGB.
                        Color handColor = Owner.GetComponent<Renderer>().material.color;

                        handColor.a = _alpha;
                        rend.material.color = handColor;
                    }
                }

                if (OriginalGO.Value != null)
                {
                    // The copy is detached from the hand so that the hand's shrinking does not
                    // resize it.
                    _GOInstance.transform.parent = Owner.transform.parent;
                }

                float _xScale = Mathf.Lerp(_currentScale.x, _startScale.x, _fraction);
                float _yScale = Mathf.Lerp(_currentScale.y, _startScale.y, _fraction);
                float _zScale = Mathf.Lerp(_currentScale.z, _startScale.z, _fraction);

                Vector3 _transformScale = new Vector3(_xScale, _yScale, _zScale);
                Owner.transform.localScale = _transformScale;
                Owner.transform.rotation = Quaternion.Lerp(_currentRotation, _startRotation, _fraction);

                // Time scale and speed are restored at once rather than at the end of the fade.
                if (SlowTime.Value)
                {
                    Time.timeScale = 1f;
                    MoveSpeed.Value = _MoveSpeedBuff;
                }

                _currentPosIndex = 0;

                yield return null;
            }

            // Without OriginalGO no copy was made in this cycle.
            if (OriginalGO.Value != null)
                GameObject.Destroy(_GOInstance);

            GameObject.Destroy(_TapEffectGOPrefab);

            if (MoveFinishedAction != null)
            {
                Fsm.Event(HandManager, MoveFinishedAction);
            }

            // The next wake uses the current column, which is 1 after a tap or move unless a level
            // change has reset it.
            _handAwakeTime = System.DateTime.Now.AddSeconds(modes[_levelHandMode][_curModeIndex]);

            _moveInProcess = false;
        }

        /// <summary>
        /// Fades in, grows to ScaleVector and tilts to RotationAngle over _time real seconds,
        /// spawns the tap effect, and after a short pause either fades out (OnlyTap) or starts the
        /// drag.
        /// </summary>
        IEnumerator HandAppearing(float _time)
        {
            if (SlowTime.Value)
            {
                // Movement steps use scaled deltaTime, so multiplying the speed by 10 cancels the
                // 0.1 time scale and keeps travel speed the same on screen.
                Time.timeScale = 0.1f;
                MoveSpeed.Value *= 10;
            }

            // Tracking runs until HandMoveCoroutine clears _trackGO, or for an OnlyTap cycle until
            // ResetHand stops it.
            if (TrackOriginalGO.Value)
            {
                _trackGO = true;
                _HandTracker = StartCoroutine(HandTracker());
            }

            float _alpha = 0f;
            Color color = Owner.GetComponent<Renderer>().material.color;

            float _startTime = Time.realtimeSinceStartup;
            float _fraction = 0f;

            Quaternion _newRotation = Quaternion.Euler(new Vector3(0f, 0f, RotationAngle.Value));

            // The copy is made before the fade and kept off the hand, so the grow animation does
            // not scale it.
            if (OriginalGO.Value != null)
            {
                CreateClone(OriginalGO.Value);
                _GOInstance.transform.parent = Owner.transform.parent;
            }

            // _fraction is the share of the appear time elapsed, clamped to 1, so the last frame
            // lands exactly on ScaleVector and the full tilt.
            while (_fraction < 1f)
            {
                _fraction = Mathf.Clamp01((Time.realtimeSinceStartup - _startTime) / _time);

                _alpha = Mathf.Lerp(0f, 1f, _fraction);
                color.a = _alpha;
                Owner.GetComponent<Renderer>().material.color = color;

                float _xScale = Mathf.Lerp(_startScale.x, ScaleVector.Value.x, _fraction);
                float _yScale = Mathf.Lerp(_startScale.y, ScaleVector.Value.y, _fraction);
                float _zScale = Mathf.Lerp(_startScale.z, ScaleVector.Value.z, _fraction);

                Vector3 _transformScale = new Vector3(_xScale, _yScale, _zScale);
                Owner.transform.localScale = _transformScale;
                Owner.transform.rotation = Quaternion.Lerp(_startRotation, _newRotation, _fraction);

                yield return null;
            }

            // The pause below runs once. WaitForSeconds uses scaled time, so SlowTime's 0.04 s at
            // 0.1 scale is 0.4 real seconds, the same as the normal wait.
            CreateTapEffect();

            var waiting = true;

            while (waiting)
            {
                waiting = false;

                if (SlowTime.Value)
                {
                    yield return new WaitForSeconds(0.04f);
                }
                else
                {
                    yield return new WaitForSeconds(0.4f);
                }
            }

            // A tap-only cycle moves to the column 1 delay and frees _moveInProcess at once, while
            // HandDisappearing still runs.
            if (OnlyTap.Value)
            {
                _HandDisappearing = StartCoroutine(HandDisappearing(DisappearingTime.Value));

                _curModeIndex = 1;
                _handAwakeTime = System.DateTime.Now.AddSeconds(modes[_levelHandMode][_curModeIndex]);
                _moveInProcess = false;

                yield break;
            }

            // The copy rides with the hand during the drag. Its z scale is cut to a tenth, and it
            // sits 10 units in z from the hand at the source's x and y.
            if (_GOInstance != null)
            {
                _GOInstance.transform.parent = Owner.transform;

                _GOInstance.transform.position = new Vector3(OriginalGO.Value.transform.position.x, OriginalGO.Value.transform.position.y, Owner.transform.position.z + 10f);

                _GOInstance.transform.localScale = new Vector3(OriginalGO.Value.transform.lossyScale.x / Owner.transform.localScale.x, OriginalGO.Value.transform.lossyScale.y / Owner.transform.localScale.y, (OriginalGO.Value.transform.lossyScale.z / Owner.transform.localScale.z) / 10f);

                _GOInstance.gameObject.SetActive(true);
            }

            // The first leg goes from the source object, or OriginalPos, to TargetGO if set,
            // otherwise to TargetPos[0]. The TargetPos branches need at least one entry.
            if (OriginalGO.Value != null && TargetGO.Value != null)
            {
                if (UseOwnerZ.Value)
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(new Vector3(OriginalGO.Value.transform.position.x, OriginalGO.Value.transform.position.y, Owner.transform.position.z), new Vector3(TargetGO.Value.transform.position.x, TargetGO.Value.transform.position.y, Owner.transform.position.z), MoveSpeed.Value));
                }
                else
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(OriginalGO.Value.transform.position, TargetGO.Value.transform.position, MoveSpeed.Value));
                }
            }
            else if (OriginalGO.Value != null)
            {
                if (UseOwnerZ.Value)
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(new Vector3(OriginalGO.Value.transform.position.x, OriginalGO.Value.transform.position.y, Owner.transform.position.z), new Vector3(TargetPos[0].Value.x, TargetPos[0].Value.y, Owner.transform.position.z), MoveSpeed.Value));
                }
                else
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(OriginalGO.Value.transform.position, TargetPos[0].Value, MoveSpeed.Value));
                }
            }
            else
            {
                if (UseOwnerZ.Value)
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(new Vector3(OriginalPos.Value.x, OriginalPos.Value.y, Owner.transform.position.z), new Vector3(TargetPos[0].Value.x, TargetPos[0].Value.y, Owner.transform.position.z), MoveSpeed.Value));
                }
                else
                {
                    _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(OriginalPos.Value, TargetPos[0].Value, MoveSpeed.Value));
                }
            }
        }

        /// <summary>
        /// Moves the hand from _startPoint to _destinationPoint, both shifted by OffsetVector. It
        /// then starts the next TargetPos leg, or HandDisappearing after the last one.
        /// </summary>
        IEnumerator HandMoveCoroutine(Vector3 _startPoint, Vector3 _destinationPoint, float _speed)
        {
            // Ends HandTracker so tracking does not fight the drag.
            _trackGO = false;

            _startPoint += OffsetVector.Value;
            _destinationPoint += OffsetVector.Value;

            // The step is fixed from the first frame's deltaTime. For example, speed 600 over 300
            // units at deltaTime 0.02 gives 0.04 per frame, about 26 frames. A zero-length leg
            // makes the step infinite, so the loop runs one pass.
            float step = (_speed / (_startPoint - _destinationPoint).magnitude) * Time.deltaTime;
            float t = 0;

            while (t <= 1.0)
            {
                t += step;
                // Vector3.Slerp treats the points as vectors from the world origin, so the path
                // bends around the origin. Lerp gives a straight line.
                if (SmoothMoving.Value)
                {
                    Owner.transform.position = Vector3.Slerp(_startPoint, _destinationPoint, t);
                }
                else
                {
                    Owner.transform.position = Vector3.Lerp(_startPoint, _destinationPoint, t);
                }

                yield return null;
            }

            // Snaps to the exact end, because t overshoots 1 on the last pass.
            Owner.transform.position = _destinationPoint;
            _curModeIndex = 1;
            // After a TargetGO first leg, the index becomes 1, so TargetPos[0] is skipped and
            // TargetPos[1] follows if present.
            _currentPosIndex++;

            if (_currentPosIndex < TargetPos.Length)
            {
                // The offset is removed from the start because the next call adds it again. Later
                // legs always use the hand's own z, whatever UseOwnerZ says.
                _HandMoveCoroutine = StartCoroutine(HandMoveCoroutine(_destinationPoint - OffsetVector.Value, new Vector3(TargetPos[_currentPosIndex].Value.x, TargetPos[_currentPosIndex].Value.y, Owner.transform.position.z), MoveSpeed.Value));
            }
            else
            {
                _HandDisappearing = StartCoroutine(HandDisappearing(DisappearingTime.Value));
            }
        }

        /// <summary>
        /// Runs every frame for the life of the action and adjusts the help level. Two successes
        /// within 5 s raise it, and a touch 20 s or more after the last success or timer restart
        /// lowers it. Each change is persisted and resets the column to 0.
        /// </summary>
        IEnumerator HandManageUdpateCoroutine()
        {
            System.DateTime _lastClickTime = System.DateTime.Now;
            _lastClickTimeDebug = _lastClickTime;

            System.DateTime _prevSuccessTime = System.DateTime.Now;
            System.DateTime _lastSuccessTime = System.DateTime.Now;

            bool _skillDesreased = false;
            // Deadline after which a touch counts as struggling. Successes, returns from AFK and a
            // disabled SkillManagerSwitch push it 20 s ahead.
            System.DateTime _skillDecreasedTime = System.DateTime.Now.AddSeconds(20);
            _skillDecreasedTimeDebug = _skillDecreasedTime;

            bool _childIsAFK = false;

            int _childFastParam = 5;

            //DEBUG
            _lastSuccessTimeDebug = _lastSuccessTime;

            while (true)
            {
                yield return null;

                // While switched off, the deadline keeps moving forward, so no decrease can
                // happen.
                if(!SkillManagerSwitch.Value)
                    _skillDecreasedTime = System.DateTime.Now.AddSeconds(20);

                // The decrease is only checked on frames with a touch, so a player who is not
                // touching is never marked down.
                if (Input.touchCount > 0)
                {
                    _lastClickTime = System.DateTime.Now;
                    _lastClickTimeDebug = _lastClickTime;

                    if (_childIsAFK)
                    {
                        _childIsAFK = false;
                        // Coming back from AFK restarts the 20 s window, so time away does not
                        // count as struggling.
                        _skillDecreasedTime = System.DateTime.Now.AddSeconds(20);

                        _ChildAFKDebug = _childIsAFK;
                        _skillDecreasedTimeDebug = _skillDecreasedTime;
                    }

                    if ((_skillDecreasedTime - System.DateTime.Now).TotalSeconds <= 0)
                    {
                        Debug.Log("MOOOOROOON");

                        _skillDesreased = true;
                        // Drops one level, not below 0, which shortens the waits. For example,
                        // level 2 (12 s/18 s) becomes level 1 (8 s/12 s).
                        _levelHandMode = _levelHandMode - 1 >= 0 ? _levelHandMode - 1 : 0;
                        _curModeIndex = 0;

                        PlayerPrefs.SetInt("Total/" + _levelName + "_HandMode", _levelHandMode);

                        _skillDecreasedTime = System.DateTime.Now.AddSeconds(20);
                        _skillDecreasedTimeDebug = _skillDecreasedTime;
                    }
                }

                {
                    System.TimeSpan sinceLastClick = System.DateTime.Now - _lastClickTime;
                    // Seconds is the 0–59 component of the span, so this first holds 30 s after
                    // the last touch. Once set, the flag stays until a touch clears it.
                    if (sinceLastClick.Seconds >= 30 && !_childIsAFK)
                    {
                        _childIsAFK = true;

                        _ChildAFKDebug = _childIsAFK;
                        Debug.Log("AFK");
                    }
                }

                // Success is consumed here. Every success restarts the 20 s decrease window.
                if (Success.Value)
                {
                    Debug.Log("SUCCES!!!!");

                    _prevSuccessTime = _lastSuccessTime;
                    _lastSuccessTime = System.DateTime.Now;
                    _lastSuccessTimeDebug = _lastSuccessTime;

                    Success.Value = false;
                    _skillDesreased = false;
                    _skillDecreasedTime = System.DateTime.Now.AddSeconds(20);
                    _skillDecreasedTimeDebug = _skillDecreasedTime;

                    // _prevSuccessTime starts at entry, so the first success counts as fast if it
                    // comes within 5 s of entry. For example, successes 3.5 s apart raise level 1
                    // to 2, up to the cap of 3.
                    if ((_lastSuccessTime - _prevSuccessTime).TotalSeconds <= _childFastParam)
                    {
                        _levelHandMode = _levelHandMode + 1 <= 3 ? _levelHandMode + 1 : 3;
                        _curModeIndex = 0;
                        PlayerPrefs.SetInt("Total/" + _levelName + "_HandMode", _levelHandMode);
                    }

                    // Reschedules the hand after every success, with the column-0 delay when the
                    // level just rose.
                    _handAwakeTime = System.DateTime.Now.AddSeconds(modes[_levelHandMode][_curModeIndex]);
                }
            }
        }
    }
}
