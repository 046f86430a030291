/*
 * Starts celebration fanfares from a PlayMaker state. It finds the Total_fanfares_controller on
 * the target object, or adds one when createFanContScript is set. It copies this action's settings
 * into that controller and tells it to play. The state finishes right after PlayFanfare is called,
 * so any waiting for the fanfares to end is left to the controller, which reports back through the
 * FSM and finish event handed to it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions{
    [HelpUrl("https://help.example/total-fanfares-controller")]
    public class Total_fanfares_controller_PM : FsmStateAction
    {
        [Tooltip("ScriptableObject - information abount fanfares")]
        public Total_fanfares_Data fanfaresOptions;
        [Tooltip("The gameObject that must have a script \"Total_fanfares_controller\"")]
        public FsmOwnerDefault goHasFanContScript;
        [Tooltip("The parameter that is responsible for creating a script \"Total_fanfares_controller\" if it does not exist ")]
        public FsmBool createFanContScript;

        public FsmBool randomFanfares;
        public FsmBool waitEnd;
        public FsmOwnerDefault conteinerForFanfares;
        [Space]
        [Tooltip("The gameObject in which the event will be sent to the end of the fanfare creation ")]
        public FsmEventTarget goFsmFinishEvent;
        [Tooltip("The event send in gameObject when will end of the fanfare creation ")]
        public FsmEvent finishEvent;
        Total_fanfares_controller fanCont;

        public override void OnEnter()
        {
            fanCont = Fsm.GetOwnerDefaultTarget(goHasFanContScript).GetComponent<Total_fanfares_controller>();
            if (fanCont)
                PlayFanfares();
            else if (createFanContScript.Value)
            {
                fanCont = Fsm.GetOwnerDefaultTarget(goHasFanContScript).AddComponent<Total_fanfares_controller>();
                PlayFanfares();
            }
            else
                Finish("Don't have script \"Total_fanfares_controller\"");
        }

        void PlayFanfares()
        {
            // Settings must be copied before PlayFanfare so the controller plays with this
            // action's data, container and finish target.
            SetStartParam();
            if (!fanCont.fanfaresOptions)
                return;
            fanCont.PlayFanfare(); 
            Finish();
        }

        void SetStartParam()
        {
            if (fanfaresOptions)
                fanCont.fanfaresOptions = fanfaresOptions;
            else if (!fanCont.fanfaresOptions)
                Finish("Don't have scriptableObject \"Total_fanfares_Data\"");
            // Only a true value is copied, so leaving waitEnd or randomFanfares false keeps
            // whatever the controller already had instead of switching it off.
            if (waitEnd.Value)
                fanCont.waitEnd = waitEnd.Value;
            if (randomFanfares.Value)
                fanCont.randomFanfares = randomFanfares.Value;
            fanCont.parent = Fsm.GetOwnerDefaultTarget(conteinerForFanfares).transform;
            
            GameObject go = Fsm.GetOwnerDefaultTarget(goFsmFinishEvent.gameObject);
            
            // The controller gets the PlayMakerFSM of the event target object and the finish
            // event, which it sends when fanfare creation ends.
            fanCont.fsm = go.GetComponent<PlayMakerFSM>();
            fanCont.eventName = finishEvent;
        }


        /// <summary>
        /// Logs the reason to the console, then finishes the state.
        /// </summary>
        void Finish(string error)
        {
            Debug.Log(error);
            Finish();
        }

        
    }
}
