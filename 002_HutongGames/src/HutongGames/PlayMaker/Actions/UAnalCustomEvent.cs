/*
 * PlayMaker action that sends a Unity Analytics custom event. When the name holds an underscore,
 * the text before the first one is the event name and the rest is sent as gameName, so
 * "play_Puzzle" sends "play" with gameName "Puzzle".
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections.Generic;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Unity Analytics")]
	[Tooltip("Send standart Custom Event")]
	
	public class UAnalCustomEvent : FsmStateAction
	{				
		public FsmString eventName;		// текст события

		public override void OnEnter()
		{
			var s = eventName.Value;
            if (s.Contains("_"))
            {
                var pos = s.IndexOf("_", 0);
                var str1 = s.Substring(0, pos);
                var str2 = s.Substring(pos+1);

                Analytics.CustomEvent(str1, new Dictionary<string, object>
   	        {
        		{ "gameName", str2 }
    	    });
            }
            else
            {
                // Names with no underscore are sent with no parameters.
                Analytics.CustomEvent(s, null);
            }
			Finish();
		}	
	}
}
