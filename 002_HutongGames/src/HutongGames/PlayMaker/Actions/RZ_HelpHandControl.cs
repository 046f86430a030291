/*
 * Drives a helper hand through a timed sequence, one step per update, with the string Action as
 * the current state. The sequence is: wait, wait for OriginalGO's animation, optionally clone
 * OriginalGO under the hand, fade and scale the hand in, play an effect, move to moveTo, fade out
 * and finish. OnEnter resets the per-run state and picks the wait time. OnUpdate runs the current
 * state, over the whole hierarchy in the clone and fade states when recursive is set. Many
 * branches depend on the active scene name, and the shared timer i is reset when a timed state
 * ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Syrador")]
	public class RZ_HelpHandControl : FsmStateAction
	{
        public override void OnEnter()
        {
            childCount = 1;
            // On the first entry currentWait is NaN, which equals nothing, so it takes startWait.
            // The next entry switches it to loopWait, and from then on neither test passes, so
            // loopWait stays.
            if (currentWait != startWait.Value && currentWait != loopWait.Value)
                currentWait = startWait.Value;
            else if(currentWait == startWait.Value)
                currentWait = loopWait.Value;

            // This flag lets Move broadcast "again" only once per entry.
            SortingEvent = true;
			Action = "Wait";
			GO = Fsm.GetOwnerDefaultTarget(handControl);
			// i is the shared timer for Wait and the fade states, and currentI is the fade
			// progress.
			i = currentI = 0;

			thisSceneName = SceneManager.GetActiveScene().name;
			// In MainScene the hand's start values are taken here on entry. Other scenes take them
			// in the isAnimationPlaying state, after the wait.
			if (thisSceneName == "MainScene")
			{
				if (appearanceTime.Value != 0f && OriginalGO.Value != null)	
					GO.transform.position = new Vector3 (OriginalGO.Value.transform.position.x, OriginalGO.Value.transform.position.y, moveTo.Value.z);				
				startScale = GO.transform.localScale;
				startRotation = GO.transform.localEulerAngles;
                startPosition = GO.transform.position;
				// direction is the unit vector from the hand towards moveTo, and Move advances
				// along it.
				direction = (moveTo.Value - GO.transform.position)/ (moveTo.Value - GO.transform.position).magnitude;
			}
		}

		public override void OnUpdate ()
		{
            // When OriginalGO is gone, a run with an appearance time ends at once and sends
            // finishEvent.
            if (OriginalGO.Value == null && appearanceTime.Value != 0f)
            {
                CustomFinish();
                return;
            }

            // StartParams sets updateCount to 1, so a StartAppearanceScaleRotation pass in that
            // same update only counts renderers.
            updateCount++;
			// Only StartParams and the two fade states are run over the hierarchy. Wait,
			// isAnimationPlaying, WaitEffect and Move act on GO alone.
			if (recursive.Value == true && Action != "Move" && Action != "WaitEffect" && Action != "Wait" && Action != "isAnimationPlaying")
				RecursiveSetAlphaScaleRotation (GO);
			else
				SetAlphaScaleRotation (GO);
		}

	    public void CustomFinish()
	    {
	        Finish();
	        if (finishEvent != null)
	        {
	            base.Fsm.Event(finishEvent);
	        }
	    }
        /// <summary>
        /// Runs the current state on go and then on each descendant, depth first. A state change
        /// made on one object applies to the objects visited after it in the same update.
        /// </summary>
        public void RecursiveSetAlphaScaleRotation(GameObject go)
		{
            SetAlphaScaleRotation(go);

            for (int i = 0; i < go.transform.childCount; i++)
            {
                RecursiveSetAlphaScaleRotation(go.transform.GetChild(i).gameObject);
            }
        }
		private void SetAlphaScaleRotation(GameObject go)
		{
			switch (Action)
			{
				case "Wait":
				{
					// The wait is skipped whenever loopWait is zero, including on the first entry,
					// whatever startWait holds.
					if (loopWait.Value != 0f)
					{
						i += Time.deltaTime;
						if (i >= currentWait)
						{
							Action = "isAnimationPlaying";
							i = 0f;
						}
					}
                    else
                        Action = "isAnimationPlaying";
					break;
				}
				case "isAnimationPlaying":
				{
					if (!(thisSceneName == "MainScene"))
					{
						if (appearanceTime.Value != 0f)	
							GO.transform.position = new Vector3 (OriginalGO.Value.transform.position.x, OriginalGO.Value.transform.position.y, moveTo.Value.z);				
					    startScale = GO.transform.localScale;
					    startRotation = GO.transform.localEulerAngles;
					    startPosition = GO.transform.position;
					    direction = (moveTo.Value - GO.transform.position)/ (moveTo.Value - GO.transform.position).magnitude;
					}
                    // With isAnimationPlayingTest the state holds until OriginalGO's animation
                    // stops. With onlyTap, StartParams is skipped, so no clone is made.
                    if (isAnimationPlayingTest.Value == true)
                    {
                        if (!OriginalGO.Value.IsAnimationPlaying())
                            Action = (onlyTap.Value == true) ? "StartAppearanceScaleRotation" : "StartParams";
                    }
                    else
                        Action = (onlyTap.Value == true) ? "StartAppearanceScaleRotation" : "StartParams";
					break;
				}
				case "StartParams":
				{
					// A copy of OriginalGO is made only when appearanceTime is positive and
					// onlyTap is off.
					if (appearanceTime.Value > 0f && onlyTap.Value == false)
					{
						RZ_CreateObject RZ_CreateObject = new RZ_CreateObject ();
						RZ_CreateObject.DontUseFinish = true;
						RZ_CreateObject.storeObject = CloneGO;
						RZ_CreateObject.newObjectCount = 1;
						RZ_CreateObject.parentObject = null;
						RZ_CreateObject.position = null;
						RZ_CreateObject.LocalPosition = false;
						RZ_CreateObject.resetLocalPosition = false;
						RZ_CreateObject.resetLocalRotation = false;
						RZ_CreateObject.tag = "Untagged";
						RZ_CreateObject.useUnloadAssets = false;
						RZ_CreateObject.getSourceObjectName = true;
						RZ_CreateObject.getSourceObjectRotation = true;
						RZ_CreateObject.gameObject = OriginalGO.Value;
						RZ_CreateObject.OnEnter ();
						CloneGO = RZ_CreateObject.storeObject.Value;
						// As a child of the hand, the clone moves with it and, with recursive set,
						// is visited by the fade states.
						CloneGO.transform.parent = GO.transform;
						if (thisSceneName != "PryatkiScene")
							CloneGO.transform.localPosition = new Vector3(0, 0, 20);
						if (thisSceneName == "xmasScene")
							CloneGO.transform.localPosition = new Vector3(0, 0, 50);
						DestroyComponents DestroyComponents = new DestroyComponents ();
						DestroyComponents.component = destroyComponents;
						DestroyComponents.RecursiveDoDestroyComponent (CloneGO);
						// Each axis is the original's world scale divided by the hand's local
						// scale, so that, multiplied by the hand's scale, it gives the original's
						// world scale. For example, (2, 2, 1) under a hand scaled (0.5, 0.5, 1)
						// gives (4, 4, 1).
						CloneGO.transform.localScale = new Vector3 (OriginalGO.Value.transform.lossyScale.x / GO.transform.localScale.x, OriginalGO.Value.transform.lossyScale.y / GO.transform.localScale.y, OriginalGO.Value.transform.lossyScale.z / GO.transform.localScale.z);
						cloneStartScale = CloneGO.transform.lossyScale;
						if (thisSceneName == "MainScene" || thisSceneName == "Pomyvka" || thisSceneName == "PomyvkaKontur")
							Object.Destroy (CloneGO.transform.GetChild (1).gameObject);
						if (thisSceneName == "PryatkiScene")
						{
							// The clone gets a fixed 0.45 size, with the sign of its x scale kept
							// so that a mirrored object stays mirrored. The hand is then placed
							// over the clone's first child, whose local position is zeroed, and
							// its path to moveTo is recomputed.
							CloneGO.SetGlobalScale (Mathf.Sign(CloneGO.transform.lossyScale.x) * 0.45f, 0.45f, 1);
							if (CloneGO != null)
							{
								Transform transform;
								if ((transform = CloneGO.transform.GetChild (0)) != null)
								{
									GO.transform.position = new Vector3 (transform.position.x, transform.position.y, moveTo.Value.z);
									startPosition = GO.transform.position;
									direction = (moveTo.Value - GO.transform.position)/ (moveTo.Value - GO.transform.position).magnitude;
									transform.localPosition = Vector3.zero;
								}
							}
						}
					}
					Action = "StartAppearanceScaleRotation";
					// updateCount 1 marks the next state's first pass as the counting pass.
					updateCount = 1;
					break;
				}
				case "StartAppearanceScaleRotation":
				{
					MeshRenderer x;
					if ((x = (go.GetComponent<MeshRenderer>() as MeshRenderer)) != null)
					{
						// On the counting pass each object with a MeshRenderer adds one to
						// childCount instead of animating. Afterwards i grows once per such object
						// each update, and the division by childCount offsets that. For example,
						// with recursive set and GO plus three descendants having a MeshRenderer,
						// childCount reaches 4 and i gains 4 × deltaTime per update, so the fade
						// lasts about appearanceTime.
						if (updateCount == 1)
							childCount++;
						else
						{
							i += Time.deltaTime;
							currentI = i / (appearanceTime.Value * (float)childCount);

							if (appearanceTime.Value != 0f)
							{
								Color color10 = go.GetComponent<Renderer>().material.color;
								color10.a = currentI;
								x.material.color = color10;
								// Scale and rotation move linearly from their start values to
								// scaleTo and rotateTo, by the same fraction as the alpha.
								GO.transform.localScale = startScale + i / (appearanceTime.Value * (float)childCount) * (scaleTo.Value - startScale);
								GO.transform.localEulerAngles = startRotation + i / (appearanceTime.Value * (float)childCount) * (rotateTo.Value - startRotation);
							}
							if (CloneGO)
							{
								if (thisSceneName == "shopScene" || thisSceneName == "motherDayScene")
									CloneGO.transform.eulerAngles = OriginalGO.Value.transform.eulerAngles;
								else
									CloneGO.transform.eulerAngles = Vector3.zero;
								
								// Dividing by the hand's current scale keeps the clone's x and y
								// size fixed while the hand scales. z keeps its start value.
								cloneScale.x = cloneStartScale.x / GO.transform.localScale.x; 
								cloneScale.y = cloneStartScale.y / GO.transform.localScale.y; 
								cloneScale.z = cloneStartScale.z;
									
								CloneGO.transform.localScale = cloneScale;
							}
							// At full progress, alpha, scale and rotation snap to their end
							// values. When appearanceTime is zero, the hand is instead hidden, the
							// effect is switched off, each child of GO except "HAND" and "PS_Wave"
							// is destroyed, and the action finishes.
							if (currentI >= 1f || appearanceTime.Value == 0f)
							{
								Action = "WaitEffect";
								i = 0;
								x.material.color = new Color (x.material.color.r, x.material.color.g, x.material.color.b, 1f);
                                GO.transform.localScale = scaleTo.Value;
								GO.transform.localEulerAngles = rotateTo.Value;
								if (appearanceTime.Value == 0f)
								{
									Action = string.Empty;

									x.material.color = new Color (x.material.color.r, x.material.color.g, x.material.color.b, 0f);
									if (EffectGO.Value)
										EffectGO.Value.SetActive (false);
                                    for (int j = 0; j < GO.transform.childCount; j++)
                                    {
                                        if(GO.transform.GetChild(j).name != "HAND" && GO.transform.GetChild(j).name != "PS_Wave")
                                            Object.Destroy(GO.transform.GetChild(j).gameObject);
                                    }

                                    CustomFinish();

                                }
								
							}
						}
					}
					break;
				}
				case "WaitEffect":
				{
					if (EffectGO.Value)
					{
						if (thisSceneName == "PryatkiScene" && CloneGO != null)
						{
							Transform cloneChild;
							if ((cloneChild = CloneGO.transform.GetChild (0)) != null)
							{
								CloneGO.transform.localPosition = new Vector3 (0f, 0f, 20f);
								cloneChild.localEulerAngles = Vector3.zero;
							}
						}
						if (appearanceTime.Value != 0f)
							EffectGO.Value.SetActive (true);
						// The state holds until the effect's ParticleSystem, children not counted,
						// is no longer alive. With onlyTap the move is then skipped.
						if (!EffectGO.Value.GetComponent<ParticleSystem>().IsAlive (false))
						{
							EffectGO.Value.SetActive (false);
							if (thisSceneName == "MainScene")
								direction = (moveTo.Value - GO.transform.position)/ (moveTo.Value - GO.transform.position).magnitude;
							Action = "Move";
                            if (onlyTap.Value)
                                Action = "FinishAppearanceScaleRotation";
                        }
					}
					else
						Action = "Move";
					break;
				}
				case "Move":
				{
					// SortingEvent is reset only in OnEnter, so "again" is broadcast just on the
					// first Move update of a run.
					if (thisSceneName == "MainScene" && SortingEvent == true)
					{
						base.Fsm.BroadcastEvent("again");
						SortingEvent = false;
					}
					if (thisSceneName == "motherDayScene")
						CloneGO.transform.eulerAngles = OriginalGO.Value.transform.eulerAngles;
					else
						CloneGO.transform.eulerAngles = Vector3.zero;

					GO.transform.position += direction * moveSpeed.Value * Time.deltaTime;
					// Arrival is when one update's step is at least the remaining distance, and
					// the hand is then snapped to moveTo. For example, at moveSpeed 5 and
					// deltaTime 0.02 the step is 0.1, so it snaps once within 0.1 of the target.
					if (Time.deltaTime * moveSpeed.Value >= Vector3.Distance (GO.transform.position, moveTo.Value))
					{
						Action = "FinishAppearanceScaleRotation";
						GO.transform.position = moveTo.Value;
					}
					break;
				}
				case "FinishAppearanceScaleRotation":
				{
					Renderer x;
					if ((x = (go.GetComponent<MeshRenderer>() as Renderer)) != null)
					{
						i += Time.deltaTime;
						// The appearance runs in reverse here: alpha goes from 1 to 0, and scale
						// and rotation return to their start values. i was reset to zero when the
						// appearance ended.
						currentI = 1f - i / (appearanceTime.Value * (float)childCount);
						Color color8 = go.GetComponent<Renderer>().material.color;
						color8.a = currentI;
						x.material.color = color8;
						GO.transform.localScale = scaleTo.Value + i / (appearanceTime.Value * (float)childCount) * (startScale - scaleTo.Value);
						GO.transform.localEulerAngles = rotateTo.Value + i / (appearanceTime.Value * (float)childCount) * (startRotation - rotateTo.Value);
						if (CloneGO)
						{
							if (thisSceneName == "motherDayScene")
								CloneGO.transform.eulerAngles = OriginalGO.Value.transform.eulerAngles;
							else
								CloneGO.transform.eulerAngles = Vector3.zero;
							cloneScale.x = cloneStartScale.x / GO.transform.localScale.x; 
							cloneScale.y = cloneStartScale.y / GO.transform.localScale.y; 
							cloneScale.z = cloneStartScale.z;
							CloneGO.transform.localScale = cloneScale;
						}
						if (currentI <= 0f)
						{
							x.material.color = new Color (x.material.color.r, x.material.color.g, x.material.color.b, 0f);
							GO.transform.localScale = startScale;
							GO.transform.localEulerAngles = startRotation;
							if (CloneGO)
							{
								// Destroy takes effect at the end of the frame, so the clone is
								// detached first. That way it is already out of GO's hierarchy
								// when GO's transform is passed to RM_SetAlpha below.
								CloneGO.transform.parent = null;
								Object.Destroy (CloneGO);
							}
							RM_SetAlpha RM_SetAlpha = new RM_SetAlpha();
							RM_SetAlpha.alpha = 0f;
							RM_SetAlpha.RecursiveSetAlpha(GO.transform);
							// An empty Action matches no case, so any later update does nothing.
							Action = string.Empty;
						    CustomFinish();
						}
					}
					break;
				}
			}
		}

        [RequiredField, ActionSection("Game Objects")]
		public FsmOwnerDefault handControl;
		public FsmGameObject OriginalGO;
		[RequiredField]
		public FsmGameObject EffectGO;

        [ActionSection("Transform")]
		public FsmVector3 moveTo;
		public FsmVector3 rotateTo;
		public FsmVector3 scaleTo;
        [RequiredField, ActionSection("Appearance Settings")]
		public FsmFloat appearanceTime;
        [RequiredField]
        public FsmBool recursive;

        [ActionSection("Move Settings")]
        public FsmFloat moveSpeed;
        public FsmBool onlyTap;

        [RequiredField, ActionSection("Other Settings")]
		public FsmBool isAnimationPlayingTest;
		public FsmFloat startWait;
        public FsmFloat loopWait;

        [Tooltip("The name of the Components to destroy."), UIHint(UIHint.ScriptComponent)]
		public FsmString[] destroyComponents;
        
		public FsmEvent finishEvent;


		/// <summary>
		/// This is the copy of OriginalGO made in StartParams and destroyed at the end of the fade
		/// out. It is not reset on entry.
		/// </summary>
		private GameObject CloneGO;
		private float i;
		private float currentI;
        /// <summary>
        /// NaN makes the first OnEnter choose startWait.
        /// </summary>
        private float currentWait = float.NaN;

        private int childCount;
		private int updateCount;

		private Vector3 startScale;
		private Vector3 startRotation;

		private Vector3 cloneStartScale;
		private Vector3 cloneScale;

		private Vector3 startPosition;
		private Vector3 direction;

		private GameObject GO;
		/// <summary>
		/// This holds the current state name, which SetAlphaScaleRotation switches on.
		/// </summary>
		private string Action;
		
		private string thisSceneName;

		private bool SortingEvent;
	}
}
