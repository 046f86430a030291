/*
 * Turns an Escape key release, the Android back button, into a PlayMaker event for the first known
 * screen object found by name. Nothing is sent while the global freeze bool is true, while any of
 * three named blocking view objects exists, or while AppState reports a UI view shown.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class RM_AndroidBackButtonEvent : MonoBehaviour {

    GameObject go;
    // Use this for initialization
    void Start () {
        
    }


    // Update is called once per frame
    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            if (FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value == false
                && GameObject.Find("parentalGateUIView(Clone)") == null && GameObject.Find("CPUIViewControl") == null && GameObject.Find("InAppUIViewControl") == null
                && GlobalSingletonBehaviour<AppState>.instance.isShowUIView == false)
            {

                // Each assignment inside a test both finds and keeps the object, and the order
                // sets priority: RATE_US_START, then TRANSFER_FORM, closeButton and back. When
                // none is found, the event goes to this object's own FSM.
                if (go = GameObject.Find("RATE_US_START"))
                {
                    go.GetChildByName("CLOSE").GetComponent<PlayMakerFSM>().SendEvent("OK");
                }
                else if (go = GameObject.Find("TRANSFER_FORM"))
                {
                    go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/CloseCross");
                }
                else if (go = GameObject.Find("closeButton"))
                {

                    go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/Pause");
                }
                else if (go = GameObject.Find("back"))
                {
                    // Setting the freeze global blocks further back presses until something else
                    // clears it.
                    FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value = true;
                    go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/Pause");
                    go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/BackEsc");
                }
                else
                {
                    gameObject.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/BackEsc");
                }
            }
        }
       
    }

    
}
