/*
 * Small PlayMaker state actions that do their work in OnEnter and mostly answer by raising one of
 * their FsmEvent fields or writing an FSM variable. Their inputs are the running platform, network
 * reachability, object names, PlayerPrefs flags and app singletons such as AppState. Most finish
 * within that same OnEnter call. The others keep the state open: they repeat the name compare each
 * frame, wait for a clip to stop or a UI view to close, or, like the timer, write their result
 * only when the state exits.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	public class PE_ComparePlatform : FsmStateAction
	{

		public FsmEvent isAndroid;
		public FsmEvent isIOS;

		public PE_ComparePlatform()
		{
		}

		public override void OnEnter()
		{
			// Any platform other than iOS takes the Android event, including the editor and
			// desktop players.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Fsm.Event(isIOS);
			}
			else
			{
				Fsm.Event(isAndroid);   
			}

			Finish();
		}
	}

	/// <summary>
	/// Compares the owner's (or chosen) GameObject name with object2's name, or with strCompare
	/// when object2 is empty. It reports through ifTrue or ifFalse and optionally storeResult.
	/// </summary>
	public class PE_GameObjectCompareName : FsmStateAction
	{
		public FsmOwnerDefault object1;

		public FsmGameObject object2;
		public FsmString strCompare;

		public FsmEvent ifFalse;
		public FsmEvent ifTrue;

		public FsmBool storeResult;

		public bool everyFrame;

		/// <summary>
		/// o1 and o2 are resolved once in OnEnter, so per-frame repeats compare the same objects
		/// even if object2 is reassigned later; only their names are read again each time.
		/// </summary>
		GameObject o1;
		GameObject o2;

		/// <summary>
		/// An o1 that resolves to nothing never matches. The comparison is exact and case-sensitive
		/// on GameObject.name.
		/// </summary>
		private void DoCompare()
		{
			// object2 takes priority and strCompare is used only when object2 is null. With both
			// unset, DoCompare raises no event and leaves storeResult untouched.
			if (o2 != null)
			{
				if (o1 != null && o1.name == o2.name)
				{
					// storeResult is written only when it is bound to a variable, that is, not
					// None.
					if (!storeResult.IsNone)
					{
						storeResult.Value = true;
					}
					Fsm.Event(ifTrue);
				}
				else
				{
					if (!storeResult.IsNone)
					{
						storeResult.Value = false;
					}
					Fsm.Event(ifFalse);
				}
			} else if (!string.IsNullOrEmpty(strCompare.Value))
			{
				if (o1 != null && o1.name == strCompare.Value)
				{
					if (!storeResult.IsNone)
					{
						storeResult.Value = true;
					}
					Fsm.Event(ifTrue);
				}
				else
				{
					if (!storeResult.IsNone)
					{
						storeResult.Value = false;
					}
					Fsm.Event(ifFalse);
				}
			}
		}

		public override void OnEnter()
		{
			o1 = Fsm.GetOwnerDefaultTarget(object1);
			o2 = object2.Value;

			DoCompare();

			// With everyFrame set the state stays open and OnUpdate repeats the compare, calling
			// Fsm.Event again on each frame it runs.
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoCompare();
		}
	}

	public class PE_GetLang : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[RequiredField]
		[Tooltip("A String variable to store Language value (ToUpper ).")]
		public FsmString stringVariable;

		public PE_GetLang()
		{
		}

		public override void OnEnter()
		{
			// The current language is upper-cased before storing, for example "de" becomes "DE". A
			// null or empty language stores "en" exactly as written.
			if (!string.IsNullOrEmpty(GlobalSingletonBehaviour<AppState>.instance.currentLangStr))
			{
				stringVariable.Value = GlobalSingletonBehaviour<AppState>.instance.currentLangStr.ToUpper();
			}
			else
			{
				stringVariable.Value = "en";
			} 

			Finish();
		}
	}

	public class PE_InternetTest : FsmStateAction
	{
		public FsmEvent NoInternet;
		public FsmEvent Internet;

		public PE_InternetTest()
		{
		}

		public override void OnEnter()
		{
			// Any reachability other than NotReachable, whether carrier data or local network,
			// counts as online. This only reports that a route exists, not that a server answers.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				Fsm.Event(Internet);
			}
			else
			{
				Fsm.Event(NoInternet); 
			}

			Finish();
		}
	}

	/// <summary>
	/// Removes every AudioSource component on the audio controller's object whose clip name equals
	/// one of the given names, rather than pausing it.
	/// </summary>
	public class PE_MuteSoundByName : FsmStateAction
	{
		public FsmString[] SoundName;

		public PE_MuteSoundByName()
		{
		}

		public override void Reset()
		{
			// OnEnter reads SoundName.Length directly, so the array must be assigned in the editor
			// after a Reset; an empty array just finishes.
			SoundName = null;
		}

		public override void OnEnter()
		{
			if (SoundName.Length > 0)
			{
				// Only components on the controller's own GameObject are scanned; sources on its
				// children are not.
				var audioSources = Beldero.Utils.AudioController.Instance.transform.GetComponents<AudioSource>();

				for (int i = 0; i < SoundName.Length; i++)
				{
					for (int j = 0; j < audioSources.Length; j++)
					{
						// Each scanned source's clip is dereferenced here, so every source on that
						// object must have a clip assigned.
						if (audioSources[j].clip.name == SoundName[i].Value)
						{
							// Destroy is deferred to the end of the frame, so removed sources
							// still sit in the array for the rest of this loop.
							UnityEngine.Object.Destroy(audioSources[j]);
						}
					}
				}
			}

			Finish();
		}
	}

	/// <summary>
	/// Measures wall-clock time spent in the state. OnEnter clears the string and stamps the start;
	/// OnExit writes the elapsed seconds.
	/// </summary>
	public class RN_Timer : FsmStateAction
	{
		public FsmString timer;

		private System.DateTime d;

		public RN_Timer()
		{
		}

		public override void OnEnter()
		{
			d = System.DateTime.Now;
			timer.Value = string.Empty;
		}

		public override void OnExit()
		{
			// For example, 3.46 s elapsed rounds to 3.5 and is formatted with the current culture,
			// so some locales produce "3,5". OnEnter never calls Finish, so the state ends only
			// through a transition raised elsewhere.
			timer.Value = ((float)Math.Round((System.DateTime.Now - d).TotalSeconds, 1)).ToString();
		}
	}

	[ActionCategory("FF2_Jordan")]
	[Tooltip("Plays an Audio Clip at a position defined by a Game Object or " +
		"Vector3. If a position is defined, it takes priority over the game " +
		"object. This action doesn't require an Audio Source component, " +
		"but offers less control than Audio actions.")]
	public class RZ_PlaySound : FsmStateAction
	{
		public FsmOwnerDefault gameObject;

		[ObjectType(typeof(AudioClip))]
		[RequiredField]
		[Title("Audio Clip")]
		public FsmObject clip;

		/// <summary>
		/// Holds the source returned for the last play; OnUpdate polls it while waitForEnd is set.
		/// </summary>
		AudioSource audioSource = null;

		[HasFloatSlider(0, 1)]
		public FsmFloat volume = 1;
		public FsmFloat speed = 1;
		public FsmBool loop = false;
		public FsmBool waitForEnd = false;

		public override void Reset()
		{
			gameObject = null;
			clip = null;
			volume = 1f;
			speed = 1f;
			loop = false;
			waitForEnd = false;
		}

		public override void OnEnter()
		{
			DoPlaySound();

			// With waitForEnd set the state stays open until OnUpdate sees the source stop
			// playing.
			if (!waitForEnd.Value)
			{
				Finish();
			}
		}

		void DoPlaySound()
		{
			var clipValue = clip.Value as AudioClip;
			if (clipValue == null)
			{
				LogWarning("Missing Audio Clip!");
				return;
			}

			// The clip goes through the shared audio utility rather than an AudioSource on the
			// owner, and only the source of the returned result is kept.
			audioSource = Beldero.Utils.Audio.PlaySound(clipValue,volume.Value,speed.Value, loop:loop.Value).source;

			if (audioSource)
			{
				// The source is moved to the main camera's position, which needs a camera tagged
				// MainCamera in the scene.
				audioSource.transform.position = Camera.main.transform.position;
			}
		}

		// Update is called once per frame
		public override void OnUpdate()
		{
			// If the clip was missing, audioSource stays null here and the wait ends at once.
			if (waitForEnd.Value && (audioSource == null || !audioSource.isPlaying))
			{
				Finish();
			}
		}
	}

	/// <summary>
	/// Sends one Unity Analytics custom event carrying a single string parameter, and skips the
	/// send when any of the three strings is null or empty.
	/// </summary>
	public class RZ_SendAnalyticsEvent : FsmStateAction
	{
		[RequiredField]
		public FsmString eventName;
		[RequiredField]
		public FsmString parametr;
		[RequiredField]
		public FsmString parametrValue;

		public FsmBool checkFirstLaunch = false;


		public RZ_SendAnalyticsEvent()
		{
		}

		public override void OnEnter()
		{
			if (string.IsNullOrEmpty(eventName.Value) || string.IsNullOrEmpty(parametr.Value) || string.IsNullOrEmpty(parametrValue.Value))
			{
				Finish();
				return;
			}

			if (!checkFirstLaunch.Value)
			{
				UnityEngine.Analytics.Analytics.CustomEvent(eventName.Value, new Dictionary<string, object> { { parametr.Value, parametrValue.Value } });
 			}
			else
			{
				// While the "Total/FirstLaunch" pref is "True" or absent, the name gets a "1_"
				// prefix, so "level_start" is sent as "1_level_start". This action only reads that
				// pref.
				if (PlayerPrefs.GetString("Total/FirstLaunch","True") == "True")
				{
                    UnityEngine.Analytics.Analytics.CustomEvent("1_" + eventName.Value, new Dictionary<string, object> { { parametr.Value, parametrValue.Value } });
                }
                else
                {
                    UnityEngine.Analytics.Analytics.CustomEvent(eventName.Value, new Dictionary<string, object> { { parametr.Value, parametrValue.Value } });
				}
			}

			Finish();
		}
	}

	public class ShowCrossForm : FsmStateAction
	{
		public FsmBool BanerIsView;

		public ShowCrossForm()
		{
		}

		public override void OnEnter()
		{
			// A listener is added on every entry and removed on exit. Finish runs when any UI view
			// closes.
			Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
            // Without an available banner the state finishes at once; otherwise BanerIsView is set
            // true and the state waits for a UI view to close.
            var BannerAvailable = GlobalSingletonBehaviour<RENNOVIA.Services.CrossPromotion.CrossManager>.instance.GetInappBannerCopy();

            if (!BannerAvailable)
			{
				Finish();
			}
            else
            {
                BanerIsView.Value = true;
            } 
		}

        public override void OnExit()
        {
            // Removing on exit keeps listeners from piling up across re-entries, and the table
            // check skips removal once that event name has no entry.
            if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CloseUIView"))
                Messenger.RemoveListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
        }

        public void OnCloseUIView(CyreDorUIViewMode mode)
        {
            Finish();
        }
	}

    /// <summary>
    /// Chooses between the custom rate prompt and the no-internet prompt using reachability and
    /// PlayerPrefs flags, seeding missing flags as it goes.
    /// </summary>
    public class ShowSystemRateThisApp : FsmStateAction
    {
        public FsmEvent showSystemRate;
        public FsmEvent showCustomRate;

        public FsmEvent NoInternet;

        public ShowSystemRateThisApp()
        {
        }

        public override void OnEnter()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Debug.Log("!!!! RATE_US_CUSTOM " + (PlayerPrefs.GetInt("FunnyFoods/RTA_CUSTOM_ENABLE") == 1) + " " + (PlayerPrefs.GetInt("RTA_isShow",0) == 0));
                // The custom-rate flag defaults to 1 when missing, so a fresh install takes the
                // custom path while RTA_isShow is still 0.
                if (!PlayerPrefs.HasKey("FunnyFoods/RTA_CUSTOM_ENABLE"))
                    PlayerPrefs.SetInt("FunnyFoods/RTA_CUSTOM_ENABLE", (int)1);
                

                // The custom event fires only when the flag is 1 and RTA_isShow is 0, with a
                // missing RTA_isShow counting as 0. Otherwise, only the system-rate flag is seeded
                // to 1.
                if (PlayerPrefs.GetInt("FunnyFoods/RTA_CUSTOM_ENABLE") == 1 && PlayerPrefs.GetInt("RTA_isShow", 0) == 0)
                {
                    if(showCustomRate != null)
                    {
                        Fsm.Event(showCustomRate);
                    } else
                    {
                        Finish();
                    }
                }
                else
                {
                    if (!PlayerPrefs.HasKey("FunnyFoods/RTA_SISTEM_ENABLE"))
                    {
                        PlayerPrefs.SetInt("FunnyFoods/RTA_SISTEM_ENABLE", 1);
                    }
                }
            } else
            {

                // Offline, the no-internet event fires while RTA_NoWiFi_isShow is 0, the value it
                // is given when missing; this action never sets it to anything else.
                if (!PlayerPrefs.HasKey("RTA_NoWiFi_isShow"))
                    PlayerPrefs.SetInt("RTA_NoWiFi_isShow", 0);

                if (PlayerPrefs.GetInt("RTA_NoWiFi_isShow") == 0)
                {
                    if (NoInternet != null)
                    {
                        Fsm.Event(NoInternet);
                    }
                    else
                    {
                        Finish();
                    }
                }

            }
            // Finish runs on every path, after any event raised above.
            Finish();

        }
    }
}
