/*
 * Places cross-promotion icons from the CrossManager singleton into slot objects held in
 * crossPlace; premium users skip all of this. The slot order comes from a digit string,
 * "crossActivePlace", read from PlayerPrefs or, if it is empty there, from remote settings; each
 * digit is a 1-based index into crossPlace. With startIndex at zero or more, each digit from the
 * second onward gets an icon, and that first one may instead get a playable prefab from the
 * "cross" bundle. With a negative startIndex, only the first digit's slot gets the last icon for
 * the current language. A missing icon there raises the CrossLoadFailed global and an analytics
 * event.
 */
using System;
using System.Collections.Generic;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;
using UnityEngine.Analytics;

namespace HutongGames.PlayMaker.Actions
{
	public class PE_LoadCrossPromo : FsmStateAction
	{
		public override void OnEnter()
		{
			if (FFAdSettings.IsPremium())
			{
				base.Finish();
				return;
			}
			
			CountOfIconsForCurrentLanguage = GlobalSingletonBehaviour<CrossManager>.instance.CountIconsForCurrentLanguage();
			

			GameObject gameObject = base.Fsm.GetOwnerDefaultTarget(this.crossContainer);


			int digitCount = 0;

			char[] slotDigits = PlayerPrefs.GetString("crossActivePlace", string.Empty).ToCharArray();
			if (slotDigits.Length == 0)
			{
				slotDigits = RemoteSettings.GetString ("crossActivePlace").ToCharArray ();
			}

			Debug.Log("CROOSS::" + PlayerPrefs.GetString("crossActivePlace", string.Empty));
			digitCount = slotDigits.Length;

			// Maps the loop position to an icon index as startIndex + i - appDecrement, so with
			// startIndex 0 digit 1 gets icon 0. It becomes 2 once the playable prefab takes digit
			// 1, so digit 2 still gets icon 0.
			int appDecrement = 1;

			if (startIndex.Value >= 0)
			{
				if (digitCount >= 0)
				{
					// The loop starts at 1, so the first digit is used only by the
					// negative-startIndex branch.
					for (int i = 1; i < digitCount; i++)
					{
						// The playable prefab is tried only for digit 1, when playableCross is set
						// and cp_EnablePlayableCross is 1. If setCross is already true, the slot
						// is skipped. Otherwise the prefab is placed only when IsInstalled returns
						// true, and then setCross is set. If IsInstalled is false, digit 1 falls
						// through to a normal icon.
						if (i == 1 && !string.IsNullOrEmpty(playableCross.Value) && (PlayerPrefs.GetInt("cp_EnablePlayableCross") == 1))
						{
							if (!setCross.Value)
							{
								if (GlobalSingletonBehaviour<AppsIdentifiersContoller>.instance.IsInstalled("beldero-mini-dancing", true))
								{

										GameObject playablePlace =				LoadPrefabAsset.LoadPrefabFromBundle(playableCross.Value, "cross", true);
									gameObject = ((GameObject)crossPlace.Get((int)char.GetNumericValue(slotDigits[i]) -1));
									gameObject.SetActive(true);
									playablePlace.transform.SetParent(gameObject.transform);
									playablePlace.transform.localPosition = new Vector3(0f, 0f, -1f);
									setCross.Value = true;
									appDecrement = 2;
									continue;
								}
							}
							else
							{
								continue;
							}
						}
						PromoIconCopy iconCopyByIndex = GlobalSingletonBehaviour<CrossManager>.instance.GetIconCopyByIndex(startIndex.Value + i - appDecrement);
						
						// While setCross is true, an icon whose appTag has that same tag is
						// swapped for the next index, and appDecrement drops by one, which shifts
						// later slots forward. If the replacement has the tag too, the slot is
						// skipped.
						if (iconCopyByIndex && iconCopyByIndex.appTag.Contains("beldero-mini-dancing") && setCross.Value)
						{
							iconCopyByIndex = GlobalSingletonBehaviour<CrossManager>.instance.GetIconCopyByIndex(startIndex.Value + i - appDecrement +1);
							appDecrement--;
						}
						if (iconCopyByIndex)
						{
							if (iconCopyByIndex.appTag.Contains("beldero-mini-dancing") && setCross.Value)
							{
								continue;
							}
							// If Get throws for a slot digit, the loop stops and the remaining
							// digits get no icon.
							try
							{
								gameObject = (GameObject)crossPlace.Get((int)char.GetNumericValue(slotDigits[i]) - 1);
							}
							catch (Exception)
							{
								break;
							}
							gameObject.SetActive(true);
							iconCopyByIndex.SetParent(gameObject.transform, this.resetToParent.Value);
							
							// An explicit position is applied only when resetToParent is false,
							// and world is passed inverted.
							if (!this.resetToParent.Value && this.position != null)
							{
								iconCopyByIndex.SetPosition(this.position.Value, !this.world.Value);
							}
							
							// With scaleToBoundsContainer set and a Renderer on the container, the
							// icon is sized to the container's renderer bounds and its local z
							// scale is reduced by 1. Otherwise the fixed scale is applied.
							if (this.scaleToBoundsContainer.Value && base.Fsm.GetOwnerDefaultTarget(this.crossContainer).GetComponent<Renderer>() != null)
							{
								Bounds rendBounds = CrossUtils.GetRendBounds(base.Fsm.GetOwnerDefaultTarget(this.crossContainer).GetComponent<Renderer>());
								iconCopyByIndex.SetSize(rendBounds.size);
								iconCopyByIndex.transform.localScale -= new Vector3(0, 0, 1f);
							}
							else
							{
								iconCopyByIndex.SetScale(this.scale.Value, true);
							}
						}
					}
				}
			}
			else
			{
				// With no icons for the language, it finishes at once.
				if (CountOfIconsForCurrentLanguage == 0)
				{
					base.Finish();
					return;
				}
				PromoIconCopy iconCopyByIndex2 = GlobalSingletonBehaviour<CrossManager>.instance.GetIconCopyByIndex(CountOfIconsForCurrentLanguage - 1);
				if (iconCopyByIndex2)
				{
					Debug.Log("CROSS:: hasicon");
					gameObject = (GameObject)crossPlace.Get((int)char.GetNumericValue(slotDigits[0]) - 1);
					iconCopyByIndex2.SetParent(gameObject.transform, this.resetToParent.Value);
					if (!this.resetToParent.Value && this.position != null)
					{
						iconCopyByIndex2.SetPosition(this.position.Value, !this.world.Value);
					}
					if (this.scaleToBoundsContainer.Value && base.Fsm.GetOwnerDefaultTarget(this.crossContainer).GetComponent<Renderer>() != null)
					{
						Bounds rendBounds2 = CrossUtils.GetRendBounds(base.Fsm.GetOwnerDefaultTarget(this.crossContainer).GetComponent<Renderer>());
						iconCopyByIndex2.SetSize(rendBounds2.size);
						iconCopyByIndex2.transform.localScale -= new Vector3(0, 0, 1f);
					}
					else
					{
						iconCopyByIndex2.SetScale(this.scale.Value, true);
					}
				}
				else
				{
					Debug.Log("CROSS:: hasNOicon");
					if (Time.realtimeSinceStartup > 0f)
					{
						// The global flag makes the analytics event, tagged with the current
						// language string, go out only while the flag is unset or None.
						FsmBool fsmBool = FsmVariables.GlobalVariables.GetFsmBool("CrossLoadFailed");
						if (fsmBool.IsNone || !fsmBool.Value)
						{
							fsmBool.Value = true;
							Analytics.CustomEvent("CrossLoadFailed", new Dictionary<string, object>
							{
								{
									"Lang",
									GlobalSingletonBehaviour<AppState>.instance.currentLangStr
								}
							});
						}
					}
				}
				
			}
			base.Finish();
		}



		public FsmOwnerDefault crossContainer;

		public FsmBool resetToParent;

		public FsmVector3 position;

		public FsmBool world;

		public FsmVector3 scale = new Vector3(1f, 1f, 1f);

		public FsmBool scaleToBoundsContainer;

		public FsmInt startIndex = -1;

		[UIHint(UIHint.Variable)]
		public FsmArray crossPlace;

		public FsmString playableCross;

		public FsmBool setCross;

		/// <summary>
		/// Set on every non-premium entry; read only in the negative-startIndex branch.
		/// </summary>
		public int CountOfIconsForCurrentLanguage;
	}
}
