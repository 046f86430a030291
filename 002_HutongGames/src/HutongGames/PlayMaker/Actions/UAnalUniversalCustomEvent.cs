/*
 * PlayMaker action that sends a Unity Analytics custom event named after the running platform and
 * the given name, so on Android with "start" it sends "Android_start". It carries one parameter
 * whose key is the chosen UAnalParameters member name.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections.Generic;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Unity Analytics")]
	[Tooltip("Send standart Custom Event")]
	
	public class UAnalUniversalCustomEvent : FsmStateAction
	{
		[RequiredField]
         public FsmString eventName;		// текст события
		[RequiredField]
		public UAnalParameters parametr;  // параметр
		[RequiredField]
		public FsmString parametrValue; // Значение параметра

		public override void OnEnter()
		{
			var platform = string.Format("{0}_{1}", System.Enum.GetName(typeof(RuntimePlatform), Application.platform), eventName.Value);
			Analytics.CustomEvent(platform, new Dictionary<string, object>
   	        {
        		{ System.Enum.GetName(typeof(UAnalParameters),parametr), parametrValue.Value }
    	    });
			Finish();
		}		
	}
}
