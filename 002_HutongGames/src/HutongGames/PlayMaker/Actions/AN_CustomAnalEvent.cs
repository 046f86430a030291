/*
 * Builds an analytics key from Topic and EventName, marks it for storing, and writes it to Key.
 * Unless createKeyOnly is set, it also sends a tracked event under that key and logs each of the
 * event's parameters. The parameters are always an "appVersion" entry followed by the
 * EventParam2/EventValue2 pairs. The action finishes within OnEnter either way.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    public class AN_CustomAnalEvent : FsmStateAction
    {
        public FsmString Topic;
        public FsmString EventName;
        public FsmString EventParam;
        public FsmString EventValue;
        public FsmBool createKeyOnly;
        public FsmString Key;

        public FsmString[] EventParam2;
        public FsmString[] EventValue2;

        public override void OnEnter()
        {
            Key.Value = AnalyticsKey.Create(new AppAnalyticsKey(Topic.Value, EventName.Value).SetStore());
            Debug.Log(Owner.gameObject.name);
            if (!createKeyOnly.Value)
            {
                Dictionary<string, object> param = new Dictionary<string, object> { { "appVersion", MgCommonUtils.appVersion } };


                // Pairs are matched by index, so EventValue2 must have at least as many entries as
                // EventParam2. Dictionary.Add throws on a repeated name, including "appVersion".
                for (int i = 0; i < EventParam2.Length; i++)
                    param.Add(EventParam2[i].Value, EventValue2[i].Value);


                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(Key.Value, param);

                // The log is built from the same dictionary that was sent, so it shows exactly
                // what was tracked.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine("!!!!! EVENT " + Key.Value);
                foreach (var val in param)
                    sb.AppendLine("     * " + val.Key + " = " + val.Value);
                sb.Append("FINISHED");
                Debug.Log(sb.ToString());
            }

            Finish();
        }
    }
}
